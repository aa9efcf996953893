/*
 * A WinForms control for building an ordered list of macros. Each entry combines a recognition
 * channel, a movement direction, a server and a macro chosen on that server. Server and macro
 * lists arrive through MacrosManager events: choosing a host subscribes to its macros, and
 * MacrosCame fills the macro combo, rebuilds the host combo and applies any selection that was
 * deferred while no macro description existed. Selecting an entry in the list box pushes its
 * values back into the editors. Access to _serverDescr and _description is wrapped in TimedLock on
 * _lockMacros.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Alrelin.Extentions;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.Groups;
using Domination;

using Alrelin.DominationWrapper;
using Alrelin.AppFramework.Core.Lock;
using ListViewEx;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
	public class MacrosManagerControl : ListViewExControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxHostName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxCamName;
		private System.Windows.Forms.Label labelErr;
		private MacrosManager _macrosManager;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label3;
		private IServersManager _dominationServerManager;
		private System.Windows.Forms.ComboBox comboBoxChannel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboBoxDirection;
		/// <summary>
		/// The order must match the index mapping in MacrosDirection: 0 All, 1 Up, 2 Down, 3 Unkn.
		/// </summary>
		private static string[] DirectionNames = new string[]{"Любое", "Вверх", "Вниз", "Не определено"};
		/// <summary>
		/// Inserted at index 0 of comboBoxChannel, which is why ChannelIndex shifts by one.
		/// </summary>
		private const string AllChannelsName = "Все каналы"; 
		/// <summary>
		/// Maps between the direction combo index and Macros.Direction; any index outside 1..3,
		/// including -1 for no selection, reads as All.
		/// </summary>
		private Macros.Direction MacrosDirection
		{
			get { switch (comboBoxDirection.SelectedIndex)
				{
				case 1: return Alrelin.BL.BD.Groups.Macros.Direction.Up;
				case 2: return Alrelin.BL.BD.Groups.Macros.Direction.Down;
				case 3: return Alrelin.BL.BD.Groups.Macros.Direction.Unkn;
				default: return Alrelin.BL.BD.Groups.Macros.Direction.All;
				}
			} 
			set { int ind;
				switch (value)
				{
					case Alrelin.BL.BD.Groups.Macros.Direction.Up: ind = 1; break;
					case Alrelin.BL.BD.Groups.Macros.Direction.Down: ind = 2; break;
					case Alrelin.BL.BD.Groups.Macros.Direction.Unkn: ind = 3; break;
					default: ind = 0; break;
				}
				comboBoxDirection.SelectedIndex = ind;
			}
		}
		private MacrosCollection _macrosCollection;
		private MacrosDescription _description;
		/// <summary>
		/// Always the last item of the host combo; selecting it opens UnkServerAddForm instead of
		/// subscribing to a server's macros.
		/// </summary>
		private const string s_manually = "[Ручной ввод]";
		/// <summary>
		/// Set while MacrosCame rebuilds the host combo, so the resulting SelectedIndexChanged does
		/// not start a new subscription.
		/// </summary>
		private bool _notNeedSubscribeCamerasList = false;
		private System.Windows.Forms.Label label5;
		private ServersDescription _serverDescr;
		private ListBox listBoxMcr;
		private Label label6;
		const string FirstHint = "Выберите сервер, канал распознавания и направление движения";
		private NamedObject _lockMacros = new NamedObject("Синхронизация макросов");

		/// <summary>
		/// Subscribes to the manager's events, then fills the host combo once directly, because no
		/// ServersListChanged event has fired yet.
		/// </summary>
		public MacrosManagerControl(IDominationControl domControl, MacrosCollection macrosCollection)
		{
			InitializeComponent();

			if (macrosCollection == null) throw new ArgumentNullException("macrosCollection");
			_macrosManager = new MacrosManager(domControl);
			_macrosManager.ServerConnected += _serverManager_ServerConnected;
			_macrosManager.ServerDisconnected += _serverManager_ServerDisconnected;
			_macrosManager.ServersListChanged += _serverManager_ServersListChanged;
			_macrosManager.ServerConnecting += _serverManager_ServerConnecting;
			_macrosManager.MacrosCame += _macrosManager_MacrosCame;
			_serverManager_ServersListChanged();
			_dominationServerManager = domControl.ServersManager;

			comboBoxHostName.KeyDown += comboBoxHostName_KeyDown;
			comboBoxCamName.KeyDown += comboBoxHostName_KeyDown;

			// Channel combo layout is the all-channels entry followed by the requester's channel
			// names, so ChannelIndex -1 means every channel.
			comboBoxChannel.Items.Add(AllChannelsName);
			comboBoxChannel.Items.AddRange(ChannelsRequester.AllChannelNames());
			comboBoxChannel.SelectedIndex = 0;

			comboBoxDirection.Items.AddRange(DirectionNames);
			comboBoxDirection.SelectedIndex = 0;

			// Copies each macro into a MacrosCollection owned by this control; adding and removing
			// here change only this instance, which AccesptedMacros and Macros return.
			_macrosCollection = new MacrosCollection();
			foreach (Macros macros in macrosCollection.Collection)
			{
				_macrosCollection.AddMacros(macros);
			}
			UpdateMacrosList();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MacrosManagerControl));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxHostName = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxCamName = new System.Windows.Forms.ComboBox();
			this.labelErr = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.listBoxMcr = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.comboBoxDirection = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxChannel = new System.Windows.Forms.ComboBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "сервер";
			// 
			// comboBoxHostName
			// 
			this.comboBoxHostName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxHostName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHostName.Location = new System.Drawing.Point(8, 112);
			this.comboBoxHostName.Name = "comboBoxHostName";
			this.comboBoxHostName.Size = new System.Drawing.Size(156, 21);
			this.comboBoxHostName.TabIndex = 1;
			this.comboBoxHostName.SelectedIndexChanged += new System.EventHandler(this.comboBoxHostName_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "макрос";
			// 
			// comboBoxCamName
			// 
			this.comboBoxCamName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxCamName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCamName.Enabled = false;
			this.comboBoxCamName.Location = new System.Drawing.Point(8, 160);
			this.comboBoxCamName.Name = "comboBoxCamName";
			this.comboBoxCamName.Size = new System.Drawing.Size(128, 21);
			this.comboBoxCamName.TabIndex = 3;
			this.comboBoxCamName.SelectedIndexChanged += new System.EventHandler(this.comboBoxCamName_SelectedIndexChanged);
			// 
			// labelErr
			// 
			this.labelErr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelErr.ForeColor = System.Drawing.Color.Black;
			this.labelErr.Location = new System.Drawing.Point(8, 190);
			this.labelErr.Name = "labelErr";
			this.labelErr.Size = new System.Drawing.Size(160, 42);
			this.labelErr.TabIndex = 4;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.listBoxMcr);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.comboBoxDirection);
			this.panel1.Controls.Add(this.buttonOK);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.comboBoxChannel);
			this.panel1.Controls.Add(this.buttonClear);
			this.panel1.Controls.Add(this.labelErr);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboBoxHostName);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.comboBoxCamName);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(176, 368);
			this.panel1.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 238);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 13;
			this.label5.Text = "список макросов";
			// 
			// listBoxMcr
			// 
			this.listBoxMcr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxMcr.Location = new System.Drawing.Point(6, 256);
			this.listBoxMcr.Name = "listBoxMcr";
			this.listBoxMcr.Size = new System.Drawing.Size(160, 56);
			this.listBoxMcr.TabIndex = 12;
			this.listBoxMcr.SelectedIndexChanged += new System.EventHandler(this.listBoxMcr_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 49);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 16);
			this.label4.TabIndex = 10;
			this.label4.Text = "направление";
			// 
			// comboBoxDirection
			// 
			this.comboBoxDirection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDirection.Location = new System.Drawing.Point(8, 65);
			this.comboBoxDirection.Name = "comboBoxDirection";
			this.comboBoxDirection.Size = new System.Drawing.Size(156, 21);
			this.comboBoxDirection.TabIndex = 11;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.BackColor = System.Drawing.SystemColors.Control;
			this.buttonOK.Enabled = false;
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.Location = new System.Drawing.Point(140, 159);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(24, 23);
			this.buttonOK.TabIndex = 9;
			this.toolTip1.SetToolTip(this.buttonOK, "Установить связь");
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "канал";
			// 
			// comboBoxChannel
			// 
			this.comboBoxChannel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxChannel.Location = new System.Drawing.Point(8, 21);
			this.comboBoxChannel.Name = "comboBoxChannel";
			this.comboBoxChannel.Size = new System.Drawing.Size(156, 21);
			this.comboBoxChannel.TabIndex = 7;
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClear.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClear.Enabled = false;
			this.buttonClear.Image = ((System.Drawing.Image)(resources.GetObject("buttonClear.Image")));
			this.buttonClear.Location = new System.Drawing.Point(136, 312);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(24, 23);
			this.buttonClear.TabIndex = 5;
			this.toolTip1.SetToolTip(this.buttonClear, "Удалить выделенный макрос");
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label6.Location = new System.Drawing.Point(8, 320);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 40);
			this.label6.TabIndex = 14;
			this.label6.Text = "выполнится первый верный макрос  в списке";
			// 
			// MacrosManagerControl
			// 
			this.BackColor = System.Drawing.Color.Azure;
			this.Controls.Add(this.panel1);
			this.Name = "MacrosManagerControl";
			this.Size = new System.Drawing.Size(176, 368);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		public event SelectedCameraChangedHandler SelectedCameraChanged;
		public delegate void SelectedCameraChangedHandler(string camName);
		private delegate void CameraListHasComeCallback(CamerasDescription description);
		private delegate void ServersListChangedCallback();

		/// <summary>
		/// Returns the same instance as the Macros property.
		/// </summary>
		public MacrosCollection AccesptedMacros
		{
			get { return _macrosCollection; }
		}

		void _serverManager_ServerConnected()
		{
			labelErr.Text = "Сервер подключен, ожидается список событий";
		}

		/// <summary>
		/// Rebuilds the host combo and keeps the previous choice by its text. Example: if "srvA"
		/// was selected and is still in the new list, it is reselected and the macro combo is
		/// enabled; if it is gone, the index becomes -1 and the first hint is shown.
		/// </summary>
		void _serverManager_ServersListChanged()
		{
			using (var tlock = TimedLock.Lock(_lockMacros))
			{
				var curHostName = comboBoxHostName.Text;
				comboBoxHostName.Items.Clear();

				var serverDescr = _macrosManager.GetServersList();
				if (serverDescr.Names != null && serverDescr.Names.Length > 0)
				{
					comboBoxHostName.Items.AddRange(serverDescr.Names);
				}
				comboBoxHostName.Items.Add(s_manually);

				// The manual-entry item is not restored, so choosing it again is needed to reopen
				// the form.
				if (curHostName != null && curHostName.Length > 0 && curHostName != s_manually)
				{
					int newIndex = comboBoxHostName.FindStringExact(curHostName);
					comboBoxHostName.SelectedIndex = newIndex;
					if (newIndex == -1)
					{
						comboBoxCamName.Enabled = false;
						buttonOK.Enabled = false;

						comboBoxCamName.SelectedIndex = -1;
						labelErr.Text = MacrosManagerControl.FirstHint;
					}
					else
					{
						comboBoxCamName.Enabled = true;
						buttonOK.Enabled = true;
						labelErr.Text = "Выберите камеру";
					}
				}
				else
				{
					comboBoxHostName.SelectedIndex = -1;
					comboBoxCamName.SelectedIndex = -1;
					comboBoxCamName.Enabled = false;
					buttonOK.Enabled = false;
					labelErr.Text = MacrosManagerControl.FirstHint;
				}
				// Assigned only after the selection changes above, so the handler they raise still
				// sees the previous description; on the first call that is null, and the
				// subscription is skipped.
				_serverDescr = serverDescr;
			}
		}


		/// <summary>
		/// Resolves the selected host by its visible name through the last stored server
		/// description.
		/// </summary>
		HOST CurrentHost { get { return _serverDescr.GetHost(comboBoxHostName.Text); } }
		/// <summary>
		/// Selects the host's name in the combo; an unknown host, or a name not in the list, clears
		/// the selection.
		/// </summary>
		HOST Host
		{
			set
			{
				string hostName = _serverDescr.GetHostName(value);
				if (hostName == null)
				{
					comboBoxHostName.SelectedIndex = -1;
				}
				else
				{
					int newIndex = comboBoxHostName.FindStringExact(hostName);
					comboBoxHostName.SelectedIndex = newIndex;
				}
			}
		}

		/// <summary>
		/// Macro index requested before any MacrosDescription arrived; -1 means nothing is pending.
		/// MacrosCame applies it and then resets it.
		/// </summary>
		private int _waitMacrosIndex = -1;
		/// <summary>
		/// Getter turns the combo text into a server index through _description. Setter maps index
		/// to name to combo position, or stores the index in _waitMacrosIndex when no description
		/// exists yet.
		/// </summary>
		private int MacrosIndex
		{
			get 
			{
				return _description.GetMacrosIndex(comboBoxCamName.Text);
			}
			set 
			{
				if (_description == null)
				{
					_waitMacrosIndex = value;
				}
				else
				{
					var macrosName = _description.GetMacrosName(value);
					var index = comboBoxCamName.FindStringExact(macrosName);
					comboBoxCamName.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Pending macro title, used like _waitMacrosIndex but only when no index is pending.
		/// </summary>
		private string _waitMacrosName;
		private string MacrosName
		{
			get
			{
				return comboBoxCamName.Text;
			}
			set
			{
				if (_description == null)
				{
					_waitMacrosName = value;
				}
				else
				{
					var index = comboBoxCamName.FindStringExact(value);
					comboBoxCamName.SelectedIndex = index;
				}
			}
		}

		public MacrosCollection Macros
		{
			get { return _macrosCollection; }
		}

		/// <summary>
		/// Example: combo index 0 gives -1 (all channels), and index 3 gives channel 2. The setter
		/// applies the reverse offset.
		/// </summary>
		private int ChannelIndex
		{
			get
			{
				return comboBoxChannel.SelectedIndex - 1;
			}
			set
			{
				comboBoxChannel.SelectedIndex = value + 1;
			}
		}

		/// <summary>
		/// A real host clears the macro combo and subscribes to that host's macros; the manual item
		/// opens the add-host form. Both paths leave the macro combo and OK button disabled until
		/// MacrosCame enables them.
		/// </summary>
		void comboBoxHostName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_notNeedSubscribeCamerasList) return;
			comboBoxCamName.Items.Clear();
			comboBoxCamName.Enabled = false;
			buttonOK.Enabled = false;

			if (comboBoxHostName.Text == s_manually)
			{
				var frm = new UnkServerAddForm();
				frm.Closed += f_Closed;
				frm.HostNeeded += f_HostNeeded;

				var pp = ParentForm.Location;
				var pp2 = PointToScreen(comboBoxHostName.Location);
				var prect = RectangleToScreen(ParentForm.Bounds); //размеры
				var frect = frm.Bounds;

				frm.StartPosition = FormStartPosition.Manual;
				// Opens the form at the host combo's screen position unless it would spill past
				// the parent form's right or bottom edge; in that case it is centred on the
				// parent.
				if (pp.X + prect.Width < pp2.X + frect.Width || pp.Y + prect.Height < pp2.Y + frect.Height)
				{
					Point mid = new Point();
					mid.X = pp.X + ParentForm.Width/2 - frm.Width/2;
					mid.Y = pp.Y + ParentForm.Height/2 - frm.Height/2;
					frm.Location = mid;
				}
				else
				{
					frm.Location = PointToScreen(comboBoxHostName.Location);
				}
				// Non-modal: the outcome comes back through HostNeeded and Closed.
				frm.Show();
			}
			else
			{
				using (var tlock = TimedLock.Lock(_lockMacros))
				{
					if (_serverDescr != null)
					{
						_macrosManager.MacrosListSubscribe(CurrentHost);
					}
				}
			}
		}
		/// <summary>
		/// Registers the manually entered host with the manager, then selects it through the Host
		/// setter under the same lock.
		/// </summary>
		void f_HostNeeded(HOST host)
		{
			using (var tlock = TimedLock.Lock(_lockMacros))
			{
				_macrosManager.ManuallyAddHost(host);
				Host = host;
			}
		}

		/// <summary>
		/// A form closed without confirmation puts the first hint back.
		/// </summary>
		void f_Closed(object sender, EventArgs e)
		{
			var frm = (UnkServerAddForm)sender;
			if (!frm.Ok)
			{
				labelErr.Text = FirstHint;
			}
		}

		void _serverManager_ServerDisconnected()
		{
			comboBoxCamName.Enabled = false;
			buttonOK.Enabled = false;

			labelErr.Text = "Ошибка подключения к серверу";
		}

		void _serverManager_ServerConnecting()
		{
			comboBoxCamName.Enabled = false;
			buttonOK.Enabled = false;
			labelErr.Text = "Подключение к серверу...";
		}

		/// <summary>
		/// May be raised off the UI thread, so it re-enters itself through Invoke and returns. Null
		/// Names throws after the macro combo has already been cleared.
		/// </summary>
		private void _macrosManager_MacrosCame(MacrosDescription description)
		{
			if (InvokeRequired)
			{
				var del = new MacrosDescriptionCameHandler(_macrosManager_MacrosCame);
				Invoke(del, new object[]{description});
				return;
			}

			comboBoxCamName.Items.Clear();

			var cameraNames = description.Names;
			if (cameraNames == null)
			{
				throw new ApplicationException("CamerasDescription.names == null");
			}

			using (var tlock = TimedLock.Lock(_lockMacros))
			{
				_description = description;

				if (cameraNames.Length == 0)
				{
					labelErr.Text = "На сервере нет макросов";
				}
				else
				{
					comboBoxCamName.Items.AddRange(cameraNames);
					// The first macro is preselected, and only a non-empty list enables the combo
					// and the OK button.
					comboBoxCamName.SelectedIndex = 0;
					comboBoxCamName.Enabled = true;
					buttonOK.Enabled = true;
					labelErr.Text = "Сервер подключен, выберите макрос";
				}

				//actualize Host
				var serversList = _macrosManager.GetServersList();
				// The host combo is rebuilt to include a host that may have been added manually,
				// and the flag stops this rebuild from resubscribing.
				_notNeedSubscribeCamerasList = true;
				comboBoxHostName.Items.Clear();
				if (serversList.Names != null && serversList.Names.Length > 0)
				{
					comboBoxHostName.Items.AddRange(serversList.Names);
				}
				comboBoxHostName.Items.Add(s_manually);

				var hostName = serversList.GetHostName(_description.Host);
				var index = comboBoxHostName.FindStringExact(hostName);
				comboBoxHostName.SelectedIndex = index;
				_notNeedSubscribeCamerasList = false;

				_serverDescr = serversList;

				// A pending index wins over a pending name, and both are cleared afterwards, so a
				// deferred selection is applied once.
				if (_waitMacrosIndex != -1)
				{
					MacrosIndex = _waitMacrosIndex;
					_waitMacrosIndex = -1;
					_waitMacrosName = null;
				}
				else if (_waitMacrosName != null)
				{
					MacrosName = _waitMacrosName;
					_waitMacrosIndex = -1;
					_waitMacrosName = null;
				}
			}
		}

		#region Hotkeys
		/// <summary>
		/// Shared by both combos: Return calls ToSide(Direction.Down), and Escape records
		/// _escHandled (exposed by EscapeHandled) before calling ToSide(Direction.Up).
		/// </summary>
		void comboBoxHostName_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return: ToSide(Direction.Down); break;
				case Keys.Escape: _escHandled = true; ToSide(Direction.Up); break;
				default: break;
			}
		}
		public bool EscapeHandled { get { return _escHandled; } }

		/// <summary>
		/// Handles Tab and Shift+Tab itself and returns true to consume them; any other key returns
		/// false for default handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (Convert.ToInt32(keyData)) //System.Windows.Forms.VK.TAB
			{
				// Tab moves host → macro combo and macro combo → clear button when those targets
				// are usable; otherwise it calls ToSide(Direction.Right).
				case 9:
					if (comboBoxHostName.Focused)
					{
						if (comboBoxCamName.Enabled) comboBoxCamName.Focus();
						else ToSide(Direction.Right);
					}
					else if (comboBoxCamName.Focused)
					{
						if (buttonOK.Enabled) buttonClear.Focus();
						else ToSide(Direction.Right);
					}
					else ToSide(Direction.Right);
					return true;
				// 65545 is Keys.Shift (65536) plus Keys.Tab (9).
				case 65545: //shift + tab
					if (comboBoxHostName.Focused)
					{
						ToSide(Direction.Left);
					}
					else if (comboBoxCamName.Focused)
					{
						comboBoxHostName.Focus();
					}
					else comboBoxCamName.Focus();
					return true;
				default: return false;
			}
		}

		bool _escHandled = false;
		#endregion

		/// <summary>
		/// Channel and direction are read before locking, while host, index and name are resolved
		/// under the lock. Any failure is logged and reported, and the list box is refreshed in
		/// either case.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				var channelIndex = ChannelIndex;
				var direction = MacrosDirection;
				Macros macros;
				using (var tlock = TimedLock.Lock(_lockMacros))
				{
					macros = new Macros(CurrentHost, MacrosIndex, MacrosName, channelIndex, direction);
				}

				_macrosCollection.AddMacros(macros);
				labelErr.Text = "Макрос добавлен";
			}
			catch (Exception ex)
			{
				Log.AddLog(ex, "При добавлении макроса возникло исключение");
				MessageBox.Show(this, "Возникло неожидаемое исключение при добавлении макроса. Подробности в файле _trace.log", App.Name);
				labelErr.Text = "Ошибка при добавлении макроса";
			}
			UpdateMacrosList();
		}

		/// <summary>
		/// Does nothing without a selection and throws if the selected item is not in the
		/// collection. Emptying the list disables the clear button.
		/// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			if (listBoxMcr.SelectedIndex == -1) return;
			var macrosOnRemove = (Macros)listBoxMcr.SelectedItem;

			if (_macrosCollection.Collection.IndexOf(macrosOnRemove) == -1)
			{
				throw new Exception("Не удалось найти макрос в списке");
			}
			_macrosCollection.Collection.Remove(macrosOnRemove);
			UpdateMacrosList();
			if (listBoxMcr.Items.Count == 0)
			{
				buttonClear.Enabled = false;
			}
		}

		/// <summary>
		/// Set while UpdateMacrosList repopulates the list box, so listBoxMcr_SelectedIndexChanged
		/// ignores the changes that refill causes.
		/// </summary>
		private bool _mylistBoxMcrSelectIndexChanged = false;
		/// <summary>
		/// Rebuilds the list box from _macrosCollection in its stored order; the finally block
		/// resets the guard flag even if adding an item throws.
		/// </summary>
		private void UpdateMacrosList()
		{
			_mylistBoxMcrSelectIndexChanged = true;

			try
			{
				listBoxMcr.Items.Clear();
				foreach (Macros macros in _macrosCollection.Collection)
				{
					listBoxMcr.Items.Add(macros);
				}
			}
			finally
			{
				_mylistBoxMcrSelectIndexChanged = false;
			}
		}

		/// <summary>
		/// Loads the selected entry back into the editors. The macro is matched by ID, or by title
		/// when the ID is -1, and either is deferred if no macro description has arrived.
		/// </summary>
		private void listBoxMcr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_mylistBoxMcrSelectIndexChanged) return;
			buttonClear.Enabled = (listBoxMcr.SelectedIndex != -1);
			if (listBoxMcr.SelectedIndex == -1) return;

			var macros = (Macros)listBoxMcr.SelectedItem;
			Host = macros.host;
			if (macros.macros.ID != (-1))
			{
				MacrosIndex = macros.macros.ID;
			}
			else
			{
				MacrosName = macros.macros.MacrosTitle;
			}
			MacrosDirection = macros.direction;
			ChannelIndex = macros.channelIndex;
		}

		/// <summary>
		/// Forwards the macro combo's current text to SelectedCameraChanged subscribers, if there
		/// are any.
		/// </summary>
		private void comboBoxCamName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (SelectedCameraChanged != null)
			{
				SelectedCameraChanged(comboBoxCamName.Text);
			}
		}
	}
}
