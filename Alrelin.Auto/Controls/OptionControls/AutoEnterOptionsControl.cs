/*
 * Edits the automatic start-up and login settings: which user logs in automatically, the saved
 * credentials for auto-connecting to Domination servers, starting with the operating system, and
 * hiding to the tray. The constructor fills the user list and a name-to-id table from
 * UserRequester. LoadParams copies the stored settings into the controls while _onLoad makes the
 * checkbox handlers do nothing. After loading, the handlers keep the user selection in step and
 * ask for connection credentials. AcceptChanges writes the controls back to DCRServerOptions and
 * the Server autorun entry, and _connectingSettings carries the chosen credentials between these
 * steps.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Alrelin.AppFramework;
using Alrelin.AppFramework.BaseControls;
using Alrelin.BL.BD;
using static Alrelin.BL.BD.Registry;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.Users;

namespace Alrelin.Auto.Controls.OptionControls
{
	/// <summary>
	/// Автоматический вход в приложение
	/// </summary>
	public class AutoEnterOptionsControl : OptionsControlBase
	{
		private GroupBox groupBox1;
		private CheckBox checkBoxSystemEnter;
		private CheckBox checkBoxTrey;

		private IContainer components;
		private ToolTip toolTip1;
		private ComboBox comboBoxUsers;
		private CheckBox checkBoxAutoEnter;
		private TextBox textBoxPassword;
		private CheckBox checkBoxConnect;
		/// <summary>
		/// Maps each user name shown in comboBoxUsers to its id, so AcceptChanges can store the id
		/// of the selected name; a duplicate name would make Hashtable.Add throw in the
		/// constructor.
		/// </summary>
		private readonly Hashtable _usersTable;

		/// <summary>
		/// Credentials passed to the constructor, offered as the "Yes" answer when auto-connect is
		/// ticked.
		/// </summary>
		private readonly User _currectConnectSettings;
		/// <summary>
		/// Credentials that AcceptChanges stores while auto-connect is ticked; LoadParams reads
		/// them from the options and the connect handler replaces them.
		/// </summary>
		private User _connectingSettings;

		private const string TEXT_CAPTION_FORM = "Автоматический вход";

		public AutoEnterOptionsControl(User currectConnectionDominationUser): base()
		{
			InitializeComponent();

			_currectConnectSettings = currectConnectionDominationUser;

			// A null result counts as no users, which leaves the list empty with nothing selected.
			USER[] users = UserRequester.UsersNames() ?? new USER[0];
			_usersTable = new Hashtable();
			for (int i = 0; i < users.Length; i++)
			{
				comboBoxUsers.Items.Add(users[i].name);
				_usersTable.Add(users[i].name,users[i].id);
			}
			if (comboBoxUsers.Items.Count > 0)
				comboBoxUsers.SelectedIndex = 0;
		}

		/// <summary>
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Обязательный метод для поддержки конструктора - не изменяйте
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.checkBoxConnect = new System.Windows.Forms.CheckBox();
            this.comboBoxUsers = new System.Windows.Forms.ComboBox();
            this.checkBoxSystemEnter = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoEnter = new System.Windows.Forms.CheckBox();
            this.checkBoxTrey = new System.Windows.Forms.CheckBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxConnect
            // 
            this.checkBoxConnect.Location = new System.Drawing.Point(24, 23);
            this.checkBoxConnect.Name = "checkBoxConnect";
            this.checkBoxConnect.Size = new System.Drawing.Size(192, 32);
            this.checkBoxConnect.TabIndex = 28;
            this.checkBoxConnect.Text = "автоматическое подключение к серверам Domination";
            this.toolTip1.SetToolTip(this.checkBoxConnect, "Автоматическое подключение к серверам Domination");
            this.checkBoxConnect.CheckedChanged += new System.EventHandler(this.checkBoxConnect_CheckedChanged);
            // 
            // comboBoxUsers
            // 
            this.comboBoxUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUsers.Location = new System.Drawing.Point(42, 87);
            this.comboBoxUsers.Name = "comboBoxUsers";
            this.comboBoxUsers.Size = new System.Drawing.Size(160, 21);
            this.comboBoxUsers.TabIndex = 27;
            // 
            // checkBoxSystemEnter
            // 
            this.checkBoxSystemEnter.Location = new System.Drawing.Point(24, 122);
            this.checkBoxSystemEnter.Name = "checkBoxSystemEnter";
            this.checkBoxSystemEnter.Size = new System.Drawing.Size(192, 16);
            this.checkBoxSystemEnter.TabIndex = 21;
            this.checkBoxSystemEnter.Text = "загружать при входе в систему";
            this.toolTip1.SetToolTip(this.checkBoxSystemEnter,
                                     "Автоматический старт Domination АВТО при запуске операционной системы");
            // 
            // checkBoxAutoEnter
            // 
            this.checkBoxAutoEnter.Location = new System.Drawing.Point(24, 56);
            this.checkBoxAutoEnter.Name = "checkBoxAutoEnter";
            this.checkBoxAutoEnter.Size = new System.Drawing.Size(191, 30);
            this.checkBoxAutoEnter.TabIndex = 1;
            this.checkBoxAutoEnter.Text = "автоматическая авторизация на сервере Domination АВТО";
            this.toolTip1.SetToolTip(this.checkBoxAutoEnter, "Автоматический вход без ввода имени пользователя и пароля");
            this.checkBoxAutoEnter.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBoxTrey
            // 
            this.checkBoxTrey.Location = new System.Drawing.Point(24, 152);
            this.checkBoxTrey.Name = "checkBoxTrey";
            this.checkBoxTrey.Size = new System.Drawing.Size(192, 16);
            this.checkBoxTrey.TabIndex = 2;
            this.checkBoxTrey.Text = "сворачивать в трей при запуске";
            this.toolTip1.SetToolTip(this.checkBoxTrey, "Переход в \"тихий\" режим после запуска");
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(0, 0);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.MaxLength = 40;
            this.textBoxPassword.TabIndex = 0;
            this.textBoxPassword.Text = "";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxAutoEnter);
            this.groupBox1.Controls.Add(this.checkBoxTrey);
            this.groupBox1.Controls.Add(this.comboBoxUsers);
            this.groupBox1.Controls.Add(this.checkBoxSystemEnter);
            this.groupBox1.Controls.Add(this.checkBoxConnect);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(849, 366);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            // 
            // AutoEnterOptionsControl
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "AutoEnterOptionsControl";
            this.Size = new System.Drawing.Size(849, 366);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// True while LoadParams sets the checkboxes, so both CheckedChanged handlers return at
		/// once instead of prompting or changing the selection.
		/// </summary>
		private bool _onLoad;
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (_onLoad)
				return;

			// Prefers the currently authorised user by exact name, otherwise the first user; with
			// no users it shows a message and unticks the box, which runs this handler again with
			// Checked false.
			if (checkBoxAutoEnter.Checked)
			{
				if (AuthUserHelper.Instance.UserRights != null)
				{
					int index = comboBoxUsers.FindStringExact(AuthUserHelper.Instance.UserRights.Name);
					if (index != -1)
						comboBoxUsers.SelectedIndex = index;
					else
					{
						if (comboBoxUsers.Items.Count == 0)
						{
							MessageBox.Show("Ни один пользователь не задан", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
							checkBoxAutoEnter.Checked = false;
						}
						else
							comboBoxUsers.SelectedIndex = 0;
					}
				}
				else
				{
					if (comboBoxUsers.Items.Count == 0)
					{
						MessageBox.Show("Ни один пользователь не задан", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
						checkBoxAutoEnter.Checked = false;
					}
					else
						comboBoxUsers.SelectedIndex = 0;
				}
			}
			comboBoxUsers.Enabled = checkBoxAutoEnter.Checked;
		}

		/// <summary>
		/// Принять изменения в настройках
		/// </summary>
		public override void AcceptChanges()
		{
			// Returns unless the base flag _base_alreadyLoad is set, so control values that were
			// never loaded are not written.
			if (!_base_alreadyLoad)
				return;

			try
			{
				// Autorun changes only when the checkbox differs from the current state, so saving
				// unchanged settings leaves the entry alone.
				if (checkBoxSystemEnter.Checked && !Server.IsAutoRunOn())
				{
					Server.SetAutoRun(Application.ExecutablePath);
				}
				else if (!checkBoxSystemEnter.Checked && Server.IsAutoRunOn())
				{
					Server.ClearAutoRun();
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				MessageBox.Show(null, ex.Message + "\nДля установки автоматического входа в систему необходимо запустить программу с правами администратора.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The checkbox goes back to the real autorun state after a refusal, and the
				// remaining settings below are still saved.
				checkBoxSystemEnter.Checked = Server.IsAutoRunOn();  
			}
			DCRServerOptions.HideToTrey = checkBoxTrey.Checked;

			if (checkBoxAutoEnter.Checked)
			{
                // A stored id of -1 means no automatic login, which is the value LoadParams checks
                // for.
                DCRServerOptions.SetAutoEnterUserId((int)_usersTable[comboBoxUsers.Text]);
			}
			else
			{
				DCRServerOptions.SetAutoEnterUserId(-1);
			}

			if (checkBoxConnect.Checked)
			{
				DCRServerOptions.AutoConnectingUser = _connectingSettings;
			}
			else
			{
				// An empty user means no auto-connection; LoadParams ticks the box only when the
				// stored user's IsEmpty is false.
				DCRServerOptions.AutoConnectingUser = new User(null, null);
			}

		}

		/// <summary>
		/// Загрузка параметров
		/// </summary>
		protected override void LoadParams()
		{
			_onLoad = true;
			try
			{
				int id = DCRServerOptions.GetAutoEnterUserId();
				if (id != -1)
				{
					// The handler's selection logic does not run here because _onLoad is set.
					checkBoxAutoEnter.Checked = true;
					try
					{
						UserRights userRights = UserRequester.GetUser(id);
						int index = comboBoxUsers.FindStringExact(userRights.Name);
						comboBoxUsers.SelectedIndex = index;
					}
					catch (Exception e) when (e is BL.Exeptions.SettingsBuilderException || e is BL.Exeptions.UserNotExistsException)
					{
						// If the stored user can no longer be read, the id is reset to -1 in the
						// options straight away, not when changes are accepted.
						DCRServerOptions.SetAutoEnterUserId(-1);
						checkBoxAutoEnter.Checked = false;
						comboBoxUsers.Enabled = false;
					}
				}
				else
				{
					checkBoxAutoEnter.Checked = false;
					// The user list is disabled explicitly because the handler that normally keeps
					// Enabled in step is skipped during load.
					comboBoxUsers.Enabled = false;
				}
				_connectingSettings = DCRServerOptions.AutoConnectingUser;
				checkBoxConnect.Checked = !_connectingSettings.IsEmpty;

				checkBoxSystemEnter.Checked = Server.IsAutoRunOn();
				checkBoxTrey.Checked = DCRServerOptions.HideToTrey; 
			}
			finally
			{
				// The flag is cleared in finally so the handlers work again even if loading
				// throws.
				_onLoad = false;
			}
		}

		const string MASK_MESSAGE = "Использовать текущие настройки (имя пользователя - {0}) для подключения к серверам Domination?\r\n\r\nИмя и пароль для подключения к серверам Domination не совпадают с именами пользователей Domination АВТО.\r\n\r\nНажмите \"Да\", чтобы установить текущие настройки подключения.\r\nНажмите \"Нет\", чтобы задать настройки подключения вручную.";
		private void checkBoxConnect_CheckedChanged(object sender, EventArgs e)
		{
			if (_onLoad)
				return;

			// Yes reuses the current credentials and No takes the login and password from the form
			// when it returns OK. Cancel, or closing the form otherwise, unticks the box.
			// Unticking keeps _connectingSettings, and AcceptChanges stores an empty user instead.
			if (checkBoxConnect.Checked)
			{
				DialogResult result = MessageBox.Show(string.Format(MASK_MESSAGE, _currectConnectSettings.name), App.Name, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
				if (result == DialogResult.Yes)
				{
					_connectingSettings = _currectConnectSettings;
					return;
				}
				if (result == DialogResult.No)
				{
					using (UserPasswordForm passwordForm = new UserPasswordForm(TEXT_CAPTION_FORM))
					{
						if (DialogResult.OK == passwordForm.ShowDialog())
						{
							_connectingSettings = new User(passwordForm.Login, passwordForm.Password);
							return;
						}
					}
				}
				checkBoxConnect.Checked = false;
			}
		}
	}
}
