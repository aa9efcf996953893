/*
 * A file-picking panel, hosted as a control, lets the user choose one file. A combo box lists the
 * desktop, "My computer", each logical drive and the documents folder, and a list view shows the
 * subfolders and files of the current folder that match the mask. All navigation runs through
 * перейтиВПапку, which clears and refills the list; combo commits, Enter, double-clicks and the
 * FileName setter all call it. OK stores the full path of the selected item in _rememberPath and
 * its folder in a static field shared by every instance, and then raises CloseNeeded, which the
 * host must handle to close the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Alrelin.AppFramework;
using Alrelin.AppFramework.BaseControls;
using ListViewEx;
using GListBoxItem = ВидеоКлиент.utils.GListBoxItem;
using GComboBox = ВидеоКлиент.utils.GComboBox;
using SafeListView = ВидеоКлиент.utils.Dialogs.SafeListView;

namespace Alrelin.BL.BaseControls.SelectFilesDialogs
{
	public class MyOpenFileDialog : ListViewExControl
	{
		#region Настройки

		/// <summary>
		/// Returns one of the DRIVE_ codes below for a root path such as "C:\".
		/// </summary>
		[DllImport("KERNEL32", CharSet = CharSet.Auto)]
		public static extern int GetDriveType(string lpRootPathName);

		protected const int DRIVE_UNKNOWN = 0;
		protected const int DRIVE_NO_ROOT_DIR = 1;
		protected const int DRIVE_REMOVABLE = 2;
		protected const int DRIVE_FIXED = 3;
		protected const int DRIVE_REMOTE = 4;
		protected const int DRIVE_CDROM = 5;
		protected const int DRIVE_RAMDISK = 6;

		#endregion

		#region Переменные

		/// <summary>
		/// Static, so it is shared across instances: OnOK writes it, and the constructor reads it
		/// when oldPath is not an existing file.
		/// </summary>
		private static string _s_oldFolder = null;

		/// <summary>
		/// Each pattern is passed to GetFiles separately, so a file that matches two patterns is
		/// listed twice.
		/// </summary>
		private string[] маска;
		private string _rememberPath;

		#endregion

		#region Иконки

		/// <summary>
		/// listView_DoubleClick compares an item's ImageIndex with this value to tell files from
		/// folders, so an override must not return a folder or drive index.
		/// </summary>
		protected virtual int иконкаФайла { get { return Иконка_Файла; } }

		protected const int Иконка_Каталога = 0;
		protected const int Иконка_КаталогаОткрытого = 1;

		/// <summary>
		/// These are indices into imageList and must follow the order of the images in the resource
		/// stream.
		/// </summary>
		protected const int
			Иконка_ДискаА = 2,
			Иконка_ДискаС = 3,
			Иконка_ДискаCDROM = 4,
			Иконка_Файла = 5,
			Иконка_ФайлаWav = 6,
			Иконка_РабочегоСтола = 7,
			Иконка_МойКомпьютер = 8,
			Иконка_Вверх = 9;

		#endregion

		public string Text
		{
			set { label_Text.Text = value; }
			get { return label_Text.Text; }
		}

		/// <summary>
		/// Reads the combo text, which перейтиВПапку sets to the path only when that folder exists.
		/// </summary>
		public string InitialDirectory
		{
			get { return comboBox.Text; }
			set { перейтиВПапку(value); }
		}

		public string LabelText
		{
			get { return label_Text.Text; }
			set { label_Text.Text = value; }
		}

		/// <summary>
		/// The getter returns only what OnOK stored; the setter navigates and selects an item but
		/// leaves _rememberPath unchanged.
		/// </summary>
		public string FileName
		{
			get { return _rememberPath; }
			set
			{
				FileInfo fileInfo;
				// The FileInfo constructor throws on null, empty or malformed paths, and any such
				// throw falls back to the desktop.
				try { fileInfo = new FileInfo(value); }
				catch { перейтиВПапку(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)); return; }

				if (!fileInfo.Exists)
				{
					// An existing folder is opened with nothing selected and FileNameChanged is
					// not raised; a path that names nothing is ignored.
					if (Directory.Exists(value))
					{
						перейтиВПапку(value);
					}
					return;
				}

				перейтиВПапку(fileInfo.DirectoryName);

				foreach (ListViewItem item in listView.Items)
				{
					// Tags hold full paths, so the match is an exact string compare, and any
					// difference in case or separators leaves nothing selected.
					if (item.Tag.ToString() == value)
					{
						item.Selected = true;
						break;
					}
				}
				// Raised whether or not an item matched.
				if (FileNameChanged != null) FileNameChanged();
			}
		}


		public delegate void FileNameChangedHandler();
		public event FileNameChangedHandler FileNameChanged;


		/// <summary>
		/// Empty while the drive list for "My computer" is shown.
		/// </summary>
		protected string текущийПуть = string.Empty;

		/// <summary>
		/// Создает объект типа OpenFileDialog
		/// </summary>
		/// <param name="маска">*.cen | *.mtz | *.txt</param>
		/// <param name="oldPath">Путь последнего открытого файла</param>
		public MyOpenFileDialog(string маска, string oldPath)
		{
			// "*.cen | *.mtz" becomes ["*.cen", "*.mtz"]; a single mask is kept untrimmed.
			if (маска.IndexOf('|') != -1)
				this.маска = Array.ConvertAll(маска.Split('|'), s => s.Trim());
			else
				this.маска = new[] { маска };

			InitializeComponent();

			GListBoxItem item = new GListBoxItem("Рабочий стол");
			item.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			item.ImageIndex = Иконка_РабочегоСтола;
			comboBox.Items.Add(item);

			// перейтиВПапку selects index 1 when a path does not exist, so this item must stay
			// second, after the desktop.
			GListBoxItem item2 = new GListBoxItem("Мой компьютер");
			item2.Tab = 1;
			item2.Tag = "";
			item2.ImageIndex = Иконка_МойКомпьютер;
			comboBox.Items.Add(item2);

			string[] drives = Directory.GetLogicalDrives();

			foreach (string drive in drives)
			{
				GListBoxItem itemx = new GListBoxItem(drive);
				itemx.Tag = drive;
				itemx.Tab = 2;
				itemx.ImageIndex = ИконкаДляДиска(drive);
				comboBox.Items.Add(itemx);
			}

			string pathDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (pathDocuments != null && pathDocuments != "")
			{
				GListBoxItem item3 = new GListBoxItem("Мои документы");
				item3.Tag = pathDocuments;
				item3.ImageIndex = Иконка_Каталога;
				comboBox.Items.Add(item3);
			}

			// Startup falls back in order: the file in oldPath, then the folder of the last OK,
			// then the documents folder.
			if (File.Exists(oldPath))
				FileName = oldPath;
			else if (_s_oldFolder != null) перейтиВПапку(_s_oldFolder);
			else перейтиВПапку(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
		}

		public static int ИконкаДляДиска(string disk)
		{

			// Every code other than removable or CD-ROM, including fixed, network, RAM disk and
			// unknown, gets the hard-disk icon.
			switch (GetDriveType(disk))
			{
				case DRIVE_REMOVABLE: return Иконка_ДискаА;
				case DRIVE_CDROM: return Иконка_ДискаCDROM;
				default: return Иконка_ДискаС;
			}
		}

		#region InitializeComponent

		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.Button button_X;
		protected System.Windows.Forms.Panel panel_Подложка;
        protected System.Windows.Forms.Label label_Text;
		protected GComboBox comboBox;
		protected System.Windows.Forms.Button button_OK;
		protected System.Windows.Forms.Button button_Отмена;
        protected SafeListView listView;
        protected System.Windows.Forms.ImageList imageList;
		


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MyOpenFileDialog));
            this.button_X = new System.Windows.Forms.Button();
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.button_Отмена = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.comboBox = new GComboBox();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.listView = new SafeListView();
            this.label_Text = new System.Windows.Forms.Label();
            this.panel_Подложка.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_X
            // 
            resources.ApplyResources(this.button_X, "button_X");
            this.button_X.Name = "button_X";
            this.button_X.Click += new System.EventHandler(this.button_X_Click);
            // 
            // panel_Подложка
            // 
            resources.ApplyResources(this.panel_Подложка, "panel_Подложка");
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.button_Отмена);
            this.panel_Подложка.Controls.Add(this.button_OK);
            this.panel_Подложка.Controls.Add(this.comboBox);
            this.panel_Подложка.Controls.Add(this.listView);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Controls.Add(this.button_X);
            this.panel_Подложка.Name = "panel_Подложка";
            // 
            // button_Отмена
            // 
            resources.ApplyResources(this.button_Отмена, "button_Отмена");
            this.button_Отмена.Name = "button_Отмена";
            this.button_Отмена.Click += new System.EventHandler(this.button_X_Click);
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // comboBox
            // 
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox.ImageList = this.imageList;
            this.comboBox.Name = "comboBox";
            this.comboBox.SelectionChangeCommitted += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            this.comboBox.EnterPressed += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // imageList
            // 
            this.imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList.ImageSize")));
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Empty;
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.HideSelection = false;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.SmallImageList = this.imageList;
            this.listView.View = System.Windows.Forms.View.List;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            // 
            // label_Text
            // 
            resources.ApplyResources(this.label_Text, "label_Text");
            this.label_Text.Name = "label_Text";
            // 
            // MyOpenFileDialog
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.panel_Подложка);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "MyOpenFileDialog";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.panel_Подложка.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void button_X_Click(object sender, System.EventArgs e)
        {
            OnCancel();
        }

        /// <summary>
        /// Stays DialogResult.None until OK or Cancel is pressed.
        /// </summary>
        private System.Windows.Forms.DialogResult dialogResult;
        public System.Windows.Forms.DialogResult DlgResult { get { return dialogResult; } }

        private void OnOK()
        {
            // The result is the Tag of the selected item, which may be a folder, a drive or an
            // error row with an empty Tag; with no selection it is "".
            _rememberPath = listView.SelectedItems.Count == 0 ? "" : listView.SelectedItems[0].Tag.ToString();
            if (!string.IsNullOrEmpty(_rememberPath))
            {
                // For a drive root such as "C:\", GetDirectoryName returns null, so the next
                // dialog starts in the documents folder.
                _s_oldFolder = Path.GetDirectoryName(_rememberPath);
            }
            dialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void OnCancel()
        {
            dialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void button_OK_Click(object sender, System.EventArgs e)
        {
            OnOK();
        }

        protected virtual void перейтиВПапку(string путь)
        {
            listView.Items.Clear();

            // The empty Tag of "My computer" and of error rows lands here, so the drive list is
            // shown.
            if (!Directory.Exists(путь))
            {
                // Detaching the handler keeps comboBox_SelectedIndexChanged from running during
                // this programmatic selection.
                comboBox.SelectionChangeCommitted -= comboBox_SelectedIndexChanged;
                comboBox.SelectedIndex = 1;
                текущийПуть = string.Empty;
                comboBox.SelectionChangeCommitted += comboBox_SelectedIndexChanged;

                foreach (string drive in Environment.GetLogicalDrives())
                {
                    ListViewItem item = new ListViewItem(drive);
                    item.Tag = drive;
                    item.ImageIndex = ИконкаДляДиска(drive);
                    listView.Items.Add(item);
                }

                return;
            }

            текущийПуть = comboBox.Text = путь;

            // Parent is null at a drive root, so no ".." row is added there.
            DirectoryInfo t1 = new DirectoryInfo(путь).Parent;
            if (t1 != null)
            {
                ListViewItem itemUp = new ListViewItem("..");
                itemUp.Tag = t1.FullName;
                itemUp.ImageIndex = Иконка_Вверх;
                listView.Items.Add(itemUp);
            }

            // Errors such as access denied appear as a row with the exception message and an empty
            // Tag; double-clicking that row leaves ImageIndex at -1, so it navigates to "" and the
            // drive list.
            try
            {
                foreach (DirectoryInfo папка in new DirectoryInfo(путь).GetDirectories())
                {
                    ListViewItem item = new ListViewItem(папка.Name);
                    item.Tag = папка.FullName;
                    item.ImageIndex = Иконка_Каталога;
                    listView.Items.Add(item);
                }
            }
            catch (Exception e)
            {
                ListViewItem item = new ListViewItem(e.Message);
                item.Tag = "";
                listView.Items.Add(item);
            }
            // A separate try keeps the subfolders listed when file listing fails, but one failing
            // pattern skips the patterns after it.
            try
            {
                foreach (string m in маска)
                {
                    foreach (FileInfo файл in new DirectoryInfo(путь).GetFiles(m))
                    {
                        ListViewItem item = new ListViewItem(файл.Name);
                        item.Tag = файл.FullName;
                        item.ImageIndex = иконкаФайла;
                        listView.Items.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                ListViewItem item = new ListViewItem(e.Message);
                item.Tag = "";
                listView.Items.Add(item);
            }
        }

        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Text typed in the combo that matches no item is tried as a path. If that path does
            // not exist, index 1 ends up selected, so the code below fills the drive list again
            // from its empty Tag.
            if (comboBox.SelectedItem == null) перейтиВПапку(comboBox.Text);

            if (comboBox.SelectedItem == null) return;

            if (comboBox.SelectedItem is GListBoxItem)
            {
                перейтиВПапку(((GListBoxItem)comboBox.SelectedItem).Tag.ToString());
            }
            else
            {
                перейтиВПапку(comboBox.SelectedItem.ToString());
            }
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count == 0) return;

            ListViewItem item = listView.SelectedItems[0];
            // Files are recognised only by their icon index; every other row is treated as a
            // folder to open.
            if (item.ImageIndex == иконкаФайла)
            {
                OnOK();
                return;
            }

            перейтиВПапку(item.Tag.ToString());
        }

        public delegate void CloseHandler();
        /// <summary> Переход в режим закрытия </summary>
        public event CloseHandler CloseNeeded;
        /// <summary>
        /// This only raises CloseNeeded; with no subscriber nothing closes, though dialogResult is
        /// already set.
        /// </summary>
        private void Close()
        {
            if (CloseNeeded != null)
                CloseNeeded();
        }

    
	}
}
