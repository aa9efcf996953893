/*
 * A modal password prompt: the constructor stores a reference password and a flag, and the OK
 * handler compares the typed text against that reference, first encoding it with
 * Crypher.Instance.CodeString when the flag is set. A match sets DialogResult to OK; a miss shows
 * a red error message, reselects the text and counts the attempt, and cancels once the count
 * passes the limit. The Cancel button and the Escape key give Cancel through CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework.Utils;
using Alrelin.BL.BD.Requests;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// Summary description for AdminPswdForm.
    /// </summary>
    public class AdminPswdForm : Form
    {
        private TextBox textBoxPswd;
        private Button buttonOK;
        private Button buttonCancel;
        private Label label1;
        private System.ComponentModel.Container components = null;

        private readonly string _realPassword;

        private Label label2;
        /// <summary>
        /// When true, the typed text is encoded before comparison, so _realPassword must hold the
        /// encoded form; when false, the typed text is compared as entered.
        /// </summary>
        private readonly bool _cryptedPswNeeded;

        /// <summary>
        /// Окно запроса пароля
        /// </summary>
        public AdminPswdForm() : this(UserRequester.CryptedRootPsw(),true)
        {
        }

        /// <summary>
        /// Окно запроса пароля
        /// </summary>
        /// <param name="psw">Пароль</param>
        /// <param name="needPswToCrypt">Если false-пароль введенный уже в зашифрованном виде</param>
        public AdminPswdForm(string psw,bool needPswToCrypt)
        {
            // Only spaces are stripped, so a reference made of spaces alone throws here, before
            // any controls are built.
            if ((psw == null) || (psw.Replace(" ", string.Empty) == string.Empty))
                throw (new Exception("Эталонный пароль пуст"));

            InitializeComponent();

            Focus();
            textBoxPswd.Focus();
            _realPassword = psw;
            _cryptedPswNeeded = needPswToCrypt;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            textBoxPswd = new TextBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            label1 = new Label();
            label2 = new Label();
            SuspendLayout();
            //
            // textBoxPswd
            //
            textBoxPswd.Location = new Point(56, 64);
            textBoxPswd.Name = "textBoxPswd";
            textBoxPswd.PasswordChar = '*';
            textBoxPswd.Size = new Size(136, 20);
            textBoxPswd.MaxLength = 40;
            textBoxPswd.TabIndex = 0;
            textBoxPswd.Text = "";
            //
            // buttonOK
            //
            buttonOK.Location = new Point(48, 96);
            buttonOK.Name = "buttonOK";
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            //
            // buttonCancel
            //
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(128, 96);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Отмена";
            //
            // label1
            //
            label1.Location = new Point(24, 8);
            label1.Name = "label1";
            label1.Size = new Size(208, 32);
            label1.TabIndex = 3;
            label1.Text = "Введите пароль локальной политики безопасности для продолжения.";
            //
            // label2
            //
            label2.Location = new Point(56, 48);
            label2.Name = "label2";
            label2.Size = new Size(56, 16);
            label2.TabIndex = 6;
            label2.Text = "пароль";
            //
            // AdminPswdForm
            //
            AcceptButton = buttonOK;
            AutoScaleBaseSize = new Size(5, 13);
            CancelButton = buttonCancel;
            ClientSize = new Size(250, 127);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(textBoxPswd);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AdminPswdForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Блокировка настроек";
            TopMost = true;
            ResumeLayout(false);
        }
        #endregion

        private const int MaxWrongAttempts = 3;
        private int wrongAttemptsCount = 0;

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var pcpass = textBoxPswd.Text;

            if(_cryptedPswNeeded)
                pcpass = Crypher.Instance.CodeString(pcpass);

            // String == is an ordinal, case-sensitive comparison.
            if (pcpass == _realPassword)
            {
                DialogResult = DialogResult.OK;
                return;
            }

            label1.ForeColor = Color.Firebrick;
            label1.Text = "Неверный пароль";
            textBoxPswd.Focus();
            textBoxPswd.SelectAll();

            // With a limit of 3, the first three wrong entries keep the dialog open; the fourth
            // raises the count to 4 and cancels.
            wrongAttemptsCount++;
            if (wrongAttemptsCount > MaxWrongAttempts)
                DialogResult = DialogResult.Cancel;
        }
    }
}
