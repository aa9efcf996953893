/*
 * Callback delegate types that carry a macros description, a text message, a cameras description
 * or a data table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Alrelin.AppFramework;

namespace Alrelin.DominationWrapper
{
    public delegate void MacrosDescriptionCameHandler(MacrosDescription description);
    public delegate void MessageDelegate(String message);
    public delegate void CamerasDescriptionDelegate(CamerasDescription description);
    public delegate void DataTableDelegate(DataTable table);
}
