/*
 * Lets the user choose a local storage folder, either by typing it or through a folder picker
 * shown in place of this dialog. OK checks the path before closing with an OK result, while Cancel
 * and X close without setting it. Path errors are reported through the injected log system.
 */
using System;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.utils.Dialogs;
using System.IO;
using CommonControls.Dialogs;
using System.ServiceModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент
{
    public class ПодключитьЛокХранилищеDialog : CommonControls.Dialogs.ДиалогBase
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button_Путь;
        /// <summary>
        /// Public so callers can read the chosen folder after OK. The picker writes to it only when
        /// it returns an OK result.
        /// </summary>
        public System.Windows.Forms.TextBox Путь;
        private System.Windows.Forms.Button button_Отмена;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Panel panel_Подложка;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button_X;
        /// <summary>
        /// Passed on to the folder picker and used to log path errors.
        /// </summary>
        private ILogSystem logSystem;

        public ПодключитьЛокХранилищеDialog(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ПодключитьЛокХранилищеDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_Путь = new System.Windows.Forms.Button();
            this.Путь = new System.Windows.Forms.TextBox();
            this.button_Отмена = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.button_X = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.button_Путь);
            this.groupBox1.Controls.Add(this.Путь);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button_Путь
            // 
            resources.ApplyResources(this.button_Путь, "button_Путь");
            this.button_Путь.Name = "button_Путь";
            this.button_Путь.Click += new System.EventHandler(this.button_Путь_Click);
            // 
            // Путь
            // 
            resources.ApplyResources(this.Путь, "Путь");
            this.Путь.Name = "Путь";
            // 
            // button_Отмена
            // 
            resources.ApplyResources(this.button_Отмена, "button_Отмена");
            this.button_Отмена.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Отмена.Name = "button_Отмена";
            this.button_Отмена.Click += new System.EventHandler(this.button_Отмена_Click);
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Name = "button_OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // panel_Подложка
            // 
            resources.ApplyResources(this.panel_Подложка, "panel_Подложка");
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Controls.Add(this.label1);
            this.panel_Подложка.Controls.Add(this.button_OK);
            this.panel_Подложка.Controls.Add(this.button_Отмена);
            this.panel_Подложка.Controls.Add(this.groupBox1);
            this.panel_Подложка.Name = "panel_Подложка";
            // 
            // button_X
            // 
            resources.ApplyResources(this.button_X, "button_X");
            this.button_X.Name = "button_X";
            this.button_X.Click += new System.EventHandler(this.button_Отмена_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ПодключитьЛокХранилищеDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel_Подложка);
            this.Name = "ПодключитьЛокХранилищеDialog";
            this.groupBox1.ResumeLayout(false);
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the open folder picker until the continuation clears it after the picker closes.
        /// </summary>
        private ВыборКаталогаДиалог диалог;

        private void button_Путь_Click(object sender, EventArgs e)
        {
            диалог = new ВыборКаталогаДиалог(logSystem);
            диалог.Text = "Выберете папку с файлами локального хранилища";
            // Only an existing folder is passed on as the picker's starting point.
            if (Directory.Exists(Путь.Text))
                диалог.Путь = Путь.Text;
            // The folder picker is shown inside the same parent in place of this dialog, which
            // stays hidden until the continuation makes it visible again.
            this.parent.SuspendLayout();
            this.Visible = false;
            диалог.Dock = DockStyle.Top;
            // выборКаталогаПродолжение runs when the picker closes, showing this dialog again and
            // taking the picker's result.
            диалог.ShowDialog(this.parent, dialogManager, выборКаталогаПродолжение);
            this.parent.ResumeLayout();
        }

        private void выборКаталогаПродолжение(CommonControls.Dialogs.IДиалог sender, CommonControls.Dialogs.IДиалогManager m)
        {
            // Visibility is restored whatever the picker returned, so Cancel in the picker also
            // brings this dialog back.
            this.Visible = true;
            диалог = null;
            var d = (ВыборКаталогаДиалог)sender;
            if (d.dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                Путь.Text = d.Путь;
            }
        }

        /// <summary>
        /// Both the Cancel button and the X button close the dialog through this handler.
        /// </summary>
        private void button_Отмена_Click(object sender, EventArgs e)
        {
            this.Закрыть();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            try
            {
                // GetFullPath resolves a relative entry against the current directory and throws
                // on an empty or malformed path. Every failure is logged as an error and the
                // dialog stays open.
                Путь.Text = Path.GetFullPath(Путь.Text);
                // The text box already holds the full path here. For example, typing archive with
                // C:\work as the current directory shows and checks C:\work\archive.
                if (!Directory.Exists(Путь.Text))
                    throw new Exception("Указанная папка не существует.");
            }
            catch (Exception exc) 
            {
                // Logged as a user error, including the custom message for a missing folder.
                logSystem.log_добавитьСобытие(new Событие(exc.Message, ТипСобытияEnum.ОшибкаПользователя));
                return;
            }

            // The OK result is set only after the folder is confirmed to exist.
            this.dialogResult = System.Windows.Forms.DialogResult.OK;
            this.Закрыть();
        }
    }
}
