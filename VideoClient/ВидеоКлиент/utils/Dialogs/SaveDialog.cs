/*
 * Extends the file-picking base dialog with a text box for the name to save under. The resulting
 * path is the current folder joined with that name, OK is enabled only while that folder exists,
 * and handlers of ПроверкаИмениФайла can cancel the close.
 */
using System.IO;
using System.Windows.Forms;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
	public class	SaveDialog	: ВыборФайлаДиалог
	{
		System.Windows.Forms.TextBox textBox;

		public SaveDialog(string маска)
			: base(маска)
		{
			InitializeComponent();

			this.Text = "Укажите файл для сохранения";
			this.listView.SelectedIndexChanged += listView_SelectedIndexChanged;
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SaveDialog));
			this.textBox = new System.Windows.Forms.TextBox();
			this.panel_Подложка.SuspendLayout();
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.Controls.Add(this.textBox);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = ((System.Drawing.Size)(resources.GetObject("panel_Подложка.Size")));
			this.panel_Подложка.Controls.SetChildIndex(this.button_Отмена, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.textBox, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_OK, 0);
			// 
			// button_OK
			// 
			this.button_OK.Location = ((System.Drawing.Point)(resources.GetObject("button_OK.Location")));
			this.button_OK.Name = "button_OK";
			// 
			// button_Отмена
			// 
			this.button_Отмена.Location = ((System.Drawing.Point)(resources.GetObject("button_Отмена.Location")));
			this.button_Отмена.Name = "button_Отмена";
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			// 
			// textBox
			// 
			this.textBox.AccessibleDescription = resources.GetString("textBox.AccessibleDescription");
			this.textBox.AccessibleName = resources.GetString("textBox.AccessibleName");
			this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBox.Anchor")));
			this.textBox.AutoSize = ((bool)(resources.GetObject("textBox.AutoSize")));
			this.textBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBox.BackgroundImage")));
			this.textBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBox.Dock")));
			this.textBox.Enabled = ((bool)(resources.GetObject("textBox.Enabled")));
			this.textBox.Font = ((System.Drawing.Font)(resources.GetObject("textBox.Font")));
			this.textBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBox.ImeMode")));
			this.textBox.Location = ((System.Drawing.Point)(resources.GetObject("textBox.Location")));
			this.textBox.MaxLength = ((int)(resources.GetObject("textBox.MaxLength")));
			this.textBox.Multiline = ((bool)(resources.GetObject("textBox.Multiline")));
			this.textBox.Name = "textBox";
			this.textBox.PasswordChar = ((char)(resources.GetObject("textBox.PasswordChar")));
			this.textBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBox.RightToLeft")));
			this.textBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBox.ScrollBars")));
			this.textBox.Size = ((System.Drawing.Size)(resources.GetObject("textBox.Size")));
			this.textBox.TabIndex = ((int)(resources.GetObject("textBox.TabIndex")));
			this.textBox.Text = resources.GetString("textBox.Text");
			this.textBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBox.TextAlign")));
			this.textBox.Visible = ((bool)(resources.GetObject("textBox.Visible")));
			this.textBox.WordWrap = ((bool)(resources.GetObject("textBox.WordWrap")));
			// 
			// SaveDialog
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
			this.Name = "SaveDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.panel_Подложка.ResumeLayout(false);
		}

		protected override void перейтиВПапку(string путь)
		{
			base.перейтиВПапку(путь);
			button_OK.Enabled = Directory.Exists(this.текущийПуть);
		}

		public string FileName
		{
			get
			{
				try
				{
					return Path.Combine(this.текущийПуть, this.textBox.Text);
				}
				catch
				{
					return string.Empty;
				}
			}
			set
			{
				// A name that does not exist yet is not passed to the base. Only its folder is
				// opened, and if the folder cannot be parsed, an empty path is opened instead.
				if (!File.Exists(value))
				{
					var path = string.Empty;
					try
					{
						path = Path.GetDirectoryName(value);
					}
					catch
					{
					}

					this.перейтиВПапку(path);
				}
				else
				{
					base.FileName = value;
				}

				try
				{
					this.textBox.Text = Path.GetFileName(value);
				}
				catch
				{
				}
			}
		}

		protected override void OnOK()
		{
			if (this.ПроверкаИмениФайла != null)
			{
				var args = new System.ComponentModel.CancelEventArgs();
				this.ПроверкаИмениФайла(this, args);
				if (args.Cancel)
				{
					return;
				}
			}
			base.OnOK();
		}

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listView.SelectedItems.Count != 1)
			{
				return;
			}

			// Item tags hold full paths. A folder's tag fails File.Exists, so the typed name is
			// left unchanged.
			var path = listView.SelectedItems[0].Tag.ToString();
			if (File.Exists(path))
			{
				this.textBox.Text = Path.GetFileName(path);
			}
		}

		public event System.ComponentModel.CancelEventHandler ПроверкаИмениФайла;
	}
}
