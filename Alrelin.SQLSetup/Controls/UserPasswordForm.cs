/*
 * Asks for a new password twice. The name box is filled only through SetName and is read-only
 * unless nameEditable is true. Cancel closes the dialog directly, but OK runs a check first and
 * closes it only when the input passes. On failure, a red message is shown and the form stays
 * open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.SQLSetup.Controls
{
    /// <summary>
    /// Ввод нового пароля пользователя (дважды); имя задается через SetName и правится,
    /// только если так задано при создании
    /// </summary>
    public class UserPasswordForm : Form
    {
        private readonly TextBox _name;
        private readonly TextBox _password;
        private readonly TextBox _confirm;
        private readonly Label _error;

        public UserPasswordForm(string caption, bool nameEditable, string description)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(340, 190);

            var info = new Label { Location = new Point(12, 8), Size = new Size(316, 20), Text = description ?? "" };
            var nameLabel = new Label { Location = new Point(12, 34), Size = new Size(110, 20), Text = "Имя:" };
            // No property returns this box's text, so an edited name cannot be read back by
            // callers.
            _name = new TextBox { Location = new Point(128, 32), Size = new Size(200, 20), ReadOnly = !nameEditable };
            var pswLabel = new Label { Location = new Point(12, 62), Size = new Size(110, 20), Text = "Пароль:" };
            _password = new TextBox { Location = new Point(128, 60), Size = new Size(200, 20), UseSystemPasswordChar = true };
            var confirmLabel = new Label { Location = new Point(12, 90), Size = new Size(110, 20), Text = "Подтверждение:" };
            _confirm = new TextBox { Location = new Point(128, 88), Size = new Size(200, 20), UseSystemPasswordChar = true };
            _error = new Label { Location = new Point(12, 118), Size = new Size(316, 20), ForeColor = Color.Red };
            // This button has no DialogResult, so a click or Enter does not close the form;
            // OkClick decides.
            var ok = new Button { Location = new Point(172, 154), Size = new Size(75, 24), Text = "OK" };
            var cancel = new Button { Location = new Point(253, 154), Size = new Size(75, 24), Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { info, nameLabel, _name, pswLabel, _password, confirmLabel, _confirm, _error, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void SetName(string name)
        {
            _name.Text = name;
        }

        /// <summary>
        /// Only the first box is exposed; the confirmation box is used only inside OkClick.
        /// </summary>
        public string Password
        {
            get { return _password.Text; }
        }

        private void OkClick(object sender, EventArgs e)
        {
            // The empty check comes first, so an empty password with an empty confirmation shows
            // the empty-password message. The match test is exact and case-sensitive. Setting
            // DialogResult on the modal form is what closes it.
            if (_password.Text.Length == 0)
                _error.Text = "Пароль не может быть пустым";
            else if (_password.Text != _confirm.Text)
                _error.Text = "Пароль и подтверждение не совпадают";
            else
                DialogResult = DialogResult.OK;
        }
    }
}
