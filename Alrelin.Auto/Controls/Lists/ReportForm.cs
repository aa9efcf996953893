/*
 * Shows the detections picked by a RequestFilter as a colored list and lets the operator view,
 * correct, register and delete them. The constructor loads a DataTable, CreateViewReport turns
 * each row into a ListViewItem whose back color encodes the row's class, and CalcItems writes the
 * count into the window title. Selecting a row fills the info label on the UI thread and hands the
 * item to a ThreaderWorker, whose SetEventFocus callback fetches images and owner data and passes
 * the pictures back through SetNewImages. Menu and double-click handlers check the current user's
 * rights before acting, and recolor rows after changes; several handlers read the back color back
 * to choose messages and new colors.
 */
using System;
using Alrelin.BL.BD.Colors;
using Alrelin.AppFramework;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Alrelin.AppFramework.BaseControls;
using Alrelin.AppFramework.Core;
using Alrelin.Auto.Controls.CarNoCorrection;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Lists
{
	/// <summary>
	/// Форма списка распознанных номеров
	/// </summary>
	public class ReportForm : Form
	{
		/// <summary>
		/// Sub-item positions inside each ListViewItem, in the order CreateViewReport adds them.
		/// Only the first three have column headers, so id, correction time and user name are kept
		/// as hidden data that the handlers read back.
		/// </summary>
		private const int indexCarNo = 0;
		private const int indexTime = 1;
		private const int indexChannelName = 2;
		private const int indexId = 3;
		private const int indexCorrectionTime = 4;
		private const int indexUserName = 5;

		/// <summary>
		/// Стандартная картинка "Нет фотографии"
		/// </summary>
		private static Bitmap _nonePicBitmap;
		
		/// <summary>
		/// Рабочий поток
		/// </summary>
		private ThreaderWorker _thWorker;

		/// <summary>
		/// Фильтр для отборки событий
		/// </summary>
		private RequestFilter _filter;

		/// <summary>
		/// Компаратор списка
		/// </summary>
		private ListViewItemComparer _comparer;
				
		/// <summary>
		/// Флаг удаления
		/// </summary>
		private bool _onDelete;

		/// <summary>
		/// Текст для диалога удаления одной записи - распознанный
		/// </summary>
		private const string TEXT_DELETE_ONE_RECOGN = "Удалить распознаный номер из базы данных?";

		/// <summary>
		/// Текст для диалога удаления одной записи - нераспознанный
		/// </summary>
		private const string TEXT_DELETE_ONE_UNKN = "Удалить событие из базы данных?";

		/// <summary>
		/// Текст для диалога удаления нескольких записей - присутствуют распознанные
		/// </summary>
		private const string TEXT_DELETE_SOME_RECOGN = "Некоторые выделенные номера распознаны. Удалить?";

		/// <summary>
		/// Текст для диалога удаления нескольких записей - нет распознанных
		/// </summary>
		private const string TEXT_DELETE_SOME_UNKN = "Удалить выделенные события из базы данных?";

		#region Constructor, Destructor

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="filter">Фильтр для отборки событий</param>
		public ReportForm(ref RequestFilter filter)
		{
			InitializeComponent();			
			pictureBoxCar.BackColor = DefaultColor.Value;
			pictureBoxCarNumber.BackColor = DefaultColor.Value;

			// Загружаем из ресурса картинку "Нет фотографии"
			if (_nonePicBitmap == null)
			{
				// Loaded once and shared by every ReportForm because the field is static, which is
				// why SetNewImages disposes the images it replaces but never this one.
				_nonePicBitmap = new Bitmap(typeof(FormMain), "nonePic.bmp");
			}

			// Блок регистрационных данных
			_carnoReg = new CarNoRegControl();
			_carnoReg.Dock = DockStyle.Fill;
			panel.Controls.Add(_carnoReg);
			
			// Puts the placeholder into both picture boxes so the form opens with it; this depends
			// on _nonePicBitmap being loaded above.
			SetNewImages(null, null);

			// Kept so ReportForm_HelpRequested can rebuild the list with the same filter.
			_filter = filter;
			// Создаем список
			CreateViewReport(ref filter);

			// Создаем рабочий поток
			WaitCallback meth = new WaitCallback(SetEventFocus);
			// SetEventFocus becomes the worker's callback and listView_SelectedIndexChanged feeds
			// it items through DoEvent, so the callback can run off the UI thread. _carnoReg must
			// already exist by the time it runs.
			_thWorker = new ThreaderWorker(meth);

			// Работаем со списком
			CalcItems();
		}
		#endregion

		/// <summary>
		/// Создать список событий
		/// </summary>
		/// <param name="filter">Фильтр событий</param>
		private void CreateViewReport(ref RequestFilter filter)
		{
			DataTable t = CarsRequester.GetCars(ref filter);
			// A null table is raised as an error, while an empty table leaves the list empty and
			// returns before any column mapping.
			if (t == null)
			{
				throw new Exception("Невозможно построить отчет: таблица не была создана (t == null).");
			}
			int rowsCount = t.Rows.Count;
			if (rowsCount == 0)
			{
				return;
			}
			
			// Заполняем список
			ListViewItem [] items = new ListViewItem[rowsCount];
			
			int carNoIndex;
			int timestampIndex;
			int channelNameIndex;
			int detectionIdIndex;
			int correctiontimeIndex;
			int usernameIndex;

			// Проверяем корректность входящей таблицы
			if (t.TableName == "неопознанные автомобили")
			{
				// Tables of unrecognised detections carry no number, correction time or user name,
				// so those indices are -1. The id is column 0, followed by time and channel.
				carNoIndex = -1;
				timestampIndex = 1;
				channelNameIndex = 2;
				detectionIdIndex = 0;
				correctiontimeIndex = -1;
				usernameIndex = -1;
			}
			else if (t.TableName == "автомобили" || t.TableName == "TableWithPersonalData")
			{
				// Recognised tables put id, number, time and channel in columns 0 to 3. The last
				// four columns are counted from the end, so extra middle columns don't shift them.
				// For example, with 10 columns, direcionIndex is 6, plate type is 7, correction
				// time is 8 and user name is 9.
				carNoIndex = 1;
				timestampIndex = 2;
				channelNameIndex = 3;
				detectionIdIndex = 0;
				usernameIndex = t.Columns.Count - 1;
				correctiontimeIndex = t.Columns.Count - 2;
			}
			else
			{
				// Any other table name aborts the report.
				throw new Exception("Невозможно построить отчет: неизвестное название таблицы.");
			}

			// Computed for every table but read only for recognised rows. The casts below unbox
			// exactly bool here, ulong for the id and int for plate type, so the DataTable columns
			// must have those types or the cast throws.
			int direcionIndex = t.Columns.Count - 4;

			int plateTypeIndex = t.Columns.Count - 3;

			for (int i = 0; i < rowsCount; i++)
			{
				// Заполняем номера
				if (carNoIndex == -1)
				{
					// Unrecognised rows show a fixed word instead of a number and always get
					// UnknownCarColor.
					items[i] = new ListViewItem("неопознан"); // Если автомобиль не распознан, то вместо номера пишем "неопознан"
					items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UnknownCarColor);
				}
				else
				{	
					string cNo = t.Rows[i][carNoIndex].ToString();
					items[i] = new ListViewItem(cNo);

					// Цвездим строку в зависимости от корректности распознанного номера
					string ct = t.Rows[i][correctiontimeIndex].ToString();
					// The first test that matches wins: unknown number, then malformed number,
					// then id 0, then plate type 1 or a non-empty correction time, then plain
					// recognised rows. In the last three groups, the bool at direcionIndex picks
					// the first color when true and the RegCar variant when false. Example: a
					// correct number with id 0 and a false flag becomes UserAddRegCarColor.
					if (CarDescription.IsNumberUnknown(cNo))
					{
						items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UnknownCarColor);
					}
					else if(!CarDescription.IsNumberCorrect(cNo))
					{
						items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UncorrectCarColor);
					}
					else if ((ulong)t.Rows[i][detectionIdIndex] == 0)
					{
						if ((bool)t.Rows[i][direcionIndex])
						{
							items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
						}
						else
						{
							items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
						}
					}
					else if (((int)t.Rows[i][plateTypeIndex] == 1) || (!String.IsNullOrEmpty(ct)))
					{
						if ((bool)t.Rows[i][direcionIndex])
						{
							items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
						}
						else
						{
							items[i].BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
						}
					}
					else  if ((bool)t.Rows[i][direcionIndex])
					{
						items[i].BackColor = ColorsRequester.GetColor(ColorEnum.StandartColor);
					}
					else
					{
						items[i].BackColor = ColorsRequester.GetColor(ColorEnum.RegCarColor);
					}
					
				}
				// Заполняем отметку даты-времени
				items[i].SubItems.Add(t.Rows[i][timestampIndex].ToString());
				// Заполняем имя канала
				items[i].SubItems.Add(t.Rows[i][channelNameIndex].ToString());
				// Заполняем идентификатор
				items[i].SubItems.Add(t.Rows[i][detectionIdIndex].ToString());
				// Заполняем время корректировки
				if (correctiontimeIndex > 0)
				{
					items[i].SubItems.Add(t.Rows[i][correctiontimeIndex].ToString());
				}
				else
				{
					// The empty sub-item keeps every row at six sub-items, so indexCorrectionTime
					// and indexUserName stay valid for unrecognised rows too.
					items[i].SubItems.Add((string)null);
				}
				
				// Заполняем имя пользователя
				if (usernameIndex > 0)
				{
					items[i].SubItems.Add(t.Rows[i][usernameIndex].ToString());
				}
				else
				{
					items[i].SubItems.Add((string)null);
				}
			}

			// Items are appended, not replaced, so ReportForm_HelpRequested clears the list before
			// calling this again.
			listView.Items.AddRange(items);
		}

		/// <summary>
		/// Типовая инициализация комонентов
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReportForm));
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderNumber = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderChannel = new System.Windows.Forms.ColumnHeader();
			this.contextMenuListView = new System.Windows.Forms.ContextMenu();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemReg = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.pictureBoxCar = new System.Windows.Forms.PictureBox();
			this.pictureBoxCarNumber = new System.Windows.Forms.PictureBox();
			this.panel = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelinfo = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNumber,
            this.columnHeaderTime,
            this.columnHeaderChannel});
			this.listView.ContextMenu = this.contextMenuListView;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(440, 581);
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeaderNumber
			// 
			this.columnHeaderNumber.Text = "Номер";
			this.columnHeaderNumber.Width = 116;
			// 
			// columnHeaderTime
			// 
			this.columnHeaderTime.Text = "Время";
			this.columnHeaderTime.Width = 172;
			// 
			// columnHeaderChannel
			// 
			this.columnHeaderChannel.Text = "Канал";
			this.columnHeaderChannel.Width = 128;
			// 
			// contextMenuListView
			// 
			this.contextMenuListView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemEdit,
            this.menuItemReg,
            this.menuItemDelete});
			this.contextMenuListView.Popup += new System.EventHandler(this.contextMenuListView_Popup);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.Index = 0;
			this.menuItemEdit.Text = "Редактировать номер";
			this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
			// 
			// menuItemReg
			// 
			this.menuItemReg.Index = 1;
			this.menuItemReg.Text = "Регистрация";
			this.menuItemReg.Click += new System.EventHandler(this.menuItemReg_Click);
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 2;
			this.menuItemDelete.Text = "Удалить из базы данных";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// pictureBoxCar
			// 
			this.pictureBoxCar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxCar.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBoxCar.Location = new System.Drawing.Point(440, 72);
			this.pictureBoxCar.Name = "pictureBoxCar";
			this.pictureBoxCar.Size = new System.Drawing.Size(208, 224);
			this.pictureBoxCar.TabIndex = 1;
			this.pictureBoxCar.TabStop = false;
			// 
			// pictureBoxCarNumber
			// 
			this.pictureBoxCarNumber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxCarNumber.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBoxCarNumber.Location = new System.Drawing.Point(440, 0);
			this.pictureBoxCarNumber.Name = "pictureBoxCarNumber";
			this.pictureBoxCarNumber.Size = new System.Drawing.Size(208, 72);
			this.pictureBoxCarNumber.TabIndex = 2;
			this.pictureBoxCarNumber.TabStop = false;
			// 
			// panel
			// 
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(440, 296);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(208, 301);
			this.panel.TabIndex = 3;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.listView);
			this.panel1.Controls.Add(this.labelinfo);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(440, 597);
			this.panel1.TabIndex = 4;
			// 
			// labelinfo
			// 
			this.labelinfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelinfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.labelinfo.Location = new System.Drawing.Point(0, 581);
			this.labelinfo.Name = "labelinfo";
			this.labelinfo.Size = new System.Drawing.Size(440, 16);
			this.labelinfo.TabIndex = 1;
			this.labelinfo.Visible = false;
			// 
			// ReportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(648, 597);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.pictureBoxCar);
			this.Controls.Add(this.pictureBoxCarNumber);
			this.Controls.Add(this.panel1);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(440, 504);
			this.Name = "ReportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Отчет";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ReportForm_HelpRequested);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Обработка событий списка
		/// </summary>
		private void CalcItems()
		{
			// Вычисляем сообщение
			int count = listView.Items.Count;
			// Picks the Russian plural forms. A count ending in 1 but not 11 takes the singular,
			// endings 2 to 4 outside 12 to 14 take the second form, and all others take the third.
			// Examples: 21 gives найден 21 автомобиль, 23 gives найдено 23 автомобиля, and 11, 14
			// and 0 all take автомобилей.
			int remainder = count % 10;
			int remainder100 = count % 100;

			string sFound, sCar;
			if (remainder == 1 && remainder100 != 11)
			{
				sFound = "найден";
				sCar = "автомобиль";
			}
			else if (remainder > 1 && remainder < 5 && (remainder100 < 11 || remainder100 > 14))
			{
				sFound = "найдено";
				sCar = "автомобиля";
			}
			else
			{
				sFound = "найдено";
				sCar = "автомобилей";
			}

			// The count is shown only in the window title, so the delete handler calls this again
			// after removing rows.
			Text = String.Format("Отчет. По запросу {0} {1} {2}", sFound, count, sCar);
		}

		/// <summary>
		/// Сортировка
		/// </summary>
		private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// The comparer is created on the first header click, so until then the list keeps the
			// order of the table rows.
			if (listView.ListViewItemSorter == null)
			{
				_comparer = new ListViewItemComparer();
				listView.ListViewItemSorter = _comparer;
			}

			// Setting Column flips the direction when the same column is clicked again and resets
			// to ascending otherwise. A new comparer starts on indexCarNo, so the very first click
			// on the number column sorts it descending, while a first click on the time column
			// sorts it ascending.
			_comparer.Column = e.Column;
			// Only the time column is compared as DateTime; every other column is compared as
			// text.
			if (e.Column != indexTime)
			{
				_comparer.SortingType = ListViewItemComparer.Type.String;
			}
			else
			{
				_comparer.SortingType = ListViewItemComparer.Type.Time;
			}

			listView.Sort();
			// Sorting moves rows, so a single selected row is scrolled back into view.
			if (listView.SelectedItems.Count == 1)
			{
				listView.EnsureVisible(listView.SelectedItems[0].Index);
			}
		}

		/// <summary>
		/// Делегат для выставления изображения
		/// </summary>
		private delegate void SetImagesCallback(Bitmap carImage, Bitmap catNoImage);

		/// <summary>
		/// Выставить новые изображения
		/// </summary>
		/// <param name="carImage">Изображение автомобиля</param>
		/// <param name="carNoImage">Изображение номера</param>
		/// <remarks>carImage и carNoImage == null, если изображения необходимо очистить</remarks>
		private void SetNewImages(Bitmap carImage, Bitmap carNoImage)
		{
			// When called from the worker's callback, this reposts itself to the UI thread with
			// BeginInvoke and returns at once, without waiting for the images to be set.
			if (pictureBoxCar.InvokeRequired)
			{
				SetImagesCallback d = new SetImagesCallback(SetNewImages);
				BeginInvoke(d, new object[] { carImage, carNoImage });
			}
			else
			{
				// Выставляем картинку автомобиля
				Image u = pictureBoxCar.Image;
				Image v = pictureBoxCarNumber.Image;

				// The old images are captured before being replaced and disposed afterwards,
				// except the shared placeholder. The empty catch also covers the case with no
				// previous image, as on the constructor's first call with nulls.
				if (carImage != null)
				{
					// Real photos are stretched to the box, while the placeholder is shown at its
					// own size in Normal mode.
					pictureBoxCar.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBoxCar.Image = carImage;
					if (u != _nonePicBitmap)
					{
						try
						{
							u.Dispose();
						}
						catch
						{
						}
					}
				}
				else if (u != _nonePicBitmap)
				{
					// When the placeholder is already showing, a null call changes nothing, so
					// repeated clears are harmless.
					pictureBoxCar.SizeMode = PictureBoxSizeMode.Normal;
					pictureBoxCar.Image = _nonePicBitmap;
					try
					{
						u.Dispose();
					}
					catch
					{
					}
				}

				// The number picture follows the same rules on its own, so one box can show a
				// photo while the other shows the placeholder.
				if (carNoImage != null)
				{
					pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBoxCarNumber.Image = carNoImage;
					if (v != _nonePicBitmap)
					{
						try
						{
							v.Dispose();
						}
						catch
						{
						}
					}
				}
				else if (v != _nonePicBitmap)
				{
					pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.Normal;
					pictureBoxCarNumber.Image = _nonePicBitmap;
					try
					{
						v.Dispose();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Действие после выделения события в списке
		/// </summary>
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListViewItem item;
			try
			{
				// SelectedItems[0] throws when nothing is selected, which happens while the
				// selection is cleared or changing; the handler then does nothing.
				item = listView.SelectedItems[0];
			}
			catch (System.ArgumentOutOfRangeException)
			{
				// Пока не выставили фокус к какому-либо событию в списке
				return;
			}
			
			// Выставляем заметку о корректировке
			string ct = item.SubItems[indexCorrectionTime].Text;
			string un = item.SubItems[indexUserName].Text;
			// The label depends on which hidden fields are set. Both give the operator and the
			// time, time alone gives only the time, a user name alone names the operator logged in
			// at registration, and neither hides the label.
			if (ct != string.Empty)
			{
				if (un != string.Empty)
				{
					labelinfo.Visible = true;
					labelinfo.Text = string.Format("Последнее редактирование: оператор - {0}, время - {1}", un, ct);
				}
				else
				{
					labelinfo.Visible = true;
					labelinfo.Text = string.Format("Время последнего редактирования - {0}", ct);
				}
			}
			else if (un != string.Empty)
			{
				labelinfo.Visible = true;
				labelinfo.Text = string.Format("Авторизованный на момент регистрации автомобиля оператор - {0}", un);
			}
			else
			{
				labelinfo.Visible = false;
			}

			// Делегируем другому потоку запрос и подгрузку новых картинок
			_thWorker.DoEvent(item);
		}

		/// <summary>
		/// Установить фокус к событию
		/// </summary>
		private void SetEventFocus(object obj)
		{
			// This flag is set by menuItemDelete_Click while rows are being removed. Each removal
			// changes the selection and queues work here, and that work is dropped instead of
			// looking up rows being deleted.
			if (_onDelete)
			{
				// Текущая команда устарела
				return;
			}
			ListViewItem item = obj as ListViewItem;

			if (item == null)
			{
				return;
			}

			// Выставляем регистрационные данные
			string carNo = item.SubItems[indexCarNo].Text;

			// The id comes from the hidden id sub-item, which CreateViewReport fills for every
			// row.
			ulong detectionID = ulong.Parse(item.SubItems[indexId].Text);
			Bitmap carBitmap = null;
			Bitmap carNoBitmap = null;

			// Both bitmaps start as null and are filled by reference; a null left in either makes
			// SetNewImages show the placeholder.
			StoreImagesDispatcher.GetImages(detectionID, ref carBitmap, ref carNoBitmap);
			SetNewImages(carBitmap, carNoBitmap);

			AutoOwnerEx ad = null;
			// Owner data is requested only for well-formed numbers; otherwise ad stays null and
			// the control receives null.
			if (CarDescription.IsNumberCorrect(carNo))
			{
				ad = RegCarsRequester.GetCarDescriptionEx(carNo);
			}
			_carnoReg.SetDescription(ad);
	
			// Выставляем сообщение, если не было зарегистрировано автомобилей
			if (ad == null)
			{
				string message = null;
				// With no owner record, the row's back color, set by CreateViewReport or by the
				// edit and registration handlers, is the only record of its state, so the color
				// picks the message. Colors without a branch here, such as StandartColor or
				// UserAddColor, leave the message null.
				if (item.BackColor == ColorsRequester.GetColor(ColorEnum.RegCarColor))
				{
					message = "Автомобиль не зарегистрирован";
				}

				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.UncorrectCarColor))
				{
					message = "Номер не корректен";
				}

				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.UnknownCarColor))
				{
					message = "Автомобиль не опознан";
				}

				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor))
				{
					string ct = item.SubItems[indexCorrectionTime].Text;
					if (!String.IsNullOrEmpty(ct))
					{
						// An id of 0 marks a number added by hand, so the time is shown as the add
						// time; otherwise it is the correction time.
						if (detectionID == 0)
						{
							message = "Время добавления номера\n" + ct;
						}
						else
						{
							message = "Время корректировки номера\n" + ct;
						}
					}
					else
					{
						message = "Номер был подтвержден оператором";
					}
				}
				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.DeletedCarColor))
				{
					message = "Событие удалено\nиз базы данных";
				}

				_carnoReg.SetMessage(message);
			}
		}

		/// <summary>
		/// Удале из БД
		/// </summary>
		private void menuItemDelete_Click(object sender, EventArgs e)
		{
			switch (listView.SelectedItems.Count)
			{
				case 0:
					menuItemDelete.Enabled = false;
					return;
				case 1:
					// A single row is deleted by its id and the timestamp parsed from its time
					// sub-item, and is removed from the list only if the user confirms.
					ListViewItem i = listView.SelectedItems[0];
				bool isUnknown = CarDescription.IsNumberUnknown(i.Text);
					if (DialogResult.Yes == MessageBox.Show(TEXT_DELETE_ONE_UNKN, App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
					ulong detectionID = ulong.Parse(i.SubItems[indexId].Text);
					DateTime ts = DateTime.Parse(i.SubItems[indexTime].Text);
					AlertDispather.Instance.DeleteCarFromDB(detectionID, ts, true);
					
					listView.Items.Remove(i);
						CalcItems();
					}
					break;
				default:
					// Only the prompt wording depends on this: one recognised row in the selection
					// switches to the TEXT_DELETE_SOME_RECOGN prompt.
					bool isAllUnknown = true;
					foreach (ListViewItem it in listView.SelectedItems)
					{
						if (!CarDescription.IsNumberUnknown(it.SubItems[0].Text))
						{
							isAllUnknown = false;
							break;
						}
					}
					string message = isAllUnknown ? TEXT_DELETE_SOME_UNKN : TEXT_DELETE_SOME_RECOGN; 
					if (DialogResult.Yes == MessageBox.Show(message, App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						// Above 100 rows, a notice warns that the deletion loop below runs in this
						// handler and may take minutes.
						if (listView.SelectedItems.Count > 100)
						{
							MessageBox.Show("Удаление большого числа записей из базы данных может занять несколько минут, в течении которых программа может не отвечать на запросы. Пожалуйста, дождитесь окончания операции.", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}

						// _onDelete stays true for the whole loop, and the finally block resets it
						// even if a database call throws, so SetEventFocus works again afterwards.
						_onDelete = true;
						try
						{
							foreach (ListViewItem it in listView.SelectedItems)
							{
								// Если распознанный - то удаляем его распознанную запись в таблице проездов и его событие в таблице событий
								ulong detectionID = ulong.Parse(it.SubItems[indexId].Text);
								DateTime ts = DateTime.Parse(it.SubItems[indexTime].Text);
								AlertDispather.Instance.DeleteCarFromDB(detectionID, ts, true);
								listView.Items.Remove(it);
							}
						}
						finally
						{
							_onDelete = false;
						}

						// The title count is refreshed once after the batch, and only when the
						// user confirmed.
						CalcItems();
					}
					break;
			}
		}

		/// <summary>
		/// Изменение номера
		/// </summary>
		private void menuItemEdit_Click(object sender, EventArgs e)
		{
			ListViewItem i;
			try
			{
				i = listView.SelectedItems[0];
			}
			catch (System.ArgumentOutOfRangeException)
			{
				return;
			}
			string carNo = i.SubItems[indexCarNo].Text;
			ulong detectionID = ulong.Parse(i.SubItems[indexId].Text);
			// The current direction is read from the database by id, not from the list, so the
			// dialog opens with the stored value.
			int carDirection = CarsRequester.GetDirection(detectionID);

			using (CarNoCorrectionForm f = new CarNoCorrectionForm(carNo, carDirection))
			{
				if (DialogResult.OK == f.ShowDialog())
				{
				
				// Приводим номер к нижнему регистру
					string newCarNo = f.CarNo.ToLower();

					
					// The database is updated only if the lower-cased number or the direction
					// changed. Example: typing A123 over a stored a123 with the same direction
					// writes nothing.
					if ((newCarNo != carNo) || carDirection != f.CarDirection)
					{
						carDirection = f.CarDirection;
						AlertDispather.Instance.UpdateCarNo(detectionID, newCarNo, carDirection, true);
						
						// Only the edited row is renamed in the list, matching the database
						// update above, which covers only this one detection id.
						i.Text = newCarNo;
						// The correction-time sub-item is set from the local clock, so the info
						// label and SetEventFocus treat the row as corrected without a reload.
						i.SubItems[indexCorrectionTime].Text = DateTime.Now.ToString();

					// Цвет зависит от того, зарегистрирован ли новый номер
						if (CarOwnersRequester.IsCarNoExists(newCarNo))
						{
							// A corrected row gets UserAddColor when an owner with the new number
							// exists and UserAddRegCarColor when none does, which are the colors
							// SetEventFocus checks.
							i.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
						}
						else
						{
							i.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
						}
					}
				
					// The operator name is written whenever the dialog is confirmed, even when
					// nothing changed.
					i.SubItems[indexUserName].Text = AuthUserHelper.Instance.UserRights.Name;
				}
			}
		}

		/// <summary>
		/// Выставить контекстное меню
		/// </summary>
		private void contextMenuListView_Popup(object sender, EventArgs e)
		{
			int selectedItemsCount = listView.SelectedItems.Count;
			switch (selectedItemsCount)
			{
				case 0:
					menuItemDelete.Enabled = false;
					menuItemEdit.Enabled = false;
					menuItemReg.Enabled = false;
					return;
				case 1: // Одиночный выбранный элемент
					ListViewItem item = listView.SelectedItems[0];
					string carNo = item.SubItems[indexCarNo].Text;
					
					// Rights are checked per channel group, looked up from the channel name shown
					// in the row.
					int channelGroup = ChannelsRequester.GetChannelIndex(item.SubItems[indexChannelName].Text);
					
					
					/******* Выставляем удаление *******/
					if (CarDescription.IsNumberUnknown(carNo))
					{
					// An unknown number may be deleted with either the UnknownCarNoDeleteAllow
					// right or the channel's delete right; other numbers need the channel right.
					menuItemDelete.Enabled = AuthUserHelper.Instance.UserRights.UnknownCarNoDeleteAllow
						        || AuthUserHelper.Instance.UserRights.RequestDeleteEnabled(channelGroup);
					}
					else
					{
					menuItemDelete.Enabled = AuthUserHelper.Instance.UserRights.RequestDeleteEnabled(channelGroup);
					}
					
					/******* Выставляем регистрацию *******/
					if (CarDescription.IsNumberCorrect(carNo))
					{
						bool allowReg;
						// RegFullAllow is checked before RegFullDissallow. Only when neither is
						// set does the answer depend on whether the number already has an owner:
						// RegOldCarAllow for existing owners, RegNewCarAllow for new ones.
						if (AuthUserHelper.Instance.UserRights.RegFullAllow)
						{	
							allowReg = true;
						}
						else if (AuthUserHelper.Instance.UserRights.RegFullDissallow)
						{
							allowReg = false;
						}
						else
						{
							bool isNoAlreadyRegistred = CarOwnersRequester.IsCarNoExists(carNo);
							if ((isNoAlreadyRegistred && AuthUserHelper.Instance.UserRights.RegOldCarAllow)
								|| (!isNoAlreadyRegistred && AuthUserHelper.Instance.UserRights.RegNewCarAllow))
							{
								allowReg = true;
							}
							else
							{
								allowReg = false;
							}
						}
						menuItemReg.Enabled = allowReg;
					}
					else
					{
						menuItemReg.Enabled = false;
					}
					
					/******* Выставляем редактирование *******/
					menuItemEdit.Enabled = AuthUserHelper.Instance.UserRights.RequestEditEnabld(channelGroup);
					break;
				default: // Групповой выбор
					// With two or more rows, delete is enabled only if each selected row passes
					// the same test as a single selection. The loop stops at the first row that
					// fails, leaving false. Example: if the second of three rows is in a channel
					// without delete rights, the item is disabled whatever the third row is. Edit
					// and registration stay disabled for group selections.
					bool requestDeleteAllow = AuthUserHelper.Instance.UserRights.ParkingAddCommonEnabled();
					
					foreach(ListViewItem it in listView.SelectedItems)
					{
						int _channelGroup = ChannelsRequester.GetChannelIndex(it.SubItems[indexChannelName].Text);
						
						if (CarDescription.IsNumberUnknown(it.SubItems[indexCarNo].Text))
						{
						requestDeleteAllow = AuthUserHelper.Instance.UserRights.UnknownCarNoDeleteAllow
							|| AuthUserHelper.Instance.UserRights.RequestDeleteEnabled(_channelGroup);

							if (requestDeleteAllow)
							{
								continue;
							}
							else 
							{
								break;
							}
						}
						else
						{
						requestDeleteAllow = AuthUserHelper.Instance.UserRights.RequestDeleteEnabled(_channelGroup);
							if (!requestDeleteAllow)
							{
								break;
							}
						}
					}
					menuItemDelete.Enabled = requestDeleteAllow;
					menuItemEdit.Enabled = false;
					menuItemReg.Enabled = false;
					break;
			}
		}

		/// <summary>
		/// Регистрация автомобиля
		/// </summary>
		private void menuItemReg_Click(object sender, EventArgs e)
		{
			string carNo;
			
			// Получаем элемент
			ListViewItem item;
			try
			{
				item = listView.SelectedItems[0];
			}
			catch (System.ArgumentOutOfRangeException)
			{
				// Невыбран элемент из ListView
				menuItemReg.Enabled = false;
				return;
			}
			carNo = item.SubItems[0].Text;

			// Определяем, нужно ли после регистрации оставить цвет корректировки
			bool leaveClor = (item.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddColor)) 
				|| (item.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor));

			// Получаем карточку владельца
			AutoOwner owner = RegCarsRequester.GetCarDescriptionEx(carNo);
			// A number with no owner card gets a new empty card with the number filled in, so the
			// same dialog handles both new and existing registrations.
			if (null == owner)
			{
				// Если не существует, то создаем ее
				owner = AutoOwner.Empty();
				owner.CarNo = carNo;
			}

			// Корректируем и регистрируем
			Bitmap carPic;
			// The placeholder is never passed to the dialog; the dialog gets null instead.
			if (pictureBoxCar.Image == _nonePicBitmap)
			{
				carPic = null;
			}
			else
			{
				carPic = (Bitmap)pictureBoxCar.Image;
			}
			bool registered = false;
			using (CarNoCorrectForm f = new CarNoCorrectForm(owner, carPic))
			{
				if (DialogResult.OK == f.ShowDialog())
				{
					registered = true;
					// Rows that had a user-add color keep UserAddColor after registration, and all
					// other rows become StandartColor.
					item.BackColor = (leaveClor ? ColorsRequester.GetColor(ColorEnum.UserAddColor) 
						: ColorsRequester.GetColor(ColorEnum.StandartColor));

					// Выставляем регистрационные данные 
					_carnoReg.SetDescription(RegCarsRequester.GetCarDescriptionEx(carNo));
				}
			}

			// Перекрашиваем остальные автомобили с тем же номером
			foreach (ListViewItem i in listView.Items)
			{
				// Other rows with the same number are recolored only if the dialog was confirmed:
				// UserAddRegCarColor becomes UserAddColor, and any other color becomes
				// StandartColor.
				if (registered && (i != item) && (i.SubItems[0].Text == carNo))
				{
					if (i.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor))
					{
						i.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
					}

					else
					{
						i.BackColor = ColorsRequester.GetColor(ColorEnum.StandartColor);
					}
				}
			}

			// Running the selection handler again refreshes the label and queues a new image and
			// owner lookup for the current row.
			listView_SelectedIndexChanged(null, null);
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			// Double-click acts only when exactly one row is selected.
			if (listView.SelectedItems.Count != 1)
			{
				return;
			}
			string carNo = listView.SelectedItems[0].SubItems[0].Text;

			// Опеределяем сл-1: корректный номер - регистрация иначе - редактирование
			if (CarDescription.IsNumberCorrect(carNo))
			{
				// Registration is allowed when both the old-car and new-car rights are set, or
				// when the right matching the number's current registration state is set.
				bool allowReg = false;
				if (AuthUserHelper.Instance.UserRights.RegOldCarAllow
					&& AuthUserHelper.Instance.UserRights.RegNewCarAllow)
				{
					allowReg = true;
				}
				else
				{
					bool isNoRegistered = CarOwnersRequester.IsCarNoExists(carNo);
					if ((isNoRegistered && AuthUserHelper.Instance.UserRights.RegOldCarAllow)
						|| (!isNoRegistered && AuthUserHelper.Instance.UserRights.RegNewCarAllow))
					{
						allowReg = true;
					}
				}
				if (allowReg)
				{
					menuItemReg_Click(null, null);
				}
			}
			else if (AuthUserHelper.Instance.UserRights.RequestEditEnabld(
				ChannelsRequester.GetChannelIndex(listView.SelectedItems[0].SubItems[indexChannelName].Text)))
			{
				// Malformed or unknown numbers open the edit dialog instead, if the row's channel
				// grants edit rights.
				menuItemEdit_Click(null, null);
			}
		}

		/// <summary>
		/// Вывод цветовой легенды
		/// </summary>
		private void ReportForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// LegendListForm shows the color legend. If it reports changes, the rows are rebuilt
			// from the saved filter, because each row's color was fixed when it was created.
			using (LegendListForm form = new LegendListForm(false))
			{
				form.ShowDialog(this);
				if (form.ChangeExists)
				{
					listView.Items.Clear();
					CreateViewReport(ref _filter);
				}
			}
			// Marking the event as handled stops the default help handling.
			hlpevent.Handled = true;
		}

		private PictureBox pictureBoxCar;
		private PictureBox pictureBoxCarNumber;

		private CarNoRegControl _carnoReg;
		private System.Windows.Forms.ContextMenu contextMenuListView;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnHeaderNumber;
		private System.Windows.Forms.ColumnHeader columnHeaderTime;
		private System.Windows.Forms.ColumnHeader columnHeaderChannel;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.MenuItem menuItemEdit;
		private System.Windows.Forms.MenuItem menuItemReg;
		private System.Windows.Forms.Panel panel1;
		
		private System.Windows.Forms.Label labelinfo;

		/// <summary>
		/// Компаратор списка
		/// </summary>
		private class ListViewItemComparer : IComparer
		{
			public enum Type
			{
				Time,
				String
			}
			
			/// <summary>
			/// Конструктор
			/// </summary>
			public ListViewItemComparer()
			{
				// Starts on the number column in ascending order, which is why the first click on
				// that column sorts it descending.
				col = indexCarNo;
				type = Type.String;
				sortAscending = true;
			}

			/// <summary>
			/// По какой колонке сортировать
			/// </summary>
			public int Column
			{
				get { return col; }

				set
				{
					if (col == value)
					{
						sortAscending = !sortAscending;
					}
					else
					{
						col = value;
						sortAscending = true;
					}
				}
			}

			/// <summary>
			/// Как сортировать элементы
			/// </summary>
			public Type SortingType
			{
				get { return type; }
				set { type = value; }
			}

			/// <summary>
			/// Сравнить
			/// </summary>
			public int Compare(object x, object y)
			{
				int res;
				switch (type)
				{
					case Type.Time:
						// The time text in both items must parse as a DateTime, or the comparison
						// throws during the sort.
						DateTime date1 = DateTime.Parse(((ListViewItem)x).SubItems[col].Text);
						DateTime date2 = DateTime.Parse(((ListViewItem)y).SubItems[col].Text);
						res = DateTime.Compare(date1, date2);
						break;
					default:
						res = String.Compare(((ListViewItem)x).SubItems[col].Text,
							((ListViewItem)y).SubItems[col].Text);
						break;
				}
				// The direction is applied by sign: ascending keeps the result and descending
				// negates it.
				return res * ((sortAscending) ? (1) : (-1));
			}

			private Type type;
			private int col;
			private bool sortAscending;
		}
	}
}
