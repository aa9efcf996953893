/*
 * Shows a list of parking entries and exits, loaded once in the constructor from ParkingRequester
 * with the given filter, in a ListView whose first two columns are zero-width and hold the entry
 * and exit ids of each row. When the user selects a row, the item goes to ThreaderWorker, whose
 * callback SetEventFocus loads the car and plate images and the owner description. SetNewImages
 * re-posts itself through BeginInvoke when called off the UI thread. Column clicks sort through
 * the nested comparer. The context menu and double-click open number correction or registration,
 * depending on the user's rights.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;

using Alrelin.AppFramework.Core;
using Alrelin.Auto.Controls.CarNoCorrection;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.Extentions.Loging;

namespace Alrelin.Auto.Controls.Lists
{
	public class OutOfParkingForm : System.Windows.Forms.Form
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
        private MenuItem menuItemEdit;
        private MenuItem menuItemReg;
        private Panel panel1;
        private Label labelinfo;
        private CarNoRegControl _carnoReg;
		/// <summary>
		/// Zero-width columns (their widths are set in InitializeComponent) that keep the entry and
		/// exit ids of each row; selection, sorting and menu code read them back with ulong.Parse,
		/// and 0 means that side of the pass has no event.
		/// </summary>
		private ColumnHeader columnHeaderidIn;
		private ColumnHeader columnHeaderOut;
        private PictureBox pictureBoxCarOut;
        private ThreaderWorker _thWorker;

		/// <summary>
		/// Shown instead of a time or duration when the matching id is 0; the comparer checks for
		/// it before parsing, so in ascending order such rows go after dated ones.
		/// </summary>
		private const string EmptyString = "---";
		/// <summary>
		/// These indexes must match both the column order added in InitializeComponent and the
		/// string array order built in ConvertToListViewItems.
		/// </summary>
		private const int indexIdIn = 0;
		private const int indexIdOut = 1;
		private const int indexCarNo = 2;
		private const int indexTimeIn = 3;
		private const int indexTimeOut = 4;
		private const int indexDeltaTime = 5;

        /// <summary>
        /// Placeholder image shared by all instances of the form and loaded only once; SetNewImages
        /// checks it with ReferenceEquals so that it is never disposed along with replaced images.
        /// </summary>
        private static Bitmap _nonePicBitmap;
        private Splitter splitter1;

		public OutOfParkingForm(RequestFilter filter)
		{			
			InitializeComponent();

            pictureBoxCar.BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;
            pictureBoxCarNumber.BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;
            pictureBoxCarOut.BackColor = Alrelin.AppFramework.BaseControls.DefaultColor.Value;

            if (_nonePicBitmap == null)
            {
                _nonePicBitmap = new Bitmap(typeof(FormMain), "nonePic.bmp");                
            }

            ParkingRequester.OutOfParkingList parkingList;
            // If any personal-data field of the filter is set, the list comes from
            // GetParkingListWithPersonalData; otherwise, the plain out-of-parking query is used.
            if (filter.division != null || filter.mark != null || filter.model != null || filter.ownerName != null)
            {
                parkingList = ParkingRequester.GetParkingListWithPersonalData(filter);
            }
            else
            {
                parkingList = ParkingRequester.GetOutOfParkingList(filter);
            }			

			if (parkingList != null)
			{
				ListViewItem[] listViewItems = ConvertToListViewItems(parkingList);
                if (listViewItems != null)
                {
                    listView.Items.AddRange(listViewItems);
                }
			}
            // On the first call every picture box image is still null, so each box gets the
            // placeholder, and the Dispose of the null previous image throws; the empty catch
            // swallows it.
            SetNewImages(null, null, null);
            _carnoReg = new CarNoRegControl();
            _carnoReg.Dock = DockStyle.Fill;
            panel.Controls.Add(_carnoReg);

            // The worker must exist before any selection, because listView_SelectedIndexChanged
            // hands items to it.
            WaitCallback tasker = new WaitCallback(SetEventFocus);
            _thWorker = new ThreaderWorker(tasker);

			// Runs after the rows are added, so the title shows the loaded count.
			CalcItems();

		}

		/// <summary>
		/// Walks the linked list from FirstNode through next and turns each node into a six-string
		/// row. Times are UTC file-time values converted with DateTime.FromFileTimeUtc and
		/// formatted in the current culture. For an empty list, the result is an empty array, not
		/// null.
		/// </summary>
		private ListViewItem[] ConvertToListViewItems(ParkingRequester.OutOfParkingList parkingList)
		{
			ArrayList items = new ArrayList();

			ParkingRequester.OutOfParkingList.OutOfParkingListNode node = parkingList.FirstNode;			

			while (node != null)
			{
				String[] strings = new String[6];

				strings[indexIdIn] = node.idIn.ToString();
				strings[indexIdOut] = node.idOut.ToString();
				strings[indexCarNo] = node.carNo;
				if (node.idIn != 0)
				{
					strings[indexTimeIn] = DateTime.FromFileTimeUtc(node.timeIn).ToString();
				}
				else
				{
					strings[indexTimeIn] = EmptyString;
				}
				if (node.idOut != 0)
				{
					strings[indexTimeOut] = DateTime.FromFileTimeUtc(node.timeOut).ToString();
				}
				else
				{
					strings[indexTimeOut] = EmptyString;
				}

				// A duration is computed only when both sides exist; for example, an entry at
				// 10:00:00 and an exit the next day at 12:30:15 give 1 day, 2 hours, 30 minutes
				// and 15 seconds in the format below.
				if (node.idIn != 0 && node.idOut != 0)
				{
					TimeSpan ts = DateTime.FromFileTimeUtc(node.timeOut) - DateTime.FromFileTimeUtc(node.timeIn);
					string tss = string.Format("{0} д. {1} ч. {2} м. {3} с.", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
					strings[indexDeltaTime] = tss;
				}
				else
				{
					strings[indexDeltaTime] = EmptyString;
				}

				node = node.next;
				items.Add(new ListViewItem(strings));
			}

			return (ListViewItem[])items.ToArray(typeof(ListViewItem));
		}


		/// <summary>
		/// Picks the Russian plural form of the record count for the title: last digit 1 but not 11
		/// gives the singular form (1, 21); last digit 2 to 4 outside 12 to 14 gives the few form
		/// (3, 23); everything else, including 0, 11 and 13, gives the many form.
		/// </summary>
		private void CalcItems()
		{
			int cnt = listView.Items.Count;

			string recordWord;
			int cRem = cnt % 10;
			int cRem2 = cnt % 100;

			if (cRem == 1 && (cRem2 != 11))
			{
				recordWord = "запись";
			}
			else if (cRem > 1 && cRem < 5 && ((cRem2 < 11 || cRem2 > 14)))
			{
				recordWord = "записи";
			}
			else
			{
				recordWord = "записей";
			}
			this.Text = string.Format("Парковка. В списке {0} {1}", cnt, recordWord);
		}

		/// <summary>
		/// Adds the columns in the order idIn, idOut, number, entry time, exit time, duration,
		/// which is the order the index constants rely on; the two id columns get width 0.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(OutOfParkingForm));
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderidIn = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderOut = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuListView = new System.Windows.Forms.ContextMenu();
			this.menuItemEdit = new System.Windows.Forms.MenuItem();
			this.menuItemReg = new System.Windows.Forms.MenuItem();
			this.pictureBoxCar = new System.Windows.Forms.PictureBox();
			this.pictureBoxCarNumber = new System.Windows.Forms.PictureBox();
			this.panel = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelinfo = new System.Windows.Forms.Label();
			this.pictureBoxCarOut = new System.Windows.Forms.PictureBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																												this.columnHeaderidIn,
																												this.columnHeaderOut,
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
			this.listView.Size = new System.Drawing.Size(424, 685);
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeaderidIn
			// 
			this.columnHeaderidIn.Width = 0;
			// 
			// columnHeaderOut
			// 
			this.columnHeaderOut.Width = 0;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Номер";
			this.columnHeader1.Width = 76;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Дата въезда";
			this.columnHeader3.Width = 109;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Дата выезда";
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
																													 this.menuItemReg});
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
			// pictureBoxCar
			// 
			this.pictureBoxCar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxCar.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBoxCar.Location = new System.Drawing.Point(432, 72);
			this.pictureBoxCar.Name = "pictureBoxCar";
			this.pictureBoxCar.Size = new System.Drawing.Size(216, 160);
			this.pictureBoxCar.TabIndex = 1;
			this.pictureBoxCar.TabStop = false;
			// 
			// pictureBoxCarNumber
			// 
			this.pictureBoxCarNumber.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxCarNumber.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBoxCarNumber.Location = new System.Drawing.Point(432, 0);
			this.pictureBoxCarNumber.Name = "pictureBoxCarNumber";
			this.pictureBoxCarNumber.Size = new System.Drawing.Size(216, 72);
			this.pictureBoxCarNumber.TabIndex = 2;
			this.pictureBoxCarNumber.TabStop = false;
			// 
			// panel
			// 
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(432, 392);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(216, 309);
			this.panel.TabIndex = 3;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.listView);
			this.panel1.Controls.Add(this.labelinfo);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(424, 701);
			this.panel1.TabIndex = 4;
			// 
			// labelinfo
			// 
			this.labelinfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelinfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.labelinfo.Location = new System.Drawing.Point(0, 685);
			this.labelinfo.Name = "labelinfo";
			this.labelinfo.Size = new System.Drawing.Size(424, 16);
			this.labelinfo.TabIndex = 0;
			this.labelinfo.Visible = false;
			// 
			// pictureBoxCarOut
			// 
			this.pictureBoxCarOut.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxCarOut.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBoxCarOut.Location = new System.Drawing.Point(432, 232);
			this.pictureBoxCarOut.Name = "pictureBoxCarOut";
			this.pictureBoxCarOut.Size = new System.Drawing.Size(216, 160);
			this.pictureBoxCarOut.TabIndex = 5;
			this.pictureBoxCarOut.TabStop = false;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(424, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 701);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// OutOfParkingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(648, 701);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.pictureBoxCarOut);
			this.Controls.Add(this.pictureBoxCar);
			this.Controls.Add(this.pictureBoxCarNumber);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OutOfParkingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Отчет \"Проезд по парковке\"";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

        /// <summary>
        /// SelectedItems[0] throws ArgumentOutOfRangeException when nothing is selected, for
        /// example while a selection change first clears the old item, and the handler then simply
        /// returns; menuItemReg_Click also calls it with null arguments to reload the current row.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListViewItem lvi;
            try
            {
                lvi = listView.SelectedItems[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }

            _thWorker.DoEvent(lvi);
        }

        /// <summary>
        /// Runs as the ThreaderWorker callback with the selected ListViewItem; any other object is
        /// ignored. It fetches images only for ids that are not zero, then looks up the owner
        /// description by car number.
        /// </summary>
        private void SetEventFocus(object obj)
        {
            ListViewItem lvsub = obj as ListViewItem;
            if (lvsub == null)
            {
                return;
            }

            string carNo = lvsub.SubItems[2].Text;

            Bitmap carImageIn = null;
            Bitmap carNoImageIn = null;
            Bitmap carImageOut = null;
            Bitmap carNoImageOut = null;

			ulong idIn = ulong.Parse(lvsub.SubItems[indexIdIn].Text);
			ulong idOut = ulong.Parse(lvsub.SubItems[indexIdOut].Text);

            if (idIn != 0)
            {
                StoreImagesDispatcher.GetImages(idIn, ref carImageIn, ref carNoImageIn);
            }
            if (idOut != 0)
            {
                StoreImagesDispatcher.GetImages(idOut, ref carImageOut, ref carNoImageOut);
            }

            // Only one plate image is shown: the entry plate is preferred, and an exit plate that
            // is not used is disposed here. If there is no entry plate, the exit plate (possibly
            // null) is shown.
            if (carNoImageIn != null)
            {
                SetNewImages(carImageIn, carNoImageIn, carImageOut);

                if (carNoImageOut != null)
                {
                    carNoImageOut.Dispose();
                    carNoImageOut = null;
                }
            }
            else
            {
                SetNewImages(carImageIn, carNoImageOut, carImageOut);
            }

            AutoOwnerEx carOwner = RegCarsRequester.GetCarDescriptionEx(carNo);
            _carnoReg.SetDescription(carOwner);

        }

        #region Image Delegate
        private delegate void SetImagesCallback(Bitmap carImageIn, Bitmap catNoImageIn, Bitmap carOut);
        /// <summary>
        /// For each of the three boxes, a non-null bitmap is shown stretched and the previous image
        /// is disposed unless it is the shared placeholder. A null bitmap shows the placeholder at
        /// normal size and disposes the previous image, but does nothing if the placeholder is
        /// already shown. Bitmaps passed in thus belong to the boxes until they are replaced.
        /// </summary>
        private void SetNewImages(Bitmap carImage, Bitmap carNoImage, Bitmap carImageOut)
        {
            if (pictureBoxCar.InvokeRequired)
            {
                SetImagesCallback si = new SetImagesCallback(SetNewImages);
                // BeginInvoke returns at once; the same arguments are applied later on the UI
                // thread through this same method.
                BeginInvoke(si, carImage, carNoImage, carImageOut);

            }
            else
            {
                Image pictureIn;
                Image pictureNumber;
                Image pictureOut;

                pictureIn = pictureBoxCar.Image;
                pictureNumber = pictureBoxCarNumber.Image;
                pictureOut = pictureBoxCarOut.Image;
                if (carImage != null)
                {
                    pictureBoxCar.SizeMode = PictureBoxSizeMode.StretchImage;
                    pictureBoxCar.Image = carImage;

                    if (!ReferenceEquals(pictureIn, _nonePicBitmap))
                    {
                        try
                        {
                            pictureIn.Dispose();
                        }
                        catch { }
                    }
                }
                else if (!ReferenceEquals(pictureIn, _nonePicBitmap))
                {
                    pictureBoxCar.SizeMode = PictureBoxSizeMode.Normal;
                    pictureBoxCar.Image = _nonePicBitmap;

                    try
                    {
                        pictureIn.Dispose();
                    }
                    catch { }
                }

                if (carNoImage != null)
                {
                    pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.StretchImage;
                    pictureBoxCarNumber.Image = carNoImage;

                    if (!ReferenceEquals(pictureNumber, _nonePicBitmap))
                    {
                        try
                        {
                            pictureNumber.Dispose();
                        }
                        catch { }
                    }
                }
                else if (!ReferenceEquals(pictureNumber, _nonePicBitmap))
                {
                    pictureBoxCarNumber.SizeMode = PictureBoxSizeMode.Normal;
                    pictureBoxCarNumber.Image = _nonePicBitmap;

                    try
                    {
                        pictureNumber.Dispose();
                    }
                    catch { }
                }

                if (carImageOut != null)
                {
                    pictureBoxCarOut.SizeMode = PictureBoxSizeMode.StretchImage;
                    pictureBoxCarOut.Image = carImageOut;

                    if (!ReferenceEquals(pictureOut, _nonePicBitmap))
                    {
                        try
                        {
                            pictureOut.Dispose();
                        }
                        catch { }
                    }
                }
                else if (!ReferenceEquals(pictureOut, _nonePicBitmap))
                {
                    pictureBoxCarOut.SizeMode = PictureBoxSizeMode.Normal;
                    pictureBoxCarOut.Image = _nonePicBitmap;

                    try
                    {
                        pictureOut.Dispose();
                    }
                    catch { }
                }
                
            }
        } 
        #endregion

        #region Comparer
        /// <summary>
        /// Sorts ListView rows by one column, using a per-type parse; the form keeps one instance
        /// as ListViewItemSorter and updates its column and type on each header click.
        /// </summary>
        private class ListViewItemComparer : IComparer
        {
            public enum Type
            {
                Time,
                TimeSpan,
                String,
				Ulong
            }

            private Type type;

            private int col;
            private bool sortAscending;

            public ListViewItemComparer()
            {
                col = 0;
                type = Type.String;
                sortAscending = true;
            }


            /// <summary>
            /// Setting the column that is already sorted flips the direction; setting a different
            /// column resets to ascending. For example, clicking column 3, then 3, then 4 gives
            /// ascending, descending, ascending.
            /// </summary>
            public int Column
            {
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
                get
                {
                    return col;
                }
            }

            public Type SortingType
            {
                set
                {
                    type = value;
                }
                get
                {
                    return type;
                }
            }

            #region IComparer Members

            public int Compare(object x, object y)
            {
                int result = 0;

                switch (type)
                {
					#region Ulong
					// Compares the hidden id columns as numbers, so that id 100 sorts after id 9,
					// which text comparison would not do.
					case Type.Ulong:
					{
						ulong xValue = ulong.Parse(((ListViewItem)x).SubItems[col].Text);
						ulong yValue = ulong.Parse(((ListViewItem)y).SubItems[col].Text);
						result = (xValue > yValue) ? 1 : -1;
						break;
					}
					#endregion

					#region TimeAndTimeSpan
                    case Type.Time:
					case Type.TimeSpan:
                    {
                        try
                        {

                            // The empty-marker checks run before parsing, so rows with no time
                            // never reach DateTime.Parse.
                            if (((ListViewItem)x).SubItems[col].Text == EmptyString)
                            {
                                result = 1;
                            }
                            else if (((ListViewItem)y).SubItems[col].Text == EmptyString)
                            {
                                result = -1;
                            }
							else if (type == Type.Time)
							{
								// Parses text that was written with DateTime.ToString in the
								// current culture, so the parse matches the displayed format.
								DateTime xValue = DateTime.Parse(((ListViewItem)x).SubItems[col].Text);
								DateTime yValue = DateTime.Parse(((ListViewItem)y).SubItems[col].Text);
                            
								result = DateTime.Compare(xValue, yValue);
							}
							else
							{
								// The duration text does not sort correctly as a string ("10 days"
								// would come before "2 days"), so the span is computed again from
								// the entry and exit columns two and one places to the left; with
								// col = indexDeltaTime (5), these are columns 3 and 4.
								DateTime xIn = DateTime.Parse(((ListViewItem)x).SubItems[col-2].Text);
								DateTime xOut = DateTime.Parse(((ListViewItem)x).SubItems[col-1].Text);

								DateTime yIn = DateTime.Parse(((ListViewItem)y).SubItems[col-2].Text);
								DateTime yOut = DateTime.Parse(((ListViewItem)y).SubItems[col-1].Text);

								TimeSpan xTime = xOut - xIn;
								TimeSpan yTime = yOut - yIn;

								result = TimeSpan.Compare(xTime, yTime);
							}
                        }
						catch (Exception ex)
						{
							// If parsing fails, the error is logged and the cell texts are
							// compared as strings instead.
							Log.AddLog(ex);
							result = string.Compare(
								((ListViewItem)x).SubItems[col].Text, 
								((ListViewItem)y).SubItems[col].Text);
						}
                                    
                        break;
                    }
					#endregion

					#region String
                    case Type.String:
                    default:
                    {
                        result = string.Compare(
                                ((ListViewItem)x).SubItems[col].Text, 
                                ((ListViewItem)y).SubItems[col].Text);

                        break;

                    }
					#endregion
                }

                // The direction is applied last, so every type case can return an ascending
                // result.
                return (sortAscending) ? result : result * -1;
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// With the sorter removed, the next header click creates a fresh comparer that starts at
        /// ascending.
        /// </summary>
        public void ClearComparer()
        {
            listView.ListViewItemSorter = null;
        }

        private ListViewItemComparer _comparer;
        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {

            // A comparer is created only when no sorter is set (first click or after
            // ClearComparer); otherwise _comparer is reused so that its direction toggling keeps
            // working.
            if (listView.ListViewItemSorter == null)
            {
                _comparer = new ListViewItemComparer();
                listView.ListViewItemSorter = _comparer;
            }

            _comparer.Column = e.Column;

            // Entry and exit times fall to the default and sort as Time.
            switch (e.Column)
            {
				case indexIdIn:
				case indexIdOut:
					_comparer.SortingType = ListViewItemComparer.Type.Ulong;
					break;
                case indexCarNo:
                    _comparer.SortingType = ListViewItemComparer.Type.String;
                    break;
                case indexDeltaTime:
                    _comparer.SortingType = ListViewItemComparer.Type.TimeSpan;
                    break;
                default:
                    _comparer.SortingType = ListViewItemComparer.Type.Time;
                    break;
            }

            listView.Sort();

            // After sorting, a single selected row is scrolled back into view.
            if (listView.SelectedItems.Count == 1)
            {
                listView.EnsureVisible(listView.SelectedItems[0].Index);
            }

        }

        /// <summary>
        /// Opens the number correction dialog for the selected row. The current direction is looked
        /// up by the entry id, or by the exit id when there is no entry. If the number (compared
        /// case-insensitively) or the direction changed, the row text is updated and an update is
        /// sent for each id that is not zero.
        /// </summary>
        private void menuItemEdit_Click(object sender, EventArgs e)
        {
            ListViewItem lvsub;
            try
            {
                lvsub = listView.SelectedItems[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }

			string carNoOld = lvsub.SubItems[indexCarNo].Text;
			ulong idIn = ulong.Parse(lvsub.SubItems[indexIdIn].Text);
			ulong idOut = ulong.Parse(lvsub.SubItems[indexIdOut].Text);

			int dir = CarsRequester.GetDirection(((idIn == 0) ? idOut : idIn));
            using (CarNoCorrectionForm f = new CarNoCorrectionForm(carNoOld, dir))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // The new number is lower-cased before the comparison and is also stored
                    // lower-cased in the list.
                    string carNoNew = f.CarNo.ToLower();

                    if ( carNoNew != carNoOld.ToLower() || dir != f.CarDirection )
                    {
                        lvsub.SubItems[indexCarNo].Text = carNoNew;

                        int newDir = f.CarDirection;

                        if (idIn != 0)
                        {
                            AlertDispather.Instance.UpdateCarNo(idIn, carNoNew, newDir, true);
                        }

                        if (idOut != 0)
                        {
                            AlertDispather.Instance.UpdateCarNo(idOut, carNoNew, newDir, true);
                        }
                    }
                    
                }
            }

        }

        /// <summary>
        /// Sets the enabled state of both menu items for the selection. Registration needs exactly
        /// one row with a valid number, and then depends on the full-allow right, the full-disallow
        /// right, or whether the number is already registered together with the matching old-car or
        /// new-car right. Editing is allowed only for a row with just one side and a known channel
        /// that the user may edit.
        /// </summary>
        private void contextMenuListView_Popup(object sender, EventArgs e)
        {
			int count = listView.SelectedItems.Count;

            if (count == 0 || count > 1)
            {
                menuItemEdit.Enabled = false;
                menuItemReg.Enabled = false;
                return;
            }

            ListViewItem lvsub = listView.SelectedItems[0];

            string carNo = lvsub.SubItems[indexCarNo].Text;

            if (CarDescription.IsNumberCorrect(carNo))
            {
                if (AuthUserHelper.Instance.UserRights.RegFullAllow)
                {
                    menuItemReg.Enabled = true;
                }
                else if (AuthUserHelper.Instance.UserRights.RegFullDissallow)
                {
                    menuItemReg.Enabled = false;
                }
                else
                {
                    bool exists = CarOwnersRequester.IsCarNoExists(carNo);

                    menuItemReg.Enabled = ((exists && AuthUserHelper.Instance.UserRights.RegOldCarAllow) ||
                        (!exists && AuthUserHelper.Instance.UserRights.RegNewCarAllow));
                }
            }
            else
            {
                menuItemReg.Enabled = false;
            }

			ulong idIn = ulong.Parse(lvsub.SubItems[indexIdIn].Text);
			ulong idOut = ulong.Parse(lvsub.SubItems[indexIdOut].Text);

			// A row with both entry and exit cannot be edited from here.
			if (idIn != 0 && idOut != 0)
			{
				menuItemEdit.Enabled = false;
				return;
			}

			if (idIn == 0)
			{
				idIn = idOut;
			}

            int channelIndex = CarsRequester.GetChannelIndex(idIn);
            menuItemEdit.Enabled = (channelIndex != -1) &&
                AuthUserHelper.Instance.UserRights.RequestEditEnabld(channelIndex);            
        }

        /// <summary>
        /// Registers or updates the owner of the selected number, starting from an empty owner
        /// carrying the number when none exists. The entry car image is passed to the dialog, or
        /// the exit image when the entry box shows the placeholder, or null when both do.
        /// </summary>
        private void menuItemReg_Click(object sender, EventArgs e)
        {
            string carNo;
            ListViewItem lvsub;
            try
            {
                lvsub = listView.SelectedItems[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                menuItemReg.Enabled = false;
                return;
            }
            carNo = lvsub.SubItems[indexCarNo].Text;

            if (!CarDescription.IsNumberCorrect(carNo))
            {
                menuItemReg.Enabled = false;
                return;
            }

            AutoOwner carOwner = RegCarsRequester.GetCarDescriptionEx(carNo);
            if (carOwner == null)
            {
                carOwner = AutoOwner.Empty();
                carOwner.CarNo = carNo;
            }

            Bitmap image = null;
            if (!ReferenceEquals(pictureBoxCar.Image, _nonePicBitmap))
            {
                image = (Bitmap)pictureBoxCar.Image;

            }
            else if (!ReferenceEquals(pictureBoxCarOut.Image, _nonePicBitmap))
            {
                image = (Bitmap)pictureBoxCarOut.Image;
            }

            using (CarNoCorrectForm f = new CarNoCorrectForm(carOwner, image))
            {
                if (DialogResult.OK == f.ShowDialog())
                {
                    _carnoReg.SetDescription(RegCarsRequester.GetCarDescriptionEx(carNo));
                }
            }
            // Selection is re-run afterwards so that the images and owner panel are reloaded
            // through the worker.
            listView_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Double-click registers a valid number when the user may register it: both new-car and
        /// old-car rights skip the lookup, otherwise the right must match whether the number
        /// exists. An invalid number opens editing instead, after the popup handler has computed
        /// whether editing is allowed for this row.
        /// </summary>
        private void listView_DoubleClick(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count != 1)
            {
                return;
            }

            string carNo = listView.SelectedItems[0].SubItems[2].Text;

            if (CarDescription.IsNumberCorrect(carNo))
            {
                bool isTrusee = false;
                if (AuthUserHelper.Instance.UserRights.RegNewCarAllow && AuthUserHelper.Instance.UserRights.RegOldCarAllow)
                {
                    isTrusee = true;
                }
                else
                {
                    bool exists = CarOwnersRequester.IsCarNoExists(carNo);

                    if ((exists && AuthUserHelper.Instance.UserRights.RegOldCarAllow) ||
                        (!exists && AuthUserHelper.Instance.UserRights.RegNewCarAllow))
                    {
                        isTrusee = true;
                    }
                }

                if (isTrusee)
                {
                    menuItemReg_Click(null, null);
                }
            }
            else
            {
                contextMenuListView_Popup(null, null);
                if (menuItemEdit.Enabled)
                {
                    menuItemEdit_Click(null, null);
                }
            }
        }
    }
}
