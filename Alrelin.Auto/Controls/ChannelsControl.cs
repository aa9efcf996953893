/*
 * Shows four read-only channel names that follow the view manager's current view. On each
 * CurrentViewChanged event, unless OnStop is set, SetNames walks the view's cells in order. It
 * names each channel after the camera the cell points to on its host, or uses the configured
 * default when the cell has no source. It then raises ViewChanged. Each name goes through
 * CheckChannelsText, which fills blank channels with defaults and resets any other channel with
 * the same name, ignoring case, to its default. The configuration object is taken from
 * ConfigManager when the control is constructed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Domination;

namespace Alrelin.Auto.Controls {
	public class ChannelsControl : UserControl
	{
		#region Вложенные классы

        /// <summary>
        /// Signature of ViewChanged, which is raised only after SetNames finishes without throwing.
        /// </summary>
        public delegate void ViewChangedInternalHandler();
        public event ViewChangedInternalHandler ViewChanged;

		#endregion

		#region Components

        private GroupBox groupBoxChannelsName;
        private TextBox textBoxChannel4Name;
        private TextBox textBoxChannel1Name;
        private TextBox textBoxChannel3Name;
        private TextBox textBoxChannel2Name;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
		private System.ComponentModel.Container components;

		#endregion

		#region Fields

		private IServerConfig _config;
		private IViewManager3 _viewManager;
        private IServersManager2 _serversManager;

		/// <summary>
		/// While true, view changes are ignored and the shown names stay as they are.
		/// </summary>
		private bool _onStop;
		
		#endregion

		#region Public Properties
        /// <summary>
        /// Builds a new array on every read, in channel order 1 to 4.
        /// </summary>
        public string[] ChannelNames {
            get {
                string[] result = { textBoxChannel1Name.Text, textBoxChannel2Name.Text,
                                      textBoxChannel3Name.Text, textBoxChannel4Name.Text };
                return result;
            }
        }
		#endregion

		public ChannelsControl(IViewManager3 viewManager, IServersManager2 serverManager)
		{
			_config = ConfigManager.Instance.Current;
			InitializeComponent();
			_viewManager = viewManager;
			_serversManager = serverManager;
			// Names keep their designer defaults until the first view change arrives.
			_viewManager.CurrentViewChanged += new ViewChangedHandler(_viewManager_CurrentViewChanged);
		}

		#region Override methods

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.groupBoxChannelsName = new System.Windows.Forms.GroupBox();
            this.textBoxChannel4Name = new System.Windows.Forms.TextBox();
            this.textBoxChannel2Name = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxChannel1Name = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxChannel3Name = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBoxChannelsName.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxChannelsName
            // 
            this.groupBoxChannelsName.Controls.Add(this.textBoxChannel4Name);
            this.groupBoxChannelsName.Controls.Add(this.textBoxChannel2Name);
            this.groupBoxChannelsName.Controls.Add(this.label4);
            this.groupBoxChannelsName.Controls.Add(this.label2);
            this.groupBoxChannelsName.Controls.Add(this.textBoxChannel1Name);
            this.groupBoxChannelsName.Controls.Add(this.label1);
            this.groupBoxChannelsName.Controls.Add(this.textBoxChannel3Name);
            this.groupBoxChannelsName.Controls.Add(this.label3);
            this.groupBoxChannelsName.Location = new System.Drawing.Point(8, 8);
            this.groupBoxChannelsName.Name = "groupBoxChannelsName";
            this.groupBoxChannelsName.Size = new System.Drawing.Size(248, 80);
            this.groupBoxChannelsName.TabIndex = 1;
            this.groupBoxChannelsName.TabStop = false;
            this.groupBoxChannelsName.Text = "Названия каналов";
            // 
            // textBoxChannel4Name
            // 
            this.textBoxChannel4Name.Location = new System.Drawing.Point(140, 48);
            this.textBoxChannel4Name.MaxLength = 20;
            this.textBoxChannel4Name.Name = "textBoxChannel4Name";
            this.textBoxChannel4Name.ReadOnly = true;
            this.textBoxChannel4Name.TabIndex = 9;
            this.textBoxChannel4Name.TabStop = false;
            this.textBoxChannel4Name.Text = "Канал 4";
            // 
            // textBoxChannel2Name
            // 
            this.textBoxChannel2Name.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.textBoxChannel2Name.Location = new System.Drawing.Point(140, 24);
            this.textBoxChannel2Name.MaxLength = 20;
            this.textBoxChannel2Name.Name = "textBoxChannel2Name";
            this.textBoxChannel2Name.ReadOnly = true;
            this.textBoxChannel2Name.TabIndex = 7;
            this.textBoxChannel2Name.TabStop = false;
            this.textBoxChannel2Name.Text = "Канал 2";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(125, 50);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 16);
            this.label4.TabIndex = 13;
            this.label4.Text = "4";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(125, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 16);
            this.label2.TabIndex = 11;
            this.label2.Text = "2";
            // 
            // textBoxChannel1Name
            // 
            this.textBoxChannel1Name.Location = new System.Drawing.Point(19, 24);
            this.textBoxChannel1Name.MaxLength = 20;
            this.textBoxChannel1Name.Name = "textBoxChannel1Name";
            this.textBoxChannel1Name.ReadOnly = true;
            this.textBoxChannel1Name.TabIndex = 6;
            this.textBoxChannel1Name.TabStop = false;
            this.textBoxChannel1Name.Text = "Канал 1";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "1";
            // 
            // textBoxChannel3Name
            // 
            this.textBoxChannel3Name.Location = new System.Drawing.Point(19, 48);
            this.textBoxChannel3Name.MaxLength = 20;
            this.textBoxChannel3Name.Name = "textBoxChannel3Name";
            this.textBoxChannel3Name.ReadOnly = true;
            this.textBoxChannel3Name.TabIndex = 8;
            this.textBoxChannel3Name.TabStop = false;
            this.textBoxChannel3Name.Text = "Канал 3";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(3, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 16);
            this.label3.TabIndex = 12;
            this.label3.Text = "3";
            // 
            // ChannelsControl
            // 
            this.Controls.Add(this.groupBoxChannelsName);
            this.Name = "ChannelsControl";
            this.Size = new System.Drawing.Size(264, 96);
            this.groupBoxChannelsName.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion
		
		#region Private Methods
		/// <summary>
		/// Cells must number exactly MaxChannelCount. An extra cell throws before it is written,
		/// but earlier channels are already updated. Too few cells throw only after all the cells
		/// have been written.
		/// </summary>
		private void SetNames() {
			IEnumerator cellEnumerator = _viewManager.CurrentView.Cells;
			int i = 0;
			while(cellEnumerator.MoveNext()) {
				if (i >= _config.MaxChannelCount) {
					throw new Exception("Конфигурация вида должна быть 2*2");
				}
				ICell cell = (ICell) cellEnumerator.Current;
				// A VideoSource of -1 marks a cell with no camera, which gets the default name for
				// that position.
				if (cell.VideoSource != -1) {
					// Takes the first camera on the cell's host whose Index matches. If none
					// matches, the name stays empty, and CheckChannels then replaces it with the
					// default.
					IEnumerator camerasEnumerator = _serversManager.addServer2(cell.Host).Cameras;
					string cameraName = "";
					while (camerasEnumerator.MoveNext()) {
						ICamera camera = (ICamera) camerasEnumerator.Current;
						if (cell.VideoSource == camera.Index) {
							cameraName = camera.Name;
							break;
						}
					}

					SetChannelNameText(cameraName, i);
				}
				else {
					string[] defaultChannalsNames = _config.DefaultChannalsNames;
					SetChannelNameText(defaultChannalsNames[i], i);
				}
				i++;
			}
			if (i != _config.MaxChannelCount) {
				throw new Exception("Конфигурация вида должна быть 2*2");
			}
		}


		/// <summary>
		/// Indexes outside 0 to 3 are ignored here, while GetChannelNameText throws for them.
		/// </summary>
		private void SetChannelNameText(string text, int index) {
			switch(index) {
				case 0:
					textBoxChannel1Name.Text = text;
					CheckChannelsText(text, 0);
					break;
				case 1:
					textBoxChannel2Name.Text = text;
					CheckChannelsText(text, 1);
					break;
				case 2:
					textBoxChannel3Name.Text = text;
					CheckChannelsText(text, 2);
					break;
				case 3:
					textBoxChannel4Name.Text = text;
					CheckChannelsText(text, 3);
					break;
			}
		}

		/// <summary>
		/// Throws for any index outside 0 to 3, so a MaxChannelCount above 4 makes every loop that
		/// calls this fail.
		/// </summary>
		private string GetChannelNameText(int index) {
			TextBox result;
			switch(index) {
				case 0:
					result = textBoxChannel1Name;
					break;
				case 1:
					result = textBoxChannel2Name;
					break;
				case 2:
					result = textBoxChannel3Name;
					break;
				case 3:
					result = textBoxChannel4Name;
					break;
				default:
					throw new ArgumentOutOfRangeException("index", index, "Канал не существует");
			}
			return result.Text;
		}

		/// <summary>
		/// Fills each empty channel with the default at the same index, so DefaultChannalsNames
		/// needs at least MaxChannelCount entries.
		/// </summary>
		public void CheckChannels() {
			for(int i = 0; i < _config.MaxChannelCount; i++) {
				string channelText = GetChannelNameText(i);
				string[] channelNames = _config.DefaultChannalsNames;
				if (string.IsNullOrEmpty(channelText)) {
					SetChannelNameText(channelNames[i], i);
				}
			}
		}

		/// <summary>
		/// Compares every pair after ToLower, so "Gate" and "gate" count as duplicates.
		/// </summary>
		public bool IsDuplicatedEntryExists {
			get {
                for (int i = 0; i < _config.MaxChannelCount; i++)
				{
					for(int j = i + 1; j < _config.MaxChannelCount; j++) {
						if (GetChannelNameText(i).ToLower() == GetChannelNameText(j).ToLower()) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The new name is kept and the other channels yield. For example, setting channel 0 to
		/// "Entry" while channel 2 holds "entry" resets channel 2 to its default. That reset goes
		/// back through SetChannelNameText, so it is checked again.
		/// </summary>
		private void CheckChannelsText(string newName, int index) {
			CheckChannels();
			for(int i = 0; i < _config.MaxChannelCount; i++) {
				if (i != index) {
					string[] channelNames = _config.DefaultChannalsNames;
					if (GetChannelNameText(i).ToLower() == newName.ToLower()) {
						SetChannelNameText(channelNames[i], i);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing while OnStop is true. An exception from SetNames stops ViewChanged from
		/// being raised.
		/// </summary>
		private void _viewManager_CurrentViewChanged () {
			if (_onStop) {
				return;
			}
			SetNames();
			if (ViewChanged != null) ViewChanged();
		}

		#endregion

		#region Public Properties
		public bool OnStop {
			get { return _onStop; }
			set { _onStop = value; }
		}

		#endregion

	}
}
