/*
 * Shows a dialog that connects the client to its database as a named user and picks which
 * recognition servers the client uses. The constructor fills the fields from the saved project and
 * client options, and SetConnectionMode switches the controls between a connected and a
 * disconnected layout. The OK handler checks the input, points DBRequester at the chosen host,
 * authorises the user, saves the host and user, and reloads the server list from the database. The
 * close button and Escape can write the checked servers back to the client options through
 * SetConfig. Callers then read IsOptionsChanched, DisconnectNeeded and Servers.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Linq;
using Mirivio.Extentions.Configuration;
using Alrelin.AutoClient.Options;
using Alrelin.BL.BD;
using Alrelin.AppFramework;
using Alrelin.AutoClient.Options.Config;
using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.AutoClient.Controls {
    public class OptionsForm : System.Windows.Forms.Form {
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Panel panel1;
        private TextBox textBoxAddress;
        private TextBox textBoxSQLPort;
        private Button buttonOK;
        private Label label1;
        private Label label2;
        private Label labelInfo;
        private Label label4;
        private Label label5;
        private TextBox textBoxUserName;
        private TextBox textBoxPassword;
        private GroupBox groupBox1;
        private Button buttonCancel;
        private GroupBox groupBox2;
		private System.ComponentModel.Container components = null;
        private IConfigManager _configManager;
        private GroupBox serversSettings;
        private CheckedListBox serverListBox;
        private IDbConfig _mainConfig;
        private ClientConfig _clientConfig;
        private DCRClientOptions _clientConfigManager;
        /// <summary>
        /// Set only by SetConfig, so it stays null until the checked servers have been written back
        /// at least once.
        /// </summary>
        public IList<RecognitionServer> Servers;

        /// <summary>
        /// Mask text shown in the password box when a saved user exists. On OK it means "reuse the
        /// stored password" rather than a typed one.
        /// </summary>
        private const string EmptyPassword = "************";
        /// <summary>
        /// Becomes true after a successful login or after SetConfig saves the server list. It is
        /// cleared when a connect or disconnect starts.
        /// </summary>
        private bool _optionsChanched;
        private bool _disconnectNeeded;
        /// <summary>
        /// Records that entering the password box cleared the mask, so leaving it empty can put the
        /// mask back.
        /// </summary>
        private bool _tracePasswordNeeded;
        /// <summary>
        /// onConnectNow picks the first layout. True opens the form read-only, with the close
        /// button as the default action.
        /// </summary>
        public OptionsForm(bool onConnectNow) {
            InitializeComponent();
            _configManager = ConfigManager.Instance;
            _mainConfig = _configManager.Current;
            _clientConfigManager = DCRClientOptions.Instance;
            _clientConfig = _clientConfigManager.Options;
            AddRecognitionServers(_clientConfig.RecognitionServers);

            textBoxAddress.MaxLength = 30;
            textBoxPassword.MaxLength = 40;
            // Five characters are enough for the largest ushort port, 65535.
            textBoxSQLPort.MaxLength = 5;
            textBoxAddress.MaxLength = 15;

            try {
                // A null address means the local computer. A bad address, or any exception while
                // reading the options, also falls back to local mode in the catch.
                string ipAddress = ProjectOptions.Instance.Authentication.Host.IpAddress;
                if(ipAddress == null) {
                    radioButton1.Checked = true;
                } else {
                    ushort port = ProjectOptions.Instance.Authentication.Host.Port;
                    // The parsed value is discarded. The call only throws on bad text, which sends
                    // control to the catch.
                    IPAddress.Parse(ipAddress);
                    radioButton2.Checked = true;
                    textBoxAddress.Text = ipAddress;
                    textBoxSQLPort.Text = port.ToString();
                }
            } catch {
                radioButton1.Checked = true;
            }

            SetConnectionMode(ProjectOptions.Instance.Authentication.User.GetUserAutification(), onConnectNow);
        }

        private void AddRecognitionServers(IList<RecognitionServer> servers) {
            if(servers == null) return;
            foreach(RecognitionServer server in servers) {
                if (server.Host == null) continue;
                // A server starts checked only if it is connected and has no connection failure.
                // Entries with a null Host are skipped.
                if(server.IsConnected && !server.ConnectionFail) {
                    serverListBox.Items.Add(server.Host, CheckState.Checked);
                } else {
                    serverListBox.Items.Add(server.Host, CheckState.Unchecked);
                }
            }
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
        	this.radioButton1 = new RadioButton();
        	this.radioButton2 = new RadioButton();
        	this.textBoxAddress = new TextBox();
        	this.panel1 = new Panel();
        	this.serversSettings = new GroupBox();
        	this.serverListBox = new CheckedListBox();
        	this.groupBox2 = new GroupBox();
        	this.textBoxUserName = new TextBox();
        	this.textBoxPassword = new TextBox();
        	this.label4 = new Label();
        	this.label5 = new Label();
        	this.buttonCancel = new Button();
        	this.groupBox1 = new GroupBox();
        	this.label2 = new Label();
        	this.label1 = new Label();
        	this.textBoxSQLPort = new TextBox();
        	this.labelInfo = new Label();
        	this.buttonOK = new Button();
        	this.panel1.SuspendLayout();
        	this.serversSettings.SuspendLayout();
        	this.groupBox2.SuspendLayout();
        	this.groupBox1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// radioButton1
        	// 
        	this.radioButton1.Checked = true;
        	this.radioButton1.Location = new System.Drawing.Point(20, 16);
        	this.radioButton1.Name = "radioButton1";
        	this.radioButton1.Size = new System.Drawing.Size(148, 24);
        	this.radioButton1.TabIndex = 0;
        	this.radioButton1.TabStop = true;
        	this.radioButton1.Text = "локальный компьютер";
        	this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
        	// 
        	// radioButton2
        	// 
        	this.radioButton2.Location = new System.Drawing.Point(20, 40);
        	this.radioButton2.Name = "radioButton2";
        	this.radioButton2.Size = new System.Drawing.Size(156, 24);
        	this.radioButton2.TabIndex = 1;
        	this.radioButton2.Text = "удаленный сервер";
        	this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
        	// 
        	// textBoxAddress
        	// 
        	this.textBoxAddress.Enabled = false;
        	this.textBoxAddress.Location = new System.Drawing.Point(67, 70);
        	this.textBoxAddress.MaxLength = 16;
        	this.textBoxAddress.Name = "textBoxAddress";
        	this.textBoxAddress.Size = new System.Drawing.Size(104, 20);
        	this.textBoxAddress.TabIndex = 2;
        	this.textBoxAddress.Text = "192.168.0.100";
        	// 
        	// panel1
        	// 
        	this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        	this.panel1.Controls.Add(this.serversSettings);
        	this.panel1.Controls.Add(this.groupBox2);
        	this.panel1.Controls.Add(this.buttonCancel);
        	this.panel1.Controls.Add(this.groupBox1);
        	this.panel1.Controls.Add(this.labelInfo);
        	this.panel1.Controls.Add(this.buttonOK);
        	this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.panel1.Location = new System.Drawing.Point(0, 0);
        	this.panel1.Name = "panel1";
        	this.panel1.Size = new System.Drawing.Size(490, 293);
        	this.panel1.TabIndex = 1;
        	// 
        	// serversSettings
        	// 
        	this.serversSettings.Controls.Add(this.serverListBox);
        	this.serversSettings.Location = new System.Drawing.Point(214, 8);
        	this.serversSettings.Name = "serversSettings";
        	this.serversSettings.Size = new System.Drawing.Size(261, 232);
        	this.serversSettings.TabIndex = 32;
        	this.serversSettings.TabStop = false;
        	this.serversSettings.Text = "Подключение к серверам распознавания";
        	// 
        	// serverListBox
        	// 
        	this.serverListBox.FormattingEnabled = true;
        	this.serverListBox.Location = new System.Drawing.Point(11, 19);
        	this.serverListBox.Name = "serverListBox";
        	this.serverListBox.Size = new System.Drawing.Size(237, 199);
        	this.serverListBox.TabIndex = 0;
        	// 
        	// groupBox2
        	// 
        	this.groupBox2.Controls.Add(this.textBoxUserName);
        	this.groupBox2.Controls.Add(this.textBoxPassword);
        	this.groupBox2.Controls.Add(this.label4);
        	this.groupBox2.Controls.Add(this.label5);
        	this.groupBox2.Location = new System.Drawing.Point(8, 8);
        	this.groupBox2.Name = "groupBox2";
        	this.groupBox2.Size = new System.Drawing.Size(200, 88);
        	this.groupBox2.TabIndex = 30;
        	this.groupBox2.TabStop = false;
        	this.groupBox2.Text = "Пользователь";
        	// 
        	// textBoxUserName
        	// 
        	this.textBoxUserName.Location = new System.Drawing.Point(88, 24);
        	this.textBoxUserName.MaxLength = 20;
        	this.textBoxUserName.Name = "textBoxUserName";
        	this.textBoxUserName.Size = new System.Drawing.Size(100, 20);
        	this.textBoxUserName.TabIndex = 23;
        	this.textBoxUserName.TextChanged += new System.EventHandler(this.textBoxUserName_TextChanged);
        	this.textBoxUserName.Enter += new System.EventHandler(this.textBoxUserName_Enter);
        	// 
        	// textBoxPassword
        	// 
        	this.textBoxPassword.Location = new System.Drawing.Point(88, 56);
        	this.textBoxPassword.MaxLength = 40;
        	this.textBoxPassword.Name = "textBoxPassword";
        	this.textBoxPassword.PasswordChar = '*';
        	this.textBoxPassword.Size = new System.Drawing.Size(100, 20);
        	this.textBoxPassword.TabIndex = 24;
        	this.textBoxPassword.Enter += new System.EventHandler(this.textBoxUserName_Enter);
        	this.textBoxPassword.Leave += new System.EventHandler(this.textBoxPassword_Leave);
        	// 
        	// label4
        	// 
        	this.label4.Location = new System.Drawing.Point(8, 24);
        	this.label4.Name = "label4";
        	this.label4.Size = new System.Drawing.Size(80, 16);
        	this.label4.TabIndex = 25;
        	this.label4.Text = "пользователь";
        	// 
        	// label5
        	// 
        	this.label5.Location = new System.Drawing.Point(24, 56);
        	this.label5.Name = "label5";
        	this.label5.Size = new System.Drawing.Size(56, 16);
        	this.label5.TabIndex = 26;
        	this.label5.Text = "пароль";
        	// 
        	// buttonCancel
        	// 
        	this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	this.buttonCancel.Location = new System.Drawing.Point(380, 256);
        	this.buttonCancel.Name = "buttonCancel";
        	this.buttonCancel.Size = new System.Drawing.Size(96, 23);
        	this.buttonCancel.TabIndex = 29;
        	this.buttonCancel.Text = "Закрыть";
        	this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
        	this.buttonCancel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OptionsForm_KeyDown);
        	// 
        	// groupBox1
        	// 
        	this.groupBox1.Controls.Add(this.radioButton1);
        	this.groupBox1.Controls.Add(this.label2);
        	this.groupBox1.Controls.Add(this.label1);
        	this.groupBox1.Controls.Add(this.textBoxSQLPort);
        	this.groupBox1.Controls.Add(this.radioButton2);
        	this.groupBox1.Controls.Add(this.textBoxAddress);
        	this.groupBox1.Location = new System.Drawing.Point(8, 104);
        	this.groupBox1.Name = "groupBox1";
        	this.groupBox1.Size = new System.Drawing.Size(200, 136);
        	this.groupBox1.TabIndex = 28;
        	this.groupBox1.TabStop = false;
        	this.groupBox1.Text = "База данных";
        	// 
        	// label2
        	// 
        	this.label2.Location = new System.Drawing.Point(20, 100);
        	this.label2.Name = "label2";
        	this.label2.Size = new System.Drawing.Size(80, 32);
        	this.label2.TabIndex = 20;
        	this.label2.Text = "Порт сервера базы данных";
        	// 
        	// label1
        	// 
        	this.label1.Location = new System.Drawing.Point(19, 70);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(48, 32);
        	this.label1.TabIndex = 19;
        	this.label1.Text = "IP адрес";
        	// 
        	// textBoxSQLPort
        	// 
        	this.textBoxSQLPort.Enabled = false;
        	this.textBoxSQLPort.Location = new System.Drawing.Point(115, 102);
        	this.textBoxSQLPort.MaxLength = 6;
        	this.textBoxSQLPort.Name = "textBoxSQLPort";
        	this.textBoxSQLPort.Size = new System.Drawing.Size(56, 20);
        	this.textBoxSQLPort.TabIndex = 4;
        	this.textBoxSQLPort.Text = "3306";
        	// 
        	// labelInfo
        	// 
        	this.labelInfo.Location = new System.Drawing.Point(4, 248);
        	this.labelInfo.Name = "labelInfo";
        	this.labelInfo.Size = new System.Drawing.Size(208, 32);
        	this.labelInfo.TabIndex = 21;
        	this.labelInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        	// 
        	// buttonOK
        	// 
        	this.buttonOK.Location = new System.Drawing.Point(284, 256);
        	this.buttonOK.Name = "buttonOK";
        	this.buttonOK.Size = new System.Drawing.Size(90, 23);
        	this.buttonOK.TabIndex = 5;
        	this.buttonOK.Text = "Подключиться";
        	this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
        	this.buttonOK.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OptionsForm_KeyDown);
        	// 
        	// OptionsForm
        	// 
        	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        	this.ClientSize = new System.Drawing.Size(490, 293);
        	this.Controls.Add(this.panel1);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        	this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "OptionsForm";
        	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        	this.Text = "Настройки подключения";
        	this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OptionsForm_KeyDown);
        	this.panel1.ResumeLayout(false);
        	this.serversSettings.ResumeLayout(false);
        	this.groupBox2.ResumeLayout(false);
        	this.groupBox2.PerformLayout();
        	this.groupBox1.ResumeLayout(false);
        	this.groupBox1.PerformLayout();
        	this.ResumeLayout(false);
		}
		#endregion

        
        /// <summary>
        /// CheckedChanged fires on both radio buttons when one is clicked, so each handler acts
        /// only for the button that became checked.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e) {
            if(radioButton1.Checked)
                SetMode(false);
        }

        private void radioButton2_CheckedChanged(object sender, System.EventArgs e) {
            if(radioButton2.Checked)
                SetMode(true);
        }

        private void SetMode(bool enabled) {
            textBoxAddress.Enabled = enabled;
            textBoxSQLPort.Enabled = enabled;
        }

        /// <summary>
        /// In connected mode every input is read-only and the database group is disabled, and only
        /// the server list stays usable. Disconnected mode reverses this.
        /// </summary>
        private void SetConnectionMode(Alrelin.AppFramework.User user, bool connected) {
            textBoxAddress.ReadOnly = connected;
            textBoxSQLPort.ReadOnly = connected;
            textBoxUserName.ReadOnly = connected;
            textBoxPassword.ReadOnly = connected;
            radioButton1.Enabled = !connected;
            radioButton2.Enabled = !connected;
            groupBox1.Enabled = !connected;

            if(connected) {
                buttonOK.Text = "Отключиться";
                // While connected, Enter presses the close button and there is no cancel button,
                // so Escape is left to OptionsForm_KeyDown.
                AcceptButton = buttonCancel;
                CancelButton = null;
                serverListBox.Enabled = true;
                buttonCancel.Focus();
            } else {
                buttonOK.Text = "Подключиться";
                AcceptButton = buttonOK;
                CancelButton = buttonCancel;
                serverListBox.Enabled = false;
                buttonOK.Focus();
            }

            // A saved user shows its name with the password mask, never the stored password
            // itself.
            if(user.IsEmpty) {
                textBoxUserName.Text = null;
                textBoxPassword.Text = null;
            } else {
                textBoxUserName.Text = user.name;
                textBoxPassword.Text = EmptyPassword;
            }
        }

        /// <summary>
        /// The button caption acts as the mode flag. Any caption other than the connect text runs
        /// the disconnect branch.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e) {
            Alrelin.AppFramework.User oldUser = ProjectOptions.Instance.Authentication.User.GetUserAutification();

            // Disconnecting only sets flags and resets the layout. The form stays open, and the
            // caller acts on DisconnectNeeded.
            if(buttonOK.Text != "Подключиться") {//DISCONNECT
                _disconnectNeeded = true;
                _optionsChanched = false;
                serverListBox.Enabled = false;
                SetConnectionMode(oldUser, false);
                labelInfo.Text = "Отключение...";

                return;
            }

            labelInfo.Text = "Подключение...";
            // Lets the label repaint before the blocking database calls below.
            System.Windows.Forms.Application.DoEvents();

            string ipAdress;
            ushort sqlPort;

            // Local mode has no address and takes the port from the main config, or 0 if reading
            // it throws.
            if(radioButton1.Checked) {
                ipAdress = null;
                try {
                    sqlPort = _mainConfig.DbPort;
                } catch(Exception) {
                    sqlPort = 0;
                }
            } else {
                ipAdress = textBoxAddress.Text;
                try {
                    IPAddress.Parse(ipAdress);
                    // IPAddress.Parse also accepts short forms such as "10.1", so a full dotted
                    // quad of four parts is required here.
                    if(ipAdress.Split('.').Length != 4)
                        throw new Exception();
                } catch {
                    MessageBox.Show(this, "IP адрес задан не правильно", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    labelInfo.Text = "";
                    textBoxAddress.Text = "192.168.0.100";
                    textBoxAddress.Focus();
                    textBoxAddress.SelectAll();

                    return;
                }

                try {
                    sqlPort = ushort.Parse(textBoxSQLPort.Text);
                } catch {
                    MessageBox.Show(this, "Порт задан не правильно", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    labelInfo.Text = "";

                    textBoxSQLPort.Text = "3306";
                    textBoxSQLPort.Focus();
                    textBoxSQLPort.SelectAll();

                    return;
                }
            }

            Alrelin.AppFramework.User user;
            user.name = textBoxUserName.Text;
            user.password = textBoxPassword.Text;

            // Removing spaces rejects names made only of spaces. Other whitespace is not removed.
            if(user.name.Replace(" ", "") == "") {
                MessageBox.Show(this, "Имя пользователя не может быть пустым", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBoxUserName.Focus();

                return;
            }

            bool useHashPassword = false;
            // Example: saved user "ivan" with a stored password, the name still "ivan" and the box
            // still masked. The stored password is sent with useHashPassword true. A blank box, or
            // a changed name, ends in the error instead.
            if(user.password.Replace(" ", "") == "" || user.password == EmptyPassword) {
                if(oldUser.password != null && oldUser.name == user.name && user.password == EmptyPassword) {
                    user.password = oldUser.password;
                    useHashPassword = true;
                } else {
                    MessageBox.Show(this, "Пароль не может быть пустым", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxPassword.Focus();
                    labelInfo.Text = "";

                    return;
                }
            }

            // Both flags are cleared before trying, so a failed attempt leaves nothing for the
            // caller to act on.
            _disconnectNeeded = false;
            _optionsChanched = false;

            // Commit runs only when SetOptions does not throw. The open-failure path returns
            // before it.
            using(DBRequester.DBRequesterConnectionStringHelper helper = DBRequester.GetDBRequesterConnectionStringHelper()) {
                try {
                    DBRequester.SetOptions(ipAdress, sqlPort, _mainConfig.UserClientName, _mainConfig.UserClientPassword, _mainConfig.DatabaseName);
                    helper.Commit();
                } catch(Alrelin.BL.Exeptions.SQLServerOpenException) {
                    string format;
                    if(ipAdress == null) {
                        format = "Не могу подключиться к серверу SQL на локальном компьютере";
                    } else {
                        format = string.Format("Не могу подключиться к серверу SQL\nпо адресу{0}:{1}", ipAdress, sqlPort);
                    }
                    MessageBox.Show(this, format, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    labelInfo.Text = "Ошибка подключения";
                    textBoxAddress.Focus();
                    textBoxAddress.SelectAll();

                    return;
                }
            }

            try {
                int current_user_id;
                // Only WrongPassword and UserNotExists stop here. Any other state goes on to load
                // the rights.
                UserAuthorisationState userState = UserRequester.GetAuthorisationState(user, useHashPassword, out current_user_id);
                switch(userState) {
                    case UserAuthorisationState.WrongPassword:
                        MessageBox.Show(this, string.Format("Пароль пользователя {0} указан неверно", user.name), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        textBoxPassword.Focus();
                        textBoxPassword.SelectAll();
                        labelInfo.Text = "Ошибка подключения. Пароль неверен";
                        return;
                    case UserAuthorisationState.UserNotExists:
                        MessageBox.Show(this, string.Format("Подключение к БД успешно, но пользователь {0} не существует", user.name), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        textBoxUserName.Focus();
                        textBoxUserName.SelectAll();
                        labelInfo.Text = "Ошибка подключения. Пользователь не существует";
                        return;
                    case UserAuthorisationState.OK:
                        break;
                }
                Alrelin.BL.BD.Users.UserRights userRights;

                // The user id came back from the authorisation call. Failing to load rights is
                // reported as a missing user.
                try {
                    userRights = UserRequester.GetUser(current_user_id);
                } catch(Exception) {
                    MessageBox.Show(this, string.Format("Подключение к БД успешно, но пользователь {0} не существует", user.name), App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxUserName.Focus();
                    textBoxUserName.SelectAll();
                    labelInfo.Text = "Ошибка подключения. Пользователь не существует";
                    return;
                }

                AuthUserHelper.Instance.UserRights = userRights;
                textBoxPassword.ReadOnly = true;
                labelInfo.Text = string.Format("Пользователь {0} авторизован успешно", user.name);
                // The user is stored before SetServers, because SetServers authorises again with
                // these saved credentials to find the user id.
                ProjectOptions.Instance.Authentication.User.SetAutification(user, useHashPassword);

                SetConnectionMode(user, true);
                SetServers();
                
                DBCache.FlushCache();
                DBCache.FlushChannelNames();

                // The host and port are saved only after authorisation and the server list have
                // succeeded.
                ProjectOptions.Instance.Authentication.Host.Port = sqlPort;
                ProjectOptions.Instance.Authentication.Host.IpAddress = ipAdress;

                ProjectOptions.Instance.Save();

                _disconnectNeeded = false;
                _optionsChanched = true;
            } catch(Alrelin.BL.Exeptions.SQLServerOpenException) {
                MessageBox.Show(this, "Связь с сервером базы данных оборвалась в процессе авторизации", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);

                _disconnectNeeded = true;
                _optionsChanched = false;
                serverListBox.Enabled = false;
                SetConnectionMode(oldUser, false);
                labelInfo.Text = "Отключение...";
            }
        }
        
        private void SetServers() {
            int userId;
            // Uses the saved credentials with hashing on to get the current user's id. The
            // returned state is ignored.
            UserRequester.GetAuthorisationState(ProjectOptions.Instance.Authentication.User.GetUserAutification(), true, out userId);
            IList<RemoteServer> servers = ServersRequester.GetServersByUserId(userId);
            serverListBox.Items.Clear();
            foreach(RemoteServer server in servers) {
                // Each server adds its Ip, plus its OuterIp when it has one, and all entries start
                // checked.
                serverListBox.Items.Add(server.Ip, CheckState.Checked);
                if(!string.IsNullOrEmpty(server.OuterIp)) {
                    serverListBox.Items.Add(server.OuterIp, CheckState.Checked);
                }
            }
        }

        public bool IsOptionsChanched {
            get { return _optionsChanched; }
        }

        /// <summary>
        /// With nothing checked, the form asks for a disconnect, saves the empty choice and closes.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e) {
            CheckedListBox.CheckedItemCollection checkedItem =  serverListBox.CheckedItems;
            List<RecognitionServer> servers = _clientConfigManager.Options.RecognitionServers;
            if (checkedItem.Count == 0) {
                _disconnectNeeded = true;
                ConnectionChanged();
                Close();
                return;
            }
            foreach (string box in checkedItem) {
                // A checked host is accepted only if a connected configured server has that host
                // and the config holds no more servers than are checked. Example: config A,B
                // connected with A,B checked saves nothing. With only A checked, 2 > 1, so the
                // list is saved once.
                if (servers != null && servers.Where(server => server.IsConnected && server.Host == box).Any() && servers.Count <= checkedItem.Count) continue;
                ConnectionChanged();
                break;
            }
            Close();
        }

        private void OptionsForm_KeyDown(object sender, KeyEventArgs e) {
            // Escape saves the current server choice. Closing is left to the form's cancel button
            // when one is set.
            if(e.KeyCode == Keys.Escape) {
                ConnectionChanged();
            }
        }

        private void ConnectionChanged() {
            CheckedListBox.ObjectCollection listBox = serverListBox.Items;
            CheckedListBox.CheckedItemCollection checkedBox = serverListBox.CheckedItems;
            SetConfig(listBox, checkedBox);
            _optionsChanched = true;
        }

        /// <summary>
        /// Rebuilds the whole server list in the list box's order, marking each entry connected if
        /// its text matches any checked item.
        /// </summary>
        private void SetConfig(CheckedListBox.ObjectCollection listBox, CheckedListBox.CheckedItemCollection checkedBox) {
            List<RecognitionServer> list = new List<RecognitionServer>();
            foreach (object o in listBox) {
                bool isChecked = false;
                // Matching is by ToString. If the same host appears twice, both copies count as
                // checked when either one is.
                foreach (object o1 in checkedBox) {
                    if (o.ToString() == o1.ToString()) isChecked = true;
                }
                if(isChecked) {
                    list.Add(new RecognitionServer {Host = o.ToString(), IsConnected = true});
                } else {
                    list.Add(new RecognitionServer {Host = o.ToString(), IsConnected = false});
                }
            }
            _clientConfig.RecognitionServers = list;
            Servers = list;
            _clientConfigManager.Save();
        }

        public bool DisconnectNeeded {
            get { return _disconnectNeeded; }
        }

        /// <summary>
        /// Shared Enter handler for the name and password boxes. Read-only boxes pass focus to the
        /// OK button.
        /// </summary>
        private void textBoxUserName_Enter(object sender, EventArgs e) {
            TextBox box = (TextBox) sender;
            if (box.ReadOnly)
                buttonOK.Focus();
            else if (box == textBoxPassword && textBoxPassword.Text == EmptyPassword) {
                // Clearing the mask lets the user type a new password. textBoxPassword_Leave
                // restores the mask if nothing was typed.
                _tracePasswordNeeded = true;
                textBoxPassword.Text = string.Empty;
            }
        }

        private void textBoxUserName_TextChanged(object sender, EventArgs e) {
            // Changing the name drops the mask, so the stored password cannot be reused without
            // typing a password again.
            if(textBoxPassword.Text == EmptyPassword) {
                textBoxPassword.Text =null;
            }
        }

        private void textBoxPassword_Leave(object sender, EventArgs e) {
            // The mask comes back only when this box cleared it on Enter and it is still empty.
            if (_tracePasswordNeeded && textBoxPassword.Text == string.Empty) {
                textBoxPassword.Text =  EmptyPassword;
                _tracePasswordNeeded = false;
            }
        }
    }
}
