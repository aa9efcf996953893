/*
 * Modal prompt for the database server's root password that shows a caller-supplied error line in
 * red. OK and Cancel carry their own DialogResult, and Enter and Escape map to them, so the dialog
 * closes without checking the input.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.SQLSetup.Controls
{
    /// <summary>
    /// Запрос пароля пользователя "root" сервера БД, когда ни один из известных паролей не подошел
    /// </summary>
    public class RootPasswordForm : Form
    {
        private readonly TextBox _password;

        public RootPasswordForm(string errorMessage)
        {
            Text = "Domination АВТО Setup";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(340, 130);

            var label = new Label { Location = new Point(12, 12), Size = new Size(316, 20), Text = "Введите пароль администратора сервера БД (root):" };
            _password = new TextBox { Location = new Point(12, 36), Size = new Size(316, 20), UseSystemPasswordChar = true };
            // A null message leaves the red line empty.
            var error = new Label { Location = new Point(12, 62), Size = new Size(316, 20), ForeColor = Color.Red, Text = errorMessage ?? "" };
            var ok = new Button { Location = new Point(172, 94), Size = new Size(75, 24), Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Location = new Point(253, 94), Size = new Size(75, 24), Text = "Отмена", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { label, _password, error, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Password
        {
            // Returns the text exactly as typed, possibly empty, even after Cancel.
            get { return _password.Text; }
        }
    }
}
