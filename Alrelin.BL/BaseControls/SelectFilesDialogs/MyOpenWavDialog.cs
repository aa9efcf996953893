/*
 * A .wav file picker that adds a read-only name box, a play button and a clear button to the base
 * MyOpenFileDialog. The base dialog's file-name and close events copy FileName into the box. Every
 * change to the box's text resets the two buttons from whether it is empty and whether the file
 * exists. Escape puts back the name last given through SelectedFileName and calls ToSide with
 * Left, and Return calls ToSide with Right. Sounds are played with Beeper.PlaySound, and failures
 * are shown in label_Text.
 */
using System;
using System.Drawing;
using System.IO;
using ListViewEx;
using Alrelin.AppFramework.WinApi;
using Alrelin.BL.WinApi;

namespace Alrelin.BL.BaseControls.SelectFilesDialogs
{
	/// <summary>
	/// Диалог для выбора файлов с расширениями *.wav.
	/// </summary>
	public class MyOpenWavDialog : MyOpenFileDialog
	{
		protected override int иконкаФайла => 6;

		private System.Windows.Forms.TextBox textBoxFileName;
		protected System.Windows.Forms.Button button_Action;
		protected System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Stays null until SelectedFileName is set, so an Escape before then assigns null to the
		/// text box.
		/// </summary>
		private string _oldFileName;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MyOpenWavDialog));
			this.button_Action = new System.Windows.Forms.Button();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panel_Подложка.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_X
			// 
			this.button_X.Name = "button_X";
			this.button_X.Visible = ((bool)(resources.GetObject("button_X.Visible")));
			// 
			// panel_Подложка
			// 
			this.panel_Подложка.BackColor = System.Drawing.Color.Azure;
			this.panel_Подложка.Controls.Add(this.buttonClear);
			this.panel_Подложка.Controls.Add(this.textBoxFileName);
			this.panel_Подложка.Controls.Add(this.button_Action);
			this.panel_Подложка.Name = "panel_Подложка";
			this.panel_Подложка.Size = ((System.Drawing.Size)(resources.GetObject("panel_Подложка.Size")));
			this.panel_Подложка.Controls.SetChildIndex(this.button_X, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.label_Text, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.listView, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.comboBox, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_Отмена, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_OK, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.button_Action, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.textBoxFileName, 0);
			this.panel_Подложка.Controls.SetChildIndex(this.buttonClear, 0);
			// 
			// label_Text
			// 
			this.label_Text.Location = ((System.Drawing.Point)(resources.GetObject("label_Text.Location")));
			this.label_Text.Name = "label_Text";
			this.label_Text.Size = ((System.Drawing.Size)(resources.GetObject("label_Text.Size")));
			// 
			// comboBox
			// 
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Location = ((System.Drawing.Point)(resources.GetObject("comboBox.Location")));
			this.comboBox.Name = "comboBox";
			this.comboBox.Size = ((System.Drawing.Size)(resources.GetObject("comboBox.Size")));
			// 
			// button_OK
			// 
			this.button_OK.Location = ((System.Drawing.Point)(resources.GetObject("button_OK.Location")));
			this.button_OK.Name = "button_OK";
			this.button_OK.Visible = ((bool)(resources.GetObject("button_OK.Visible")));
			// 
			// button_Отмена
			// 
			this.button_Отмена.Location = ((System.Drawing.Point)(resources.GetObject("button_Отмена.Location")));
			this.button_Отмена.Name = "button_Отмена";
			this.button_Отмена.Visible = ((bool)(resources.GetObject("button_Отмена.Visible")));
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("listView.Anchor")));
			this.listView.Location = ((System.Drawing.Point)(resources.GetObject("listView.Location")));
			this.listView.Name = "listView";
			this.listView.Size = ((System.Drawing.Size)(resources.GetObject("listView.Size")));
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
			this.button_Action.BackColor = System.Drawing.SystemColors.Control;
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
			this.toolTip1.SetToolTip(this.button_Action, resources.GetString("button_Action.ToolTip"));
			this.button_Action.Visible = ((bool)(resources.GetObject("button_Action.Visible")));
			this.button_Action.Click += new System.EventHandler(this.button_Action_Click);
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.AccessibleDescription = resources.GetString("textBoxFileName.AccessibleDescription");
			this.textBoxFileName.AccessibleName = resources.GetString("textBoxFileName.AccessibleName");
			this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxFileName.Anchor")));
			this.textBoxFileName.AutoSize = ((bool)(resources.GetObject("textBoxFileName.AutoSize")));
			this.textBoxFileName.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxFileName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxFileName.BackgroundImage")));
			this.textBoxFileName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxFileName.Dock")));
			this.textBoxFileName.Enabled = ((bool)(resources.GetObject("textBoxFileName.Enabled")));
			this.textBoxFileName.Font = ((System.Drawing.Font)(resources.GetObject("textBoxFileName.Font")));
			this.textBoxFileName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxFileName.ImeMode")));
			this.textBoxFileName.Location = ((System.Drawing.Point)(resources.GetObject("textBoxFileName.Location")));
			this.textBoxFileName.MaxLength = ((int)(resources.GetObject("textBoxFileName.MaxLength")));
			this.textBoxFileName.Multiline = ((bool)(resources.GetObject("textBoxFileName.Multiline")));
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.PasswordChar = ((char)(resources.GetObject("textBoxFileName.PasswordChar")));
			this.textBoxFileName.ReadOnly = true;
			this.textBoxFileName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxFileName.RightToLeft")));
			this.textBoxFileName.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxFileName.ScrollBars")));
			this.textBoxFileName.Size = ((System.Drawing.Size)(resources.GetObject("textBoxFileName.Size")));
			this.textBoxFileName.TabIndex = ((int)(resources.GetObject("textBoxFileName.TabIndex")));
			this.textBoxFileName.Text = resources.GetString("textBoxFileName.Text");
			this.textBoxFileName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxFileName.TextAlign")));
			this.toolTip1.SetToolTip(this.textBoxFileName, resources.GetString("textBoxFileName.ToolTip"));
			this.textBoxFileName.Visible = ((bool)(resources.GetObject("textBoxFileName.Visible")));
			this.textBoxFileName.WordWrap = ((bool)(resources.GetObject("textBoxFileName.WordWrap")));
			this.textBoxFileName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxFileName_KeyDown);
			// 
			// buttonClear
			// 
			this.buttonClear.AccessibleDescription = resources.GetString("buttonClear.AccessibleDescription");
			this.buttonClear.AccessibleName = resources.GetString("buttonClear.AccessibleName");
			this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonClear.Anchor")));
			this.buttonClear.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClear.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonClear.BackgroundImage")));
			this.buttonClear.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonClear.Dock")));
			this.buttonClear.Enabled = ((bool)(resources.GetObject("buttonClear.Enabled")));
			this.buttonClear.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonClear.FlatStyle")));
			this.buttonClear.Font = ((System.Drawing.Font)(resources.GetObject("buttonClear.Font")));
			this.buttonClear.Image = ((System.Drawing.Image)(resources.GetObject("buttonClear.Image")));
			this.buttonClear.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClear.ImageAlign")));
			this.buttonClear.ImageIndex = ((int)(resources.GetObject("buttonClear.ImageIndex")));
			this.buttonClear.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonClear.ImeMode")));
			this.buttonClear.Location = ((System.Drawing.Point)(resources.GetObject("buttonClear.Location")));
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonClear.RightToLeft")));
			this.buttonClear.Size = ((System.Drawing.Size)(resources.GetObject("buttonClear.Size")));
			this.buttonClear.TabIndex = ((int)(resources.GetObject("buttonClear.TabIndex")));
			this.buttonClear.Text = resources.GetString("buttonClear.Text");
			this.buttonClear.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClear.TextAlign")));
			this.toolTip1.SetToolTip(this.buttonClear, resources.GetString("buttonClear.ToolTip"));
			this.buttonClear.Visible = ((bool)(resources.GetObject("buttonClear.Visible")));
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// MyOpenWavDialog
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
			this.Name = "MyOpenWavDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		/// <summary>
		/// конструктор.
		/// </summary>
		public MyOpenWavDialog() : base("*.wav", null)
		{
			// Must come first, because it creates textBoxFileName and the buttons that the
			// subscriptions below use.
			InitializeComponent();
			CloseNeeded += new MyOpenFileDialog.CloseHandler(MyOpenWavDialog_CloseNeeded);
			this.FileNameChanged += new MyOpenFileDialog.FileNameChangedHandler(MyOpenWavDialog_FileNameChanged);
			// Subscribed after InitializeComponent, so the initial text from resources does not
			// change the button states.
			this.textBoxFileName.TextChanged += new System.EventHandler(this.textBoxFileName_TextChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MyOpenWavDialog_KeyDown);
			((System.Windows.Forms.Control)this.comboBox).KeyDown += new System.Windows.Forms.KeyEventHandler(this.MyOpenWavDialog_KeyDown);
			this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MyOpenWavDialog_KeyDown);
			// The same handler is attached to the dialog, combo box, list and text box so that
			// Escape and Return work wherever focus is. On the text box it runs after
			// textBoxFileName_KeyDown, so Escape first clears the name and then restores
			// _oldFileName.
			this.textBoxFileName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MyOpenWavDialog_KeyDown);
		}
        /// <summary>
        /// обработчик события закрытия окна.
        /// последние манипуляции.
        /// </summary>
        void MyOpenWavDialog_CloseNeeded()
		{
			// Setting the text here also raises TextChanged, so the play and clear buttons match
			// the final name.
			textBoxFileName.Text = FileName;
		}
		/// <summary>
		/// обработчик события изменения имени файла.
		/// </summary>
		void MyOpenWavDialog_FileNameChanged()
		{
			textBoxFileName.Text = FileName;
		}
		/// <summary>
		/// обработчик события нажатия на кнопку действия. 
		/// </summary>
		private void button_Action_Click(object sender, System.EventArgs e)
		{
			// Plays the file named in the text box. An empty name does nothing, and a missing or
			// unplayable file is reported in label_Text.
			string sFilter = this.textBoxFileName.Text;
			if (sFilter == string.Empty)
				return;
			if (!File.Exists(sFilter))
			{
				string sText = "Указанного файла не существует";
				label_Text.Text = sText;
				return;
			}
			// A false result is the only failure checked here. After a successful play, label_Text
			// keeps whatever message it had before.
			if (!Beeper.PlaySound(sFilter))
			{
				string sText = "Не могу воспроизвести звук";
				label_Text.Text = sText;
			}
		}
		/// <summary>
		/// Get or set выбранное имя файла. 
		/// </summary>
		public string SelectedFileName
		{
			get
			{
				return this.textBoxFileName.Text;
			}
			set
			{
				// This is the value that Escape restores. Only this setter updates it.
				_oldFileName = value;
				// The assignment raises TextChanged when the text differs, so the button states
				// follow the new value.
				this.textBoxFileName.Text = value;
			}
		}
		/// <summary>
		/// Обработчик события изменения текста в тексовом поле для имени файла.
		/// </summary>
		private void textBoxFileName_TextChanged(object sender, System.EventArgs e)
		{
			string sFIleName = textBoxFileName.Text;
			// Example: an empty name disables both buttons. An existing path enables both. A
			// well-formed path to a missing file enables only Clear.
			if (sFIleName.Length == 0)
			{
				button_Action.Enabled = false;
				buttonClear.Enabled = false;
				return;
			}
			buttonClear.Enabled = true;
			// The FileInfo constructor throws on a malformed path, so any exception just disables
			// playback.
			try
			{
				FileInfo fi = new FileInfo(sFIleName);
				if (fi.Exists)
				{
					button_Action.Enabled = true;
				}
				else
				{
					button_Action.Enabled = false;
				}
			}
			catch
			{
				button_Action.Enabled = false;
			}
		}
		/// <summary>
		/// обработчик события нажатия клавиши на текстовом поле. 
		/// Для очистки имени файла. 
		/// </summary>
		private void textBoxFileName_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete only empties the box. MyOpenWavDialog_KeyDown has no Delete case, so the name
			// is not restored until SelectedFileName is set again.
			if (e.KeyCode == System.Windows.Forms.Keys.Escape ||
				e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				textBoxFileName.Text = "";
			}
		}
		/// <summary>
		/// Обработчик события нажатия на кнопку очистки SelectedFileName. 
		/// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			// This empties the box without touching _oldFileName, so a later Escape still restores
			// the last set name.
			textBoxFileName.Text = "";
		}
		/// <summary>
		/// обработчик события нажатия функциональных клавиатурных кнопок. 
		/// </summary>
		private void MyOpenWavDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyData includes modifiers, so Shift+Escape or Ctrl+Return match no case and are
			// ignored.
			System.Windows.Forms.Keys k = e.KeyData;
			switch (k)
			{
				case System.Windows.Forms.Keys.Escape:
					// This also runs when focus is on the list or combo box, so Escape always
					// drops manual clearing before leaving.
					this.textBoxFileName.Text = _oldFileName;
					ToSide(Direction.Left);
					break;
				case System.Windows.Forms.Keys.Return:
					ToSide(Direction.Right);
					break;
			}
		}
	}
}
