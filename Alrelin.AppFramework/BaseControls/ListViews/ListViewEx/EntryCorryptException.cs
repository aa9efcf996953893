/*
 * Declares an exception type with only a parameterless constructor, so each instance carries the
 * default exception message and no inner exception.
 */
using System;
using System.Windows.Forms;

using Alrelin.AppFramework.BaseControls.ListViews.ListViewEx;
using Alrelin.AppFramework.Forms;
using Alrelin.AppFramework.Logging;
using Alrelin.AppFramework.Logging.OperationLogging;
using Alrelin.AppFramework.Utils;
using Alrelin.AppFramework.Utils.Strings;
using Alrelin.AppFramework.Utils.Comparer;
using Alrelin.AppFramework.Utils.OS;
using Alrelin.AppFramework.Installation;
using Alrelin.AppFramework.Globalization;
using Alrelin.AppFramework.BaseControls.ListViews;
using Alrelin.AppFramework.Logging.Log4Net;
using Alrelin.AppFramework.Logging.Log4Net.LogActions;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
    public class EntryCorryptException : Exception
    {
        /// <summary>
        /// Passes nothing to the base constructor, so Message falls back to the framework's default
        /// text and callers can tell this failure apart only by its type.
        /// </summary>
        public EntryCorryptException()
            : base()
        { }
    }
}
