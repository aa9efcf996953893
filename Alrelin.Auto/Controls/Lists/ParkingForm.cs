/*
 * Shows the cars currently in the parking list in a sortable ListView, with the selected car's
 * photo, plate photo and owner details beside it. The constructor loads rows from
 * ParkingRequester. Each selection change updates the edit-info label and hands the item to a
 * ThreaderWorker whose callback, SetEventFocus, loads the images and owner description;
 * SetNewImages moves picture updates onto the UI thread. The context menu enables add, edit,
 * register and delete according to the current user's rights and the row's ids. Each action writes
 * through the requesters, then patches the affected row and the title count. The handlers rely on
 * the fixed subitem layout named by the index constants.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Utils;
using Alrelin.AppFramework.BaseControls;
using Alrelin.Auto.Controls.CarNoCorrection;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Colors;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.Auto.Controls.Lists
{
	public class ParkingForm : Form
	{
		private ListView listView;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private PictureBox pictureBoxCar;
		private PictureBox pictureBoxCarNumber;
		private Panel panel;
		private ContextMenu contextMenuListView;
		private MenuItem menuItemNew;
		private MenuItem menuItemDelete;
		private MenuItem menuItemEdit;
		private MenuItem menuItemReg;
		private System.ComponentModel.Container components = null;
		private MenuItem menuItem1;
		/// <summary>
		/// Subitem positions of each row: the first four match the visible columns, and the rest
		/// hold hidden data. Manually added rows store 0 for both ids, which disables edit and
		/// delete in the menu and marks the row as manual in SetEventFocus.
		/// </summary>
		private const int indexCarNo = 0;
		private const int indexChannelName = 1;
		private const int indexTime = 2;
		private const int indexDeltaTime = 3;
		private const int indexParkingId = 4;
		private const int indexDrivewayEventsId = 5;
		private const int indexCorrectionTime = 6;
		private const int indexCorrectionUser = 7;

		private Panel panel1;
		private Label labelinfo;
		/// <summary>
		/// Owner-description panel filled in by SetEventFocus and after registration; it is created
		/// in the constructor and docked into panel.
		/// </summary>
		private CarNoRegControl	_carnoReg		=	null;

		/// <summary>
		/// Receives each selected item from listView_SelectedIndexChanged and passes it to
		/// SetEventFocus.
		/// </summary>
		private ThreaderWorker	_thWorker		=	null;

		/// <summary>
		/// Placeholder picture shared by every instance; SetNewImages compares against it by
		/// reference so that it is never disposed.
		/// </summary>
		private static Bitmap	_nonePicBitmap	=	null;
		/// <summary>
		/// True while a multi-row delete is running, so SetEventFocus ignores items queued by the
		/// selection changes that removing rows causes.
		/// </summary>
		private bool _onDelete = false;


		/// <summary>
		/// Label formats chosen in listView_SelectedIndexChanged by which of the correction time
		/// and user columns are non-empty.
		/// </summary>
		public const string MASK_TIME = "Время последнего редактирования - {0}";
		public const string MASK_USER = "Авторизованный на момент регистрации автомобиля оператор - {0}";
		public const string MASK_USER_TIME = "Последнее редактирование: оператор - {0}, время - {1}";
		

		public ParkingForm()
		{
			InitializeComponent();
			this.pictureBoxCar.BackColor =	DefaultColor.Value;
			this.pictureBoxCarNumber.BackColor = DefaultColor.Value;

			// Loaded once from an embedded resource next to FormMain and kept for the process; it
			// must exist before SetNewImages runs, which assigns it as the empty picture.
			if(_nonePicBitmap == null)
			{
				_nonePicBitmap	=	new Bitmap(typeof(FormMain), "nonePic.bmp");
			}

			ListViewItem[] items = ParkingRequester.GetAllCarsInParking();
			
			if (items != null)
			{
				this.listView.Items.AddRange(items);
			}

			// Shows the placeholder in both boxes until a row is selected.
			SetNewImages(null, (Bitmap)null);
			_carnoReg	=	new CarNoRegControl();
			_carnoReg.Dock	=	DockStyle.Fill;
			panel.Controls.Add(_carnoReg);

			WaitCallback callback = SetEventFocus;
			this._thWorker = new ThreaderWorker(callback);

			// Puts the row count into the title; it is called again after every add or remove.
			CalcItems();
		}

		private void CalcItems()
		{
			int count = this.listView.Items.Count;
			string comment;

			// Chooses the Russian plural form from the last one and two digits: 1, 21 or 101 take
			// the first form, 2–4 and 22–24 the second, and 0, 5–9 and 11–14 the third. For 112,
			// vall1 is 2 but vall2 is 12, so the third form is used.
			int vall1 = count%10;
			int vall2 = count%100;
			if (vall1 == 1 && vall2 != 11)
			{
				comment = "автомобиль";
			}
			else if(vall1 >1 && vall1 < 5 && (vall2 < 11 || vall2 > 14))
			{
				comment = "автомобиля";
			}
			else
			{
				comment = "автомобилей";
			}

			Text = string.Format("Парковка. В списке {0} {1}", count, comment);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ParkingForm));
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuListView = new System.Windows.Forms.ContextMenu();
            this.menuItemEdit = new System.Windows.Forms.MenuItem();
            this.menuItemReg = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemNew = new System.Windows.Forms.MenuItem();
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
            this.columnHeader1,
            this.columnHeader3,
            this.columnHeader2,
            this.columnHeader4});
            this.listView.ContextMenu = this.contextMenuListView;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(432, 589);
            this.listView.TabIndex = 0;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Номер";
            this.columnHeader1.Width = 76;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Канал въезда";
            this.columnHeader3.Width = 109;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Дата въезда";
            this.columnHeader2.Width = 112;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Время стоянки";
            this.columnHeader4.Width = 114;
            // 
            // contextMenuListView
            // 
            this.contextMenuListView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemEdit,
            this.menuItemReg,
            this.menuItemDelete,
            this.menuItem1,
            this.menuItemNew});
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
            this.menuItemDelete.Text = "Удалить из списка";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // menuItemNew
            // 
            this.menuItemNew.Index = 4;
            this.menuItemNew.Text = "Добавить вручную";
            this.menuItemNew.Click += new System.EventHandler(this.menuItemAdd_Click);
            // 
            // pictureBoxCar
            // 
            this.pictureBoxCar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxCar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBoxCar.Location = new System.Drawing.Point(432, 72);
            this.pictureBoxCar.Name = "pictureBoxCar";
            this.pictureBoxCar.Size = new System.Drawing.Size(208, 224);
            this.pictureBoxCar.TabIndex = 1;
            this.pictureBoxCar.TabStop = false;
            // 
            // pictureBoxCarNumber
            // 
            this.pictureBoxCarNumber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxCarNumber.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBoxCarNumber.Location = new System.Drawing.Point(432, 0);
            this.pictureBoxCarNumber.Name = "pictureBoxCarNumber";
            this.pictureBoxCarNumber.Size = new System.Drawing.Size(208, 72);
            this.pictureBoxCarNumber.TabIndex = 2;
            this.pictureBoxCarNumber.TabStop = false;
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(432, 296);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(208, 309);
            this.panel.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.listView);
            this.panel1.Controls.Add(this.labelinfo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(432, 605);
            this.panel1.TabIndex = 4;
            // 
            // labelinfo
            // 
            this.labelinfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelinfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelinfo.Location = new System.Drawing.Point(0, 589);
            this.labelinfo.Name = "labelinfo";
            this.labelinfo.Size = new System.Drawing.Size(432, 16);
            this.labelinfo.TabIndex = 0;
            this.labelinfo.Visible = false;
            // 
            // ParkingForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(640, 605);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.pictureBoxCar);
            this.Controls.Add(this.pictureBoxCarNumber);
            this.Controls.Add(this.panel1);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(440, 504);
            this.Name = "ParkingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Парковка";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Doms event handlers
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListViewItem item;

			try
			{
				// Indexing throws when nothing is selected, which happens while the selection
				// moves between items, so the handler simply returns.
				item = listView.SelectedItems[0];
			}
			catch(ArgumentOutOfRangeException)
			{
				// ошибка происходит при переключении список -> кнопки, поля и тд
				return;
			}

			// Reads the correction time and user as the last two subitems rather than by index, so
			// rows must keep them at the end (positions 6 and 7 in an eight-subitem row).
			string correctionTime = item.SubItems[item.SubItems.Count-2].Text;
			string correctionUser = item.SubItems[item.SubItems.Count-1].Text;

			if (correctionTime != string.Empty)
			{
				if(correctionUser != string.Empty)
				{
					this.labelinfo.Visible = true;
					this.labelinfo.Text = string.Format(MASK_USER_TIME, correctionUser, correctionTime);
				}
				else
				{
					this.labelinfo.Visible = true;
					this.labelinfo.Text = string.Format(MASK_TIME, correctionTime);
				}
			}
			else if(correctionUser != string.Empty)
			{
				this.labelinfo.Visible = true;
				this.labelinfo.Text = string.Format(MASK_USER, correctionUser);
			}
			else
			{
				this.labelinfo.Visible = false;
			}
			// Passes the item to SetEventFocus through the worker; the label has already been set
			// by this point.
			_thWorker.DoEvent(item);
		}

		/// <summary>
		/// Callback for _thWorker: loads the stored images for the item and the registered owner
		/// description. When there is no owner record, it shows a status message chosen by the
		/// row's back color. Pictures are changed only through SetNewImages, which handles being
		/// called off the UI thread.
		/// </summary>
		private void SetEventFocus(object obj)
		{
			// мы удаляем!!!
			if(_onDelete)
			{
				return;
			}
			
			ListViewItem item = obj as ListViewItem;
			
			if(item == null)
			{
				return;
			}
			string carNo = item.Text;
			// The id used for the image lookup comes from the driveway-events column, so manual
			// rows pass 0.
			ulong parkingId = ulong.Parse(item.SubItems[indexDrivewayEventsId].Text);
			Bitmap carImage = null;
			Bitmap carNoImage = null;

			StoreImagesDispatcher.GetImages(parkingId, ref carImage, ref carNoImage);

			SetNewImages(carImage, carNoImage);
			AutoOwnerEx description = RegCarsRequester.GetCarDescriptionEx(carNo);
			_carnoReg.SetDescription(description);
			// With no owner record, the message depends on row color. The standard color means
			// unregistered, and the incorrect-number color means a bad plate. The user-add color
			// means a manual row (events id 0) or a corrected one, and the deleted color means the
			// event was removed from the database. Other colors leave the message null.
			if (description == null)
			{
				string mess = null;
				if (item.BackColor == ColorsRequester.GetColor(ColorEnum.StandartColor))
				{
					mess = "Автомобиль не зарегистрирован";
				}
				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.UncorrectCarColor))
				{
					mess = "Номер не корректен";
				}
				else if (item.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddColor))
				{
					if(int.Parse(item.SubItems[indexDrivewayEventsId].Text) == 0)
					{
						//вручную
						mess = "Номер добавлен вручную" + "\n" + item.SubItems[indexCorrectionTime].Text;
					}
					else
					{
						//корректировка
						mess = "Время корректировки номера" + "\n" + item.SubItems[indexCorrectionTime].Text;
					}
				}
				else if(item.BackColor == ColorsRequester.GetColor(ColorEnum.DeletedCarColor))
				{
					mess = "Событие удалено" + "\n" + "из базы данных";
				}
				_carnoReg.SetMessage(mess);


			}
		}

		/// <summary>
		/// Signature matching SetNewImages so that the method can re-invoke itself through
		/// BeginInvoke.
		/// </summary>
		delegate void SetImagesCallback(Bitmap carImage, Bitmap catNoImage);

		private void SetNewImages(Bitmap carImage, Bitmap carNoImage)
		{
			// Off the UI thread the call is queued with BeginInvoke and returns at once; the
			// actual swap happens later on the UI thread.
			if (this.pictureBoxCar.InvokeRequired)
			{
				SetImagesCallback d = new SetImagesCallback(SetNewImages);
				this.BeginInvoke(d, new object[] { carImage, carNoImage });
			}
			else
			{
				// The previous images are captured first so they can be disposed after each box
				// holds its new one.
				Image img = pictureBoxCar.Image;
				Image img1 = pictureBoxCarNumber.Image;
				// A new image is stretched into the box, and the old one is disposed unless it is
				// the shared placeholder. A null image switches to the placeholder at normal size
				// only if the box is not already showing it, so repeated nulls do nothing. The
				// empty catch also absorbs the first call, when the box's Image is still null.
				if (carImage != null)
				{
					pictureBoxCar.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBoxCar.Image = carImage;
					if (img != _nonePicBitmap)
					{
						try
						{
							img.Dispose();
						}
						catch
						{
						}
					}
				}
				else if(img != _nonePicBitmap)
				{
					pictureBoxCar.SizeMode = PictureBoxSizeMode.Normal;
					pictureBoxCar.Image = _nonePicBitmap;
					try
					{
						img.Dispose();
					}
					catch
					{
					}
				}

				// The same rules apply to the plate picture box.
				if (carNoImage != null)
				{
					pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBoxCarNumber.Image = carNoImage;
					if (img1 != _nonePicBitmap)
					{
						try
						{
							img1.Dispose();
						}
						catch
						{
						}
					}
				}
				else if(img1 != _nonePicBitmap)
				{
					pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.Normal;
					pictureBoxCarNumber.Image = _nonePicBitmap;
					try
					{
						img1.Dispose();
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Uniqueness check passed to ParkingCarAdd: returns false if any row's text equals the
		/// lowercased number, and true for an empty list.
		/// </summary>
		bool IsCarNoNotExists(string carNo)
		{
			carNo	=	carNo.ToLower();
			foreach(ListViewItem item in this.listView.Items)
			{
				if(item.Text == carNo)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Opens the manual-add dialog. On OK it stores the car through ParkingRequester and
		/// appends a row built in the same subitem order as the index constants.
		/// </summary>
		private void menuItemAdd_Click(object sender, EventArgs e)
		{
			using(ParkingCarAdd carAddForm = 
					  new ParkingCarAdd(
						  new ParkingCarAdd.IsCarNoUniqueHandler(IsCarNoNotExists)))
			{
				if(DialogResult.OK == carAddForm.ShowDialog())
				{
					ParkingRequester.CarInfo newCarInfo = carAddForm.CarInfo;

					//добавляем в базу
					ParkingRequester.AddCar(newCarInfo);
					
					//добавляем в список
					ListViewItem newItem = new ListViewItem(newCarInfo.carNo);
					string time;
                    // Parking duration is the time between now and the entered arrival time,
                    // formatted by Formatter.
                    time = Formatter.GetFormattedTimeSpan(System.DateTime.Now - newCarInfo.time);
					newItem.SubItems.Add(carAddForm.ChannelName);
					newItem.SubItems.Add(newCarInfo.time.ToString());
					newItem.SubItems.Add(time);
					// идентификатор записи из базы в парквке
					newItem.SubItems.Add("0");
					// идентификатор записи из базы в тревожной истории 
					newItem.SubItems.Add("0");
					// время добавления вручную
					newItem.SubItems.Add(DateTime.Now.ToString());
					// пользователь, который добавил
					newItem.SubItems.Add(AuthUserHelper.Instance.UserRights.Name);

					// The row color records whether the plate already has an owner record, so
					// registered and unregistered manual entries get different colors.
					if (CarOwnersRequester.IsCarNoExists(newCarInfo.carNo))
					{
						newItem.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
					}
					else
					{
						newItem.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
					}

					this.listView.Items.Add(newItem);
					listView.EnsureVisible(newItem.Index);
					CalcItems();
				}
			}
		}

		/// <summary>
		/// Deletes the selected rows after confirmation, first from the database via
		/// ParkingRequester and then from the list.
		/// </summary>
		private void menuItemDelete_Click(object sender, EventArgs e)
		{
			int selItemsCount = listView.SelectedItems.Count;

			switch (selItemsCount)
			{
				case 0:
					// With nothing selected, the handler disables the item and does nothing else.
					this.menuItemDelete.Enabled =  false;
					return;
				
				case 1:
				{
					ListViewItem item = listView.SelectedItems[0];
					string carNo = item.Text;

					if(MessageBox.Show(string.Format("Удалить автомобиль {0}?", carNo),
										Alrelin.AppFramework.App.Name, 
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						ParkingRequester.DeleteCar(carNo);
						this.listView.Items.Remove(item);
						CalcItems();
					}
				}
					break;

				default:
					if(MessageBox.Show("Удалить выделенные автомобили из списка парковки?",
										Alrelin.AppFramework.App.Name, 
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						// Above 100 rows, the user is first warned that the deletion may block the
						// program for minutes.
						if(listView.SelectedItems.Count>100)
						{
							MessageBox.Show(@"Удаление большого числа записей из базы данных может занять несколько минут, в течении которых программа может не отвечать на запросы. Пожалуйста, дождитесь окончания операции.",
											Alrelin.AppFramework.App.Name, 
											MessageBoxButtons.OK,
											MessageBoxIcon.Information);
						}
						// Set before rows are removed so that selection changes queued during
						// removal are ignored by SetEventFocus; the finally resets it even if a
						// delete throws.
						_onDelete = true;
						try
						{
							foreach(ListViewItem item in listView.SelectedItems)
							{
								ParkingRequester.DeleteCar(item.Text);
								this.listView.Items.Remove(item);
							}
						}
						finally
						{
							_onDelete = false;
						}
						CalcItems();
					}
					break;
			}
		}

		/// <summary>
		/// Passed to CarNoCorrectionForm to decide whether it may close with newCarNo. If another
		/// row already has that number and its entry time is later, OK deletes the edited row from
		/// the database and the list. Otherwise OK removes the other row from the list. Cancel
		/// returns false so the dialog stays open, and no duplicate returns true.
		/// </summary>
		bool FormMayClose(string newCarNo, ListViewItem item, Form sender)
		{
			newCarNo	=	newCarNo.ToLower();
			// Entry times are parsed back from the displayed text, so the column must hold a
			// parseable date.
			DateTime oldCarDateTime = DateTime.Parse(item.SubItems[indexTime].Text);
			foreach(ListViewItem listItem in this.listView.Items)
			{
				if((listItem.Text == newCarNo) && (listItem != item))
				{
					DateTime existsItemDateTime = DateTime.Parse(listItem.SubItems[indexTime].Text);
					if(existsItemDateTime > oldCarDateTime)
					{
						if(DialogResult.OK == MessageBox.Show(sender, 
															   string.Format("Автомобиль уже присутствует в списке с более поздним временем въезда {0}.\r\nУдалить текущую редактируемую запись?", 
                                                               existsItemDateTime),
																Alrelin.AppFramework.App.Name, 
															   MessageBoxButtons.OKCancel,
															   MessageBoxIcon.Warning))
						{
							// удалить текущую запись и закрыть окно корректировки
							ParkingRequester.DeleteCar(item.Text);
							this.listView.Items.Remove(item);
							CalcItems();
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						//информацию в существующей записи удалить, т.к. время регистрации более раннее
						if(DialogResult.OK == MessageBox.Show(sender,
															  string.Format("Уже существующая запись с более ранним временем въезда {0} будет удалена.\r\n", 
                                                              existsItemDateTime),
															  Alrelin.AppFramework.App.Name, 
															  MessageBoxButtons.OKCancel,
															  MessageBoxIcon.Warning))
						{
							this.listView.Items.Remove(listItem);
							CalcItems();
							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Корректировка введённого номера
		/// </summary>
		private void menuItemEdit_Click(object sender, EventArgs e)
		{

			ListViewItem item;
			try
			{
				item = listView.SelectedItems[0];
			}
			catch(ArgumentOutOfRangeException)
			{
				// ошибка происходит при переключении список -> меню
				return;
			}

			string oldCarNo = item.Text;
			string channelName = item.SubItems[indexChannelName].Text;
			DateTime oldDateTime = DateTime.Parse(item.SubItems[indexTime].Text);
			ulong parkingItemId = ulong.Parse(item.SubItems[indexParkingId].Text);
			ulong drivewayEventId = ulong.Parse(item.SubItems[indexDrivewayEventsId].Text);
			// A parking id of 0 marks a manually added row with no parking record; the item is
			// disabled and the edit is abandoned.
			if (parkingItemId == 0)
			{
				menuItemEdit.Enabled = false;
				// нельзя редактировать номер, т.к. записи об автомобиле нет ни в базе парковки
				return;
			}

			CarNoCorrectionForm.FormMayClose formClose = new CarNoCorrectionForm.FormMayClose(FormMayClose);

			// The stored direction is shown in the dialog and compared after it closes, so
			// changing only the direction also counts as an edit.
			int direction = ParkingRequester.GetDirection(parkingItemId);
			using(CarNoCorrectionForm formCorrection = new CarNoCorrectionForm(oldCarNo, direction, item, formClose))
			{
				if(DialogResult.OK == formCorrection.ShowDialog())
				{
					String correctCarNo = formCorrection.CarNo;
					correctCarNo = correctCarNo.ToLower();
					// The number comparison ignores case, because the new number is lowercased and
					// compared with the lowercased old one.
					if ((correctCarNo != oldCarNo.ToLower()) || direction != formCorrection.CarDirection)
					{
						if(CarOwnersRequester.IsCarNoExists(correctCarNo))
						{
							item.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
						}
						else
						{
							item.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddColor);
						}

						item.Text = correctCarNo;

						int updatedDirection = formCorrection.CarDirection;
						// Renames the parking record; the alert history record is updated only
						// when the row has a driveway event id.
						ParkingRequester.Rename(parkingItemId, correctCarNo,updatedDirection);	// подменяем номер в парковку
						if(drivewayEventId != 0)
						{
							AlertDispather.Instance.UpdateCarNo(drivewayEventId, correctCarNo, updatedDirection, false);
						}
						//время и пользователь
						item.SubItems[indexCorrectionTime].Text = System.DateTime.Now.ToString();
						item.SubItems[indexCorrectionUser].Text = AuthUserHelper.Instance.UserRights.Name;
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the menu states each time the menu opens. With one row, registration needs a
		/// correct plate and either full rights or the old-car or new-car right matching whether
		/// the plate is registered. Edit and delete need a nonzero parking id and the channel's
		/// rights. With several rows, only delete can be enabled, and only if every row's channel
		/// allows it.
		/// </summary>
		private void contextMenuListView_Popup(object sender, EventArgs e)
		{
			this.menuItemNew.Enabled = AuthUserHelper.Instance.UserRights.ParkingAddCommonEnabled();
			int countSel = listView.SelectedItems.Count;
			switch(countSel)
			{
				case 0:
					this.menuItemDelete.Enabled =  false;
					this.menuItemEdit.Enabled = false;
					this.menuItemReg.Enabled = false;
					labelinfo.Visible = false;
					return;
				
				case 1:
				{
					ListViewItem item = listView.SelectedItems[0];
					string carNo = item.Text;
					int chanellIndex = ChannelsRequester.GetChannelIndex(item.SubItems[indexChannelName].Text);

					if (CarDescription.IsNumberCorrect(carNo))
					{
						if(AuthUserHelper.Instance.UserRights.RegFullAllow)
						{
							this.menuItemReg.Enabled = true;
						}
						else if(AuthUserHelper.Instance.UserRights.RegFullDissallow)
						{
							this.menuItemReg.Enabled = false;
						}
						else
						{
							bool isExists = CarOwnersRequester.IsCarNoExists(carNo);
							this.menuItemReg.Enabled = isExists && AuthUserHelper.Instance.UserRights.RegOldCarAllow ||
								!isExists && AuthUserHelper.Instance.UserRights.RegNewCarAllow;
						}
					}
					else
					{
						this.menuItemReg.Enabled = false;
					}

					bool eventIdIsNull = ulong.Parse(item.SubItems[indexParkingId].Text) == 0;

					if (!eventIdIsNull)
					{
						this.menuItemEdit.Enabled = AuthUserHelper.Instance.UserRights.ParkingEditEnabled(chanellIndex);
						this.menuItemDelete.Enabled = AuthUserHelper.Instance.UserRights.ParkingDeleteEnabled(chanellIndex);
					}
					else
					{
						this.menuItemDelete.Enabled = false;
						this.menuItemEdit.Enabled = false;
					}
					return;
				}

				default:
				{
					bool deleteRigth = true;
					foreach(ListViewItem item in listView.SelectedItems)
					{
						int chanellIndex = ChannelsRequester.GetChannelIndex(item.SubItems[indexChannelName].Text);
						if(!AuthUserHelper.Instance.UserRights.ParkingDeleteEnabled(chanellIndex))
						{
							deleteRigth = false;
							break;
						}
					}
					this.menuItemDelete.Enabled = deleteRigth;
					this.menuItemEdit.Enabled = false;
					this.menuItemReg.Enabled = false;
					labelinfo.Visible = false;
					return;
				}
			}
		}

		/// <summary>
		/// Removes the sorter so the next column click creates a fresh comparer starting ascending.
		/// </summary>
		public void ClearComparer()
		{
			listView.ListViewItemSorter = null;
		}

		private ListViewItemComparer _comparer = null;

		/// <summary>
		/// Sorts rows by one subitem column, either as text or as a parsed DateTime; the direction
		/// flips when the same column is set twice in a row.
		/// </summary>
		private class ListViewItemComparer : IComparer
		{
			public enum Type
			{
				Time,
				String
			}

			Type type;

			int         col;
			bool		sortAscending;

			public ListViewItemComparer()
			{
				col         = 0;
				type		= Type.String;
				sortAscending = true;
			}

			public int Column
			{
				get {return col;}
				set
				{
					// Setting the current column again toggles the direction, while a new column
					// restarts ascending. For example, column 0 then 0 gives descending, and then
					// 1 gives ascending.
					if(col == value)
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

			public Type SortingType
			{
				get {return type;}
				set {type = value;}
			}

			public int Compare(object x, object y)
			{
				switch(type)
				{
					case ListViewItemComparer.Type.Time:
					{
						DateTime first = DateTime.Parse(((ListViewItem)x).SubItems[col].Text);
						DateTime second = DateTime.Parse(((ListViewItem)y).SubItems[col].Text);
						// Multiplying by -1 reverses the order for descending sorts.
						return (DateTime.Compare(first, second))*(sortAscending?1:-1);
					}

					default:
						return (
							   string.Compare(((ListViewItem)x).SubItems[col].Text, 
											  ((ListViewItem)y).SubItems[col].Text)
							   )*(sortAscending?1:-1);
				}
			}
		}

		private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// The comparer is created on the first click, and again after ClearComparer.
			if (listView.ListViewItemSorter == null)
			{
				_comparer = new ListViewItemComparer();
				listView.ListViewItemSorter = _comparer;
			}

			// Columns 0 and 1 sort as text. Columns 2 and 3 both sort by column 2 as a date, so
			// clicking 2 and then 3 toggles the direction because the comparer sees the same
			// column twice.
			if (e.Column < 2)
			{
				_comparer.Column = e.Column;
				_comparer.SortingType = ListViewItemComparer.Type.String;
			}
			else
			{
				_comparer.Column = 2;
				_comparer.SortingType = ListViewItemComparer.Type.Time;
			}
			listView.Sort();
			// Keeps a single selected row scrolled into view after reordering.
			if (listView.SelectedItems.Count == 1)
			{
				listView.EnsureVisible(listView.SelectedItems[0].Index);
			}
		}

		/// <summary>
		/// Opens the registration form for the selected plate. It starts from the existing owner
		/// record, or from an empty one carrying the number, and passes the current car photo
		/// unless the placeholder is shown.
		/// </summary>
		private void menuItemReg_Click(object sender, EventArgs e)
		{
			string carNo;

			ListViewItem selItem;
			try
			{
				selItem = listView.SelectedItems[0];
			}
			catch(ArgumentOutOfRangeException)
			{
				//ошибка при переключении список -> меню
				menuItemReg.Enabled = false;
				return;
			}
			carNo = selItem.Text;

			if(!CarDescription.IsNumberCorrect(carNo))
			{
				menuItemReg.Enabled = false;
				return;
			}

			AutoOwner owner = RegCarsRequester.GetCarDescriptionEx(carNo);
			if (owner == null)
			{
				owner = AutoOwner.Empty();
				owner.CarNo = carNo;
			}
			Bitmap img = pictureBoxCar.Image == _nonePicBitmap ? null : (Bitmap)pictureBoxCar.Image;

			using(CarNoCorrectForm formReg = new CarNoCorrectForm(owner, img))
			{
				if(DialogResult.OK == formReg.ShowDialog())
				{
					// After a successful registration, unregistered colors move to their
					// registered counterparts and other colors stay.
					if (selItem.BackColor == ColorsRequester.GetColor(ColorEnum.StandartColor))
					{
						selItem.BackColor = ColorsRequester.GetColor(ColorEnum.RegCarColor);
					}
					else if (selItem.BackColor == ColorsRequester.GetColor(ColorEnum.UserAddColor))
					{
						selItem.BackColor = ColorsRequester.GetColor(ColorEnum.UserAddRegCarColor);
					}
					_carnoReg.SetDescription(RegCarsRequester.GetCarDescriptionEx(carNo));
				}
			}
			// Refreshes the label and queues a new SetEventFocus for the selected row.
			this.listView_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// A double-click registers a correctly formed plate when the user's rights allow it for a
		/// new or already registered car. Otherwise it opens the number correction if the row's
		/// channel allows editing.
		/// </summary>
		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (this.listView.SelectedItems.Count != 1)
			{
				return;
			}
			string carNo = this.listView.SelectedItems[0].Text;
			if (CarDescription.IsNumberCorrect(carNo))
			{
				bool bOpenRegisterForm = false;
				if(AuthUserHelper.Instance.UserRights.RegNewCarAllow && AuthUserHelper.Instance.UserRights.RegOldCarAllow)
				{
					bOpenRegisterForm = true;
				}
				else
				{
					bool isCarNoExists	=	CarOwnersRequester.IsCarNoExists(carNo);
					if(isCarNoExists && AuthUserHelper.Instance.UserRights.RegOldCarAllow ||
						!isCarNoExists && AuthUserHelper.Instance.UserRights.RegNewCarAllow)
					{
						bOpenRegisterForm = true;
					}
				}

				if(bOpenRegisterForm)
				{
					menuItemReg_Click(null, null);
				}
			}
			else
			{
				int chanellIndex = ChannelsRequester.GetChannelIndex(this.listView.SelectedItems[0].SubItems[indexChannelName].Text);
				if(AuthUserHelper.Instance.UserRights.ParkingEditEnabled(chanellIndex))
				{
					menuItemEdit_Click(null, null);
				}
			}
		}

		/// <summary>
		/// The form's help button opens the color legend; if the legend reports changes, the list
		/// is reloaded from ParkingRequester and the pictures reset to the placeholder. Marking the
		/// event handled stops default help processing.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			using(LegendListForm legendForm = new LegendListForm(true))
			{
				legendForm.ShowDialog(this);
				// если данные редактировались, обновляем список
				if(legendForm.ChangeExists)
				{
					listView.Items.Clear();

					ListViewItem[] items = ParkingRequester.GetAllCarsInParking();

					if (items != null)
					{
						this.listView.Items.AddRange(items);
					}

					SetNewImages(null, (Bitmap)null);
				}
			}
			hevent.Handled = true;
		}
		#endregion	

	}
}
