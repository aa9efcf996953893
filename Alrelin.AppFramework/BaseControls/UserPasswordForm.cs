/*
 * Shows a fixed-size dialog where a user name and a new password, typed twice, are entered; the
 * caller reads Login and Password after it closes with OK. The OK button sets DialogResult.OK only
 * once its checks pass, so a failed check keeps the dialog open and shows the reason in red, while
 * Cancel closes it at once. SetName fills the name box, which is the only way to give it text when
 * it is read-only.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AppFramework.BaseControls
{
    /// <summary>
    /// A user's name and new password (twice). The name is edited only when so created; a name that
    /// is already among the given users' names is refused.
    /// </summary>
    public class UserPasswordForm : Form
    {
        private readonly TextBox _name;
        private readonly TextBox _password;
        private readonly TextBox _confirm;
        private readonly Label _error;
        private readonly Hashtable _existingNames;

        /// <summary>
        /// Editable name and no list of existing names, so only the empty-name and mismatch checks
        /// apply.
        /// </summary>
        public UserPasswordForm(string caption) : this(caption, true, null)
        {
        }

        public UserPasswordForm(string caption, bool nameEditable, Hashtable existingNames)
        {
            // May be null, which turns the duplicate check off; otherwise the untrimmed name text
            // is looked up as a key.
            _existingNames = existingNames;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(340, 160);

            var nameLabel = new Label { Location = new Point(12, 10), Size = new Size(110, 20), Text = "Имя:" };
            _name = new TextBox { Location = new Point(128, 8), Size = new Size(200, 20), ReadOnly = !nameEditable };
            var pswLabel = new Label { Location = new Point(12, 38), Size = new Size(110, 20), Text = "Пароль:" };
            _password = new TextBox { Location = new Point(128, 36), Size = new Size(200, 20), UseSystemPasswordChar = true };
            var confirmLabel = new Label { Location = new Point(12, 66), Size = new Size(110, 20), Text = "Подтверждение:" };
            _confirm = new TextBox { Location = new Point(128, 64), Size = new Size(200, 20), UseSystemPasswordChar = true };
            _error = new Label { Location = new Point(12, 94), Size = new Size(316, 20), ForeColor = Color.Red };
            var ok = new Button { Location = new Point(172, 124), Size = new Size(75, 24), Text = "OK" };
            // Closes the form through its own DialogResult, without running the checks in OkClick.
            var cancel = new Button { Location = new Point(253, 124), Size = new Size(75, 24), Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { nameLabel, _name, pswLabel, _password, confirmLabel, _confirm, _error, ok, cancel });
            // Enter runs OkClick through this button, and Escape presses cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void SetName(string name)
        {
            _name.Text = name;
        }

        public string Login
        {
            get { return _name.Text; }
        }

        public string Password
        {
            get { return _password.Text; }
        }

        /// <summary>
        /// Checks run in order and only the first failure is shown: a name of "  " is reported as
        /// empty even if the passwords also differ. The duplicate check is skipped for a read-only
        /// name, so a fixed name that is already in the table is not refused.
        /// </summary>
        private void OkClick(object sender, EventArgs e)
        {
            if (_name.Text.Trim().Length == 0)
                _error.Text = "Имя не может быть пустым";
            else if (!_name.ReadOnly && _existingNames != null && _existingNames.ContainsKey(_name.Text))
                _error.Text = "Пользователь с таким именем уже есть";
            else if (_password.Text != _confirm.Text)
                _error.Text = "Пароль и подтверждение не совпадают";
            else
                DialogResult = DialogResult.OK;
        }
    }
}
