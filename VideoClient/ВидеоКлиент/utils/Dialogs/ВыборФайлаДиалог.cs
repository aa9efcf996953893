/*
 * A modal file picker. A combo box offers shortcut locations and a list view shows the current
 * folder: a ".." row for the parent, then subfolders, then files that match a mask. All navigation
 * goes through перейтиВПапку, which refills the list and updates текущийПуть. Combo selection,
 * Enter in the combo, double-clicking a non-file row and the InitialDirectory and FileName setters
 * all call it. OK, or double-clicking a file row, sets the OK result and closes the dialog; the
 * caller then reads FileName from the selected row's Tag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using CommonControls;
using vi;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Диалог заплоданный для ввода/вывода чего-либо.
	/// </summary>
	public class ВыборФайлаДиалог : ДиалогBase
	{
		/// <summary>
		/// Необходимая переменная дизайнера.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button_X;
		/// <summary>
		/// Подложка.
		/// </summary>
		protected System.Windows.Forms.Panel panel_Подложка;
		private System.Windows.Forms.Label label_Text;
		/// <summary>
		/// Папка.
		/// </summary>
		protected GComboBox comboBox;
		/// <summary>
		/// Кнопка Ок.
		/// </summary>
		protected System.Windows.Forms.Button button_OK;
		/// <summary>
		/// Кнопка Отмена.
		/// </summary>
		protected System.Windows.Forms.Button button_Отмена;
		/// <summary>
		/// Список файлов.
		/// </summary>
		protected SafeListView listView;
		/// <summary>
		/// список доступных иконок.
		/// </summary>
		protected System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// неизвестный диск
		/// </summary>
		protected const int DRIVE_UNKNOWN = 0;
		/// <summary>
		/// не определен корневой каталог
		/// </summary>
		protected const int DRIVE_NO_ROOT_DIR = 1;
		/// <summary>
		/// съемный носитель
		/// </summary>
		protected const int DRIVE_REMOVABLE = 2;
		/// <summary>
		/// жесткий диск
		/// </summary>
		protected const int DRIVE_FIXED = 3;
		/// <summary>
		/// сетевой диск
		/// </summary>
		protected const int DRIVE_REMOTE = 4;
		/// <summary>
		/// диск CD-ROM
		/// </summary>
		protected const int DRIVE_CDROM = 5;
		/// <summary>
		/// диск в оперативной памяти
		/// </summary>
		protected const int DRIVE_RAMDISK = 6;

		/// <summary>
		/// Иконка каталога.
		/// </summary>
		protected const int Иконка_Каталога		  = 0;
		/// <summary>
		/// Иконка открытого каталога.
		/// </summary>
		protected const int Иконка_КаталогаОткрытого = 1;
		/// <summary>
		/// Иконка дискеты.
		/// </summary>
		protected const int Иконка_ДискаА		  = 2;
		/// <summary>
		/// Иконка винчестера.
		/// </summary>
		protected const int Иконка_ДискаС		  = 3;
		/// <summary>
		/// Иконка CDROM.
		/// </summary>
		protected const int Иконка_ДискаCDROM	  = 4;
		/// <summary>
		/// Иконка простого файла.
		/// </summary>
		protected const int Иконка_Файла		  = 5;
		/// <summary>
		/// Иконка файла WAV.
		/// </summary>
		protected const int Иконка_ФайлаWav		  = 6;
		/// <summary>
		/// Иконка рабочего стола.
		/// </summary>
		protected const int Иконка_РабочегоСтола  = 7;
		/// <summary>
		/// Иконка Мой компьютер.
		/// </summary>
		protected const int Иконка_МойКомпьютер  = 8;
		/// <summary>
		/// Иконка "Вверх".
		/// </summary>
		protected const int Иконка_Вверх  = 9;

		/// <summary>
		/// Определить тип диска (CD-ROM, винт и т.д.)
		/// </summary>
		/// <param name="lpRootPathName"></param>
		/// <returns></returns>
		[DllImport("KERNEL32", CharSet=CharSet.Auto)]
		public static extern int GetDriveType( string lpRootPathName );

		/// <summary>
		/// Знает какую иконку сопоставить файлу в списке.
		/// </summary>
		protected virtual int иконкаФайла
		{
			// listView_DoubleClick compares a row's ImageIndex with this value to tell files from
			// other rows, so an override must return an index that folders, drives and ".." never
			// use.
			get { return Иконка_Файла; }
		}

		/// <summary>
		/// Текст сообщения.
		/// </summary>
		public string Text
		{
			get { return label_Text.Text; }
			set { label_Text.Text = value; }
		}

		/// <summary>
		/// Указывает первоначальный каталог, который отображается в диалоговом окне.
		/// </summary>
		public string InitialDirectory
		{
			get { return comboBox.Text; }
			// A path that is not an existing folder makes перейтиВПапку show the drive list
			// instead.
			set { перейтиВПапку(value); }
		}

		/// <summary>
		/// Имя выбранного файла.
		/// </summary>
		public string FileName
		{
			get
			{
				// MultiSelect is off, so there is at most one selected row. Its Tag is a full path
				// for files and folders, the parent path for "..", and "" for error rows.
				if( listView.SelectedItems.Count != 0 )
					return listView.SelectedItems[0].Tag.ToString();
				else
					return "";
			}
			set
			{
				// A null or empty value only clears the selection.
				if( value == null || value == string.Empty )
				{
					listView.SelectedItems.Clear();
					return;
				}
				FileInfo fi;
				try
				{
					// The FileInfo constructor throws on a malformed path; the setter then quietly
					// does nothing.
					fi = new FileInfo(value);
				}
				catch
				{
					return;
				}
				if( !fi.Exists )
					return;

				// Moving to the containing folder refills the list so the file's row can be found
				// below.
				перейтиВПапку( fi.DirectoryName );

				// The match is exact on the FullName stored in Tag. "C:\a\b.txt" matches a Tag of
				// "C:\a\b.txt", but a relative path or a file excluded by the mask selects
				// nothing.
				foreach( ListViewItem item in listView.Items )
					if( item.Tag.ToString() == value )
					{
						item.Selected = true;
						return;
					}
			}
		}

		/// <summary>
		/// Конструктор по-умолчанию.
		/// </summary>
		public ВыборФайлаДиалог() : this("*.*")
		{
		}

		/// <summary>
		/// текущий путь
		/// </summary>
		protected string текущийПуть = string.Empty;
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="маска">Шаблон для фильтрации файлов.</param>
		public ВыборФайлаДиалог(string маска)
		{
			// The mask must be stored before any navigation, because перейтиВПапку passes it to
			// GetFiles; the default constructor uses "*.*".
			this.маска = маска;
			InitializeComponent();

			// Combo order matters: index 0 is the desktop, index 1 is the computer entry, then
			// each logical drive, then documents. перейтиВПапку selects index 1 directly.
			GListBoxItem item = new GListBoxItem("Рабочий стол");
			item.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); 
			item.ImageIndex = Иконка_РабочегоСтола;
			comboBox.Items.Add( item );

			GListBoxItem item1 = new GListBoxItem("Мой компьютер");
			item1.Tab = 1;
			// The empty Tag makes selecting this entry call перейтиВПапку(""). Directory.Exists
			// fails for "", so the drive list is shown.
			item1.Tag = "";
			item1.ImageIndex = Иконка_МойКомпьютер; // сделаем спец иконку для Мой компьютер, а то все диски одинаковые получаются
			comboBox.Items.Add( item1 );

			foreach( string s in Environment.GetLogicalDrives() )
			{
				GListBoxItem item2 = new GListBoxItem(s);
				item2.Tag = s;
				item2.Tab = 2;
				item2.ImageIndex = ИконкаДляДиска(item2.Tag.ToString());
				comboBox.Items.Add( item2 );
			}
			string myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// The documents entry is added only when the folder path is non-empty.
			if( myDocuments != null && myDocuments != "" )
			{
				GListBoxItem item3 = new GListBoxItem("Мои документы");
				item3.Tag = myDocuments;
				item3.ImageIndex = Иконка_Каталога;
				comboBox.Items.Add( item3 );
			}
		}
		/// <summary>
		/// Подобрать иконку для диска.
		/// </summary>
		/// <param name="диск"></param>
		/// <returns></returns>
		public static int ИконкаДляДиска(string диск)
		{
			// Removable drives get the floppy icon and CD-ROM drives the CD icon; fixed, network,
			// RAM, unknown and invalid roots all fall to the hard disk icon.
			switch( GetDriveType(диск) )
			{
				case DRIVE_REMOVABLE://2:	
					return Иконка_ДискаА;
				case DRIVE_CDROM:// 5:
					return Иконка_ДискаCDROM;
				default:
					return Иконка_ДискаС;
			}
		}
		/// <summary>
		/// Инициализация компонентов.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ВыборФайлаДиалог));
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
			this.comboBox.EnterPressed += new System.EventHandler(this.comboBox_SelectedIndexChanged);
			this.comboBox.SelectionChangeCommitted += new System.EventHandler(this.comboBox_SelectedIndexChanged);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Empty;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.SmallImageList = this.imageList;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.List;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			// 
			// label_Text
			// 
			resources.ApplyResources(this.label_Text, "label_Text");
			this.label_Text.Name = "label_Text";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panel_Подложка);
			this.Name = "ВыборФайлаДиалог";
			this.panel_Подложка.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// File filter passed to DirectoryInfo.GetFiles; it is set only in the constructor.
		/// </summary>
		private string маска;
		/// <summary>
		/// Обработчик события.
		/// </summary>
		private void button_X_Click(object sender, EventArgs e)
		{
			// The Cancel button is wired here too, so it closes without setting the OK result.
			Закрыть();
		}
		/// <summary>
		/// Обработчик нажатия на кнопку ОК.
		/// </summary>
		protected virtual void OnOK()
		{
			// The result is set before closing so the caller sees it once the dialog ends.
			dialogResult = DialogResult.OK;
			Закрыть();
		}
		/// <summary>
		/// Обработчик события.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			OnOK();
		}
		/// <summary>
		/// Перейти в заданную папку.
		/// </summary>
		/// <param name="путь"></param>
		protected virtual void перейтиВПапку(string путь)
		{
			// The list is cleared first, so each branch below starts from an empty view.
			listView.Items.Clear();
			if( !Directory.Exists(путь) )
			{
				// The handler is detached while index 1 is selected in code, so the change cannot
				// call back into this method.
				comboBox.SelectionChangeCommitted -= new EventHandler(comboBox_SelectedIndexChanged);
				comboBox.SelectedIndex = 1;
				текущийПуть = string.Empty;
				comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectedIndexChanged);
				
				foreach( string s in Environment.GetLogicalDrives() )
				{
					ListViewItem item = new ListViewItem(s);
					item.Tag = s;
					item.ImageIndex = ИконкаДляДиска(s);
					listView.Items.Add( item );
				}
				return;
			}

			// The current path and combo text change only for a folder that exists.
			текущийПуть = comboBox.Text = путь;
			DirectoryInfo dir = new DirectoryInfo(путь);
			
			// Parent is null at a drive root, so no ".." row appears there.
			DirectoryInfo upDir = dir.Parent;
			if(upDir != null)
			{
				ListViewItem itemUp = new ListViewItem("..");
				itemUp.Tag = upDir.FullName; 
				itemUp.ImageIndex = Иконка_Вверх;
				listView.Items.Add( itemUp );
			}
			// GetDirectories can throw, for example on denied access. The message then becomes a
			// row with an empty Tag and the default ImageIndex of -1. Since -1 is not 5,
			// double-clicking it navigates to "" and shows the drive list.
			try
			{
				foreach( DirectoryInfo di in dir.GetDirectories())
				{
					ListViewItem item = new ListViewItem(di.Name);
					item.Tag = di.FullName;
					item.ImageIndex = Иконка_Каталога;
					listView.Items.Add( item );
				}
			}
			catch(Exception ex)
			{
				ListViewItem item = new ListViewItem(ex.Message);
				item.Tag = "";
				listView.Items.Add( item );
			}
			try
			{
				// Files are listed in a separate try, so folders already added stay visible if
				// file listing fails.
				foreach( FileInfo fi in dir.GetFiles(маска))
				{
					ListViewItem item = new ListViewItem(fi.Name);
					item.Tag = fi.FullName;
					item.ImageIndex = иконкаФайла;
					listView.Items.Add( item );
				}
			}
			catch(Exception ex)
			{
				ListViewItem item = new ListViewItem(ex.Message);
				item.Tag = "";
				listView.Items.Add( item );
			}
		}
		/// <summary>
		/// Обработчик события.
		/// </summary>
		private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no item selected, the typed text is tried as a path. For a missing folder,
			// "C:\x", the drive list is shown and index 1 becomes selected, so the code below runs
			// again with "" and shows the drive list a second time.
			if( comboBox.SelectedItem == null )
				перейтиВПапку( comboBox.Text );
			if( comboBox.SelectedItem == null )
				return;
			// Shortcut items carry their path in Tag; any other item uses its text.
			if( comboBox.SelectedItem is GListBoxItem )
				перейтиВПапку(((GListBoxItem)comboBox.SelectedItem).Tag.ToString());
			else
				перейтиВПапку(comboBox.SelectedItem.ToString());
		}
		/// <summary>
		/// Обработчик события.
		/// </summary>
		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			if( listView.SelectedItems.Count == 0 )
				return;
			ListViewItem item = listView.SelectedItems[0];
			// A row with the file icon is accepted as the choice; folder, "..", drive and error
			// rows are opened as paths instead.
			if( item.ImageIndex == иконкаФайла )
				OnOK();
			else
				перейтиВПапку(item.Tag.ToString());
		}
	}
}
