/*
 * A modal login dialog that collects a login and a password. The caller reads User after the
 * dialog closes. Pressing OK with either box empty sets Error and keeps the dialog open; otherwise
 * the dialog closes with DialogResult.OK. The cancel button or the Escape key closes it with
 * DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.Common.Controls
{
    /// <summary>
    /// Summary description for FormAuthorisation.
    /// </summary>
    public class FormAuthorisation : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.TextBox textBoxLogin;
        private System.Windows.Forms.Panel panelErr;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Button buttonCanсel;

        /// <summary>
        /// Error changes only the window height. The 80-pixel main panel is docked at the top and
        /// the message panel fills the rest, so 152 shows the red message and 104 hides it.
        /// </summary>
        public bool Error
        {
            set
            {
                Size = value ? new Size(296, 152) : new Size(296, 104);
            }
        }

        public FormAuthorisation()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Starts in the short size so the message panel is hidden until a failed OK.
            Error = false;
            this.Focus();
        }

        private void InitializeComponent()
        {
            this.panelMain = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonCanсel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxLogin = new System.Windows.Forms.TextBox();
            this.panelErr = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panelMain.SuspendLayout();
            this.panelErr.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.label2);
            this.panelMain.Controls.Add(this.label1);
            this.panelMain.Controls.Add(this.buttonCanсel);
            this.panelMain.Controls.Add(this.buttonOK);
            this.panelMain.Controls.Add(this.textBoxPassword);
            this.panelMain.Controls.Add(this.textBoxLogin);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(290, 80);
            this.panelMain.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(18, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.TabIndex = 11;
            this.label2.Text = "Пароль";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(18, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "Имя";
            // 
            // buttonCanсel
            // 
            this.buttonCanсel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCanсel.Location = new System.Drawing.Point(202, 39);
            this.buttonCanсel.Name = "buttonCanсel";
            this.buttonCanсel.TabIndex = 9;
            this.buttonCanсel.Text = "Отмена";
            this.buttonCanсel.Click += new System.EventHandler(this.buttonCansel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(202, 12);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(74, 42);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(104, 20);
            this.textBoxPassword.TabIndex = 7;
            this.textBoxPassword.MaxLength = 40; // SQL Server maxLength for passwords!
            this.textBoxPassword.Text = "";
            // 
            // textBoxLogin
            // 
            this.textBoxLogin.Location = new System.Drawing.Point(74, 10);
            this.textBoxLogin.Name = "textBoxLogin";
            this.textBoxLogin.Size = new System.Drawing.Size(104, 20);
            this.textBoxLogin.TabIndex = 6;
            this.textBoxLogin.Text = "";
            // 
            // panelErr
            // 
            this.panelErr.Controls.Add(this.label3);
            this.panelErr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelErr.Location = new System.Drawing.Point(0, 80);
            this.panelErr.Name = "panelErr";
            this.panelErr.Size = new System.Drawing.Size(290, 40);
            this.panelErr.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.ForeColor = System.Drawing.Color.Firebrick;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(290, 40);
            this.label3.TabIndex = 0;
            this.label3.Text = "Имя и пароль не могут быть пустыми";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // FormAuthorisation
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCanсel;
            this.ClientSize = new System.Drawing.Size(290, 120);
            this.Controls.Add(this.panelErr);
            this.Controls.Add(this.panelMain);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAuthorisation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Подключение к серверам Domination";
            this.TopMost = true;
            this.panelMain.ResumeLayout(false);
            this.panelErr.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult is skipped here, so the modal dialog stays open and the user
            // can retry.
            if (textBoxLogin.TextLength == 0 || textBoxPassword.TextLength == 0)
            {
                Error = true;
                return;
            }

            this.DialogResult = DialogResult.OK;
        }

        private void buttonCansel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }


        /// <summary>
        /// Each read builds a new user object from the current text. Read it after ShowDialog
        /// returns OK.
        /// </summary>
        public AppFramework.User User
        {
            get
            {
                return new AppFramework.User(textBoxLogin.Text, textBoxPassword.Text);
            }
        }
    }
}
