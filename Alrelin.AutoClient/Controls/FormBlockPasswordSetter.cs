/*
 * Password-entry dialog for locking the settings. The user types the password twice, and OK closes
 * the dialog only when the first entry is not empty and both entries match. Otherwise a red line
 * names the problem and the dialog stays open. The caller reads Password only after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>The password that locks the client's settings (typed twice).</summary>
    public class FormBlockPasswordSetter : Form
    {
        private readonly TextBox _password;
        private readonly TextBox _confirm;
        private readonly Label _error;

        public FormBlockPasswordSetter()
        {
            Label l1 = new Label { Text = "Пароль:", Location = new Point(8, 10), Size = new Size(110, 16) };
            _password = new TextBox { Location = new Point(120, 8), Size = new Size(180, 20), UseSystemPasswordChar = true };
            Label l2 = new Label { Text = "Подтверждение:", Location = new Point(8, 38), Size = new Size(110, 16) };
            _confirm = new TextBox { Location = new Point(120, 36), Size = new Size(180, 20), UseSystemPasswordChar = true };
            _error = new Label { Location = new Point(8, 62), Size = new Size(292, 16), ForeColor = Color.Red };
            Button ok = new Button { Text = "OK", Location = new Point(144, 84) };
            Button cancel = new Button { Text = "Отмена", Location = new Point(224, 84), DialogResult = DialogResult.Cancel };
            // The OK button has no DialogResult of its own, so a failed check leaves the dialog
            // open; assigning the form's DialogResult is what closes it. Emptiness is checked
            // first, so two empty fields give the empty-password message rather than a mismatch.
            ok.Click += delegate
            {
                if (_password.Text.Length == 0)
                    _error.Text = "Пароль не может быть пустым";
                else if (_password.Text != _confirm.Text)
                    _error.Text = "Пароль и подтверждение не совпадают";
                else
                    DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { l1, _password, l2, _confirm, _error, ok, cancel });
            // Enter runs the same checks as clicking OK, and Escape presses Отмена, whose
            // DialogResult closes the dialog with Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(308, 116);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Блокировка настроек";
        }

        /// <summary>
        /// Returns the text exactly as typed, not encoded; menuItemBlock_Click encodes it before it
        /// reaches the registry.
        /// </summary>
        public string Password
        {
            get { return _password.Text; }
        }
    }
}
