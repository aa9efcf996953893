/*
 * Puts message and question dialogs behind an interface; questions return the Windows Forms dialog
 * result for the chosen buttons and optional icon.
 */
namespace vi
{
    public interface IMessageBoxManager
    {
        void MessageBox(string message, string caption);

        System.Windows.Forms.DialogResult Question(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons);

        System.Windows.Forms.DialogResult Question(string message, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon);
    }
}
