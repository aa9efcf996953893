/*
 * Lets the user choose which of up to 16 camera names to connect to an encoder, then passes that
 * choice, the typed credentials and the IP to a callback supplied by the caller. The constructor
 * fills the text boxes and builds one check box per camera. A shared list of chosen camera indices
 * starts with every index, and the check-box handler keeps it in step with the boxes. When the add
 * button is clicked with a parsable IP, the handlers are detached and the callback receives that
 * same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
    public class DahuaEncoderHybridSetupDialog : ДиалогBase
    {
        /// <summary>
        /// Camera names capped at the first 16. A name's position here is the index stored in its
        /// check box tag and in the chosen list.
        /// </summary>
        private readonly List<string> _cameras;

        /// <summary>
        /// Indices of checked cameras in the order they were checked; an index unchecked and
        /// checked again moves to the end.
        /// </summary>
        private readonly List<int> _choosenCameras = new List<int>();

        /// <summary>
        /// Called from the add button with this dialog, the chosen indices and three strings.
        /// </summary>
        private readonly Action<DahuaEncoderHybridSetupDialog, IEnumerable<int>, String, string, string> _addEncoder;

        private IContainer components;
        private Label TextLabel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Button CloseButton;
        public Button AddEncoderButton;
        private TextBox IPTextBox;
        private TextBox loginTextBox;
        private TextBox PasswordTextBox;
        public Label resumeLabel;
        private GroupBox chanelsGroupBox;
        private Panel channelsPanel;

        /// <summary>
        /// Диалог
        /// </summary>
        /// <param name="addEncoder">методв addEncoder</param>
        /// <param name="cameras">камеры</param>
        /// <param name="ip">IP-адрес энкодера</param>
        /// <param name="login">логин</param>
        /// <param name="password">пароль</param>
        public DahuaEncoderHybridSetupDialog(
            Action<DahuaEncoderHybridSetupDialog,
            IEnumerable<int>, String, 
            String, 
            String> addEncoder, 
            IEnumerable<String> cameras, 
            String ip, 
            String login, 
            String password)
        {
            InitializeComponent();
            _addEncoder = addEncoder;
            _cameras = cameras.Take(16).ToList();
            IPTextBox.Text = ip;
            loginTextBox.Text = login;
            PasswordTextBox.Text = password;
            // The designer code leaves the button disabled, so it is switched on here.
            AddEncoderButton.Enabled = true;

            CreateChannelList();
        }

        /// <summary>
        /// Для каждой камеры добавляеется чекбокс
        /// </summary>
        private void CreateChannelList()
        {
            // Vertical offset of the next check box; each box sits 20 pixels below the previous
            // one, so the 16th is placed at 300.
            int buffY = 0;
            for (int i = 0; i < _cameras.Count; i++)
            {
                CheckBox checkBox = new CheckBox
                {
                    Location = new Point(15, buffY),
                    Width = 300,
                    Checked = true,
                    Tag = i.ToString(),
                    Text = _cameras[i]
                };

                // The first camera's box stays checked and disabled and gets no handler, so index
                // 0 can never leave the chosen list.
                if (i == 0) {
                    checkBox.Enabled = false;
                } else {
                    checkBox.CheckStateChanged += CheckBoxOnCheckedChanged;
                }
                
                // Every index starts out chosen because every box starts checked.
                _choosenCameras.Add(i);
                channelsPanel.Controls.Add(checkBox);
                
                buffY += 20;
            }
        }

        /// <summary>
        /// Добавить/убрать камеру из списка
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void CheckBoxOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            CheckBox checkBox = (CheckBox) sender;
            // Tag holds the index as a string, so "3" becomes 3.
            int index = Convert.ToInt32(checkBox.Tag);
            if (!checkBox.Checked)
            {
                _choosenCameras.Remove(index);
            }
            else
            {
                _choosenCameras.Add(index);
            }
        }

        private void AddEncoderClick(object sender, EventArgs e)
        {
            IPAddress ipAddress;
            if (!IPAddress.TryParse(IPTextBox.Text, out ipAddress))
            {
                System.Windows.MessageBox.Show(@"Укажите корректный IP");
                return;
            }

            // With the handlers detached, later toggles no longer change the list handed to the
            // callback. Removing the handler from the first box, which never had one, does
            // nothing.
            foreach (CheckBox checkBox in channelsPanel.Controls)
            {
                checkBox.CheckStateChanged -= CheckBoxOnCheckedChanged;
            }
            // The strings are passed in this order: login, password, then IP text.
            _addEncoder?.Invoke(this, _choosenCameras,
                                        loginTextBox.Text,
                                        PasswordTextBox.Text,
                                        IPTextBox.Text);
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            Закрыть();
        }

        private void chanelsGroupBox_Enter(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// label2 shows a fixed "16", the same cap the constructor applies to the camera list.
        /// </summary>
        private void InitializeComponent()
        {
            TextLabel = new Label();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            label5 = new Label();
            resumeLabel = new Label();
            AddEncoderButton = new Button();
            CloseButton = new Button();
            IPTextBox = new TextBox();
            loginTextBox = new TextBox();
            PasswordTextBox = new TextBox();
            chanelsGroupBox = new GroupBox();
            channelsPanel = new Panel();
            chanelsGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // TextLabel
            // 
            TextLabel.AutoSize = true;
            TextLabel.BackColor = SystemColors.ControlLightLight;
            TextLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 204);
            TextLabel.Location = new Point(13, 14);
            TextLabel.Name = "TextLabel";
            TextLabel.Size = new Size(147, 13);
            TextLabel.TabIndex = 1;
            TextLabel.Text = "Подключение энкодера";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = SystemColors.ControlLightLight;
            label1.Location = new Point(13, 49);
            label1.Name = "label1";
            label1.Size = new Size(137, 13);
            label1.TabIndex = 4;
            label1.Text = "Кол-во каналов энкодера";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = SystemColors.ControlLightLight;
            label2.Location = new Point(253, 49);
            label2.Name = "label2";
            label2.Size = new Size(19, 13);
            label2.TabIndex = 5;
            label2.Text = "16";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(13, 72);
            label3.Name = "label3";
            label3.Size = new Size(17, 13);
            label3.TabIndex = 6;
            label3.Text = "IP";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(13, 94);
            label4.Name = "label4";
            label4.Size = new Size(38, 13);
            label4.TabIndex = 7;
            label4.Text = "Логин";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(13, 116);
            label5.Name = "label5";
            label5.Size = new Size(45, 13);
            label5.TabIndex = 8;
            label5.Text = "Пароль";
            // 
            // resumeLabel
            // 
            resumeLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resumeLabel.Location = new Point(16, 497);
            resumeLabel.Name = "resumeLabel";
            resumeLabel.Size = new Size(321, 40);
            resumeLabel.TabIndex = 9;
            // 
            // AddEncoderButton
            // 
            AddEncoderButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AddEncoderButton.Enabled = false;
            AddEncoderButton.Location = new Point(106, 549);
            AddEncoderButton.Name = "AddEncoderButton";
            AddEncoderButton.Size = new Size(154, 23);
            AddEncoderButton.TabIndex = 10;
            AddEncoderButton.Text = "Добавить энкодер";
            AddEncoderButton.UseVisualStyleBackColor = true;
            AddEncoderButton.Click += AddEncoderClick;
            // 
            // CloseButton
            // 
            CloseButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CloseButton.Location = new Point(266, 549);
            CloseButton.Name = "CloseButton";
            CloseButton.Size = new Size(75, 23);
            CloseButton.TabIndex = 11;
            CloseButton.Text = "Закрыть";
            CloseButton.UseVisualStyleBackColor = true;
            CloseButton.Click += CloseButtonClick;
            // 
            // IPTextBox
            // 
            IPTextBox.Location = new Point(253, 69);
            IPTextBox.Name = "IPTextBox";
            IPTextBox.Size = new Size(88, 20);
            IPTextBox.TabIndex = 12;
            // 
            // loginTextBox
            // 
            loginTextBox.Location = new Point(253, 91);
            loginTextBox.Name = "loginTextBox";
            loginTextBox.Size = new Size(88, 20);
            loginTextBox.TabIndex = 13;
            loginTextBox.Text = "admin";
            // 
            // PasswordTextBox
            // 
            PasswordTextBox.Location = new Point(253, 113);
            PasswordTextBox.Name = "PasswordTextBox";
            PasswordTextBox.Size = new Size(88, 20);
            PasswordTextBox.TabIndex = 14;
            // 
            // chanelsGroupBox
            // 
            chanelsGroupBox.Controls.Add(channelsPanel);
            chanelsGroupBox.Location = new Point(16, 139);
            chanelsGroupBox.Name = "chanelsGroupBox";
            chanelsGroupBox.Size = new Size(325, 355);
            chanelsGroupBox.TabIndex = 15;
            chanelsGroupBox.TabStop = false;
            chanelsGroupBox.Text = "Выбор каналов для подключения к энкодеру";
            chanelsGroupBox.Enter += chanelsGroupBox_Enter;
            // 
            // channelsPanel
            // 
            channelsPanel.Location = new Point(0, 19);
            channelsPanel.Name = "channelsPanel";
            channelsPanel.Size = new Size(325, 330);
            channelsPanel.TabIndex = 0;
            // 
            // DahuaEncoderHybridSetupDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLightLight;
            Controls.Add(PasswordTextBox);
            Controls.Add(loginTextBox);
            Controls.Add(IPTextBox);
            Controls.Add(CloseButton);
            Controls.Add(AddEncoderButton);
            Controls.Add(resumeLabel);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(TextLabel);
            Controls.Add(chanelsGroupBox);
            Name = "DahuaEncoderHybridSetupDialog";
            ((Control)this).Size = new Size(351, 575);
            chanelsGroupBox.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
