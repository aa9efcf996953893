/*
 * Adds a play button to a file chooser filtered to *.wav, which plays the chosen file through
 * sndPlaySound. Problems are reported as error events to the log system passed into the
 * constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using vi;

namespace ВидеоКлиент.utils.Dialogs
{
	public class ВыборWavФайлаДиалог : ВыборФайлаДиалог
	{
		#region Данные
		
		protected System.Windows.Forms.Button button_Action;
		vi.ILogSystem logSystem;
		
		
		#endregion
		
		public ВыборWavФайлаДиалог(vi.ILogSystem logSystem) : base("*.wav")
		{
			this.logSystem = logSystem;
			
			InitializeComponent();
		}
		
		protected override int иконкаФайла {
			get { return 6; }
		}
		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ВыборWavФайлаДиалог));
			this.button_Action = new System.Windows.Forms.Button();
			this.panel_Подложка.SuspendLayout();
			this.panel_Подложка.Controls.Add(this.button_Action);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Controls.SetChildIndex(this.button_OK, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_Action, 0);
			// 
			// button_OK
			// 
			this.button_OK.Name = "button_OK";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			// 
			// button_Action
			// 
			this.button_Action.AccessibleDescription = resources.GetString("button_Action.AccessibleDescription");
			this.button_Action.AccessibleName = resources.GetString("button_Action.AccessibleName");
			this.button_Action.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("button_Action.Anchor")));
			this.button_Action.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Action.BackgroundImage")));
			this.button_Action.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("button_Action.Dock")));
			this.button_Action.Enabled = ((bool)(resources.GetObject("button_Action.Enabled")));
			this.button_Action.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("button_Action.FlatStyle")));
			this.button_Action.Font = ((System.Drawing.Font)(resources.GetObject("button_Action.Font")));
			this.button_Action.Image = ((System.Drawing.Image)(resources.GetObject("button_Action.Image")));
			this.button_Action.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button_Action.ImageAlign")));
			this.button_Action.ImageIndex = ((int)(resources.GetObject("button_Action.ImageIndex")));
			this.button_Action.ImageList = this.imageList;
			this.button_Action.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("button_Action.ImeMode")));
			this.button_Action.Location = ((System.Drawing.Point)(resources.GetObject("button_Action.Location")));
			this.button_Action.Name = "button_Action";
			this.button_Action.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("button_Action.RightToLeft")));
			this.button_Action.Size = ((System.Drawing.Size)(resources.GetObject("button_Action.Size")));
			this.button_Action.TabIndex = ((int)(resources.GetObject("button_Action.TabIndex")));
			this.button_Action.Text = resources.GetString("button_Action.Text");
			this.button_Action.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button_Action.TextAlign")));
			this.button_Action.Visible = ((bool)(resources.GetObject("button_Action.Visible")));
			this.button_Action.Click += new System.EventHandler(this.button_Action_Click);
			// 
			// ВыборWavФайлаДиалог
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ВыборWavФайлаДиалог";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.panel_Подложка.ResumeLayout(false);

		}
		#endregion

		private void button_Action_Click(object sender, System.EventArgs e)
		{
			// An empty name is ignored silently, while a missing file is logged as an error.
			if(FileName == string.Empty) return;
			if(!System.IO.File.Exists(FileName))
			{
				string текст = "Указанного файла не существует"; 
				logSystem.log_добавитьСобытие(new Событие(текст, ТипСобытияEnum.ошибка, null, null));
				return;
			}

			// If playback fails, sndPlaySound is called with null, which in Win32 stops any sound
			// playing, and then the file is tried once more; only a second failure is logged.
			if(!WinApiSound.sndPlaySound(FileName, 19))
			{
				WinApiSound.sndPlaySound(null, 0);
				if(!WinApiSound.sndPlaySound(FileName, 19))
				{
					string текст = "Не могу воспроизвести звук"; 
					logSystem.log_добавитьСобытие(new Событие(текст, ТипСобытияEnum.ошибка, null, null));
				}
			}
		}

	}
}
