/*
 * Declares question prompts returning a DialogResult, with or without an icon, plus an
 * asynchronous form.
 */
using System;
using System.Windows.Forms;

namespace CommonControls.Dialogs
{
    public interface IMessageBoxManager
    {
        DialogResult Question(string message, string caption, MessageBoxButtons buttons);
        DialogResult Question(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        /// <summary>
        /// Delivers the DialogResult through the callback rather than a return value.
        /// </summary>
        void QuestionAsync(string message, string caption, MessageBoxButtons buttons, Action<DialogResult> callback);
    }
}
