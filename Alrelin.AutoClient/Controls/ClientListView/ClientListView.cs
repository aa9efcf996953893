/*
 * Wraps two WinForms list views that share one icon list and one context menu. One is a realtime
 * list of car passage events. The other is an archive list that shows query results either as
 * event rows from a DataTable or as parking stays from an OutOfParkingList. The realtime list
 * keeps confirmed entries at its top, counted by _realAddedCount, with temporary entries after
 * them: AddCarToEnd places temporary entries, DeleteExtraRowsAndInsertDecription replaces them
 * with a confirmed one, and RenameCar, SetEditedEvent and ClearNamed change rows later. Public
 * methods that touch the lists re-invoke themselves on the realtime list's UI thread when called
 * from another thread, and selections, keys, double clicks and menu choices become AutoEvent
 * values raised through events. Each column layout fixes the subitem positions held in the index
 * fields, so any change to a column rebuild must be matched in the code that fills rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework.Utils;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using static Alrelin.BL.BD.Requests.ParkingRequester;
using Alrelin.AutoClient.EventTableView;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.Net;
using Alrelin.AutoClient.Options;

namespace Alrelin.AutoClient.Controls.ClientListView
{
    /// <summary>
    /// Not a control itself: the host places RealtimeView or ArchView into its layout, and reading
    /// those properties also updates the focus flags that SetTime and the context menu depend on.
    /// </summary>
    public class ClientListView
    {
		#region Поля

		/// <summary>
		/// Shared by both lists; its items are enabled for the current selection in
		/// contextMenu_Popup and act on the event captured there in _popupItem.
		/// </summary>
		private ContextMenu contextMenu;
		private MenuItem menuItemSaveScr;
		private MenuItem menuItemRemoteEdit;
		private MenuItem menuItemRemoteReg;

		/// <summary>
		/// Realtime list: item Name holds the event id, Tag holds whether the entry is temporary.
		/// </summary>
		private ListViewRealtime _listView;
        /// <summary>
        /// Archive list: the event id lives in a column-less subitem at indexIdArch, or in the item
        /// text in parking mode.
        /// </summary>
        private ListViewSorting _archListView;
        /// <summary>
        /// Number of confirmed entries at the top of the realtime list. Indexes below it are
        /// confirmed and indexes from it to the end are temporary entries from AddCarToEnd, so
        /// every insertion or removal in either region must keep this count in step.
        /// </summary>
        public int _realAddedCount;
        /// <summary>
        /// Cap on the realtime list length; AddCarToEnd drops item 0 once the count reaches it.
        /// </summary>
        const int _maxListSize = 300;

        /// <summary>
        /// Snapshot of the realtime column options taken by ClearTableAndSetType(false).
        /// ConvertDescriptionToListItem adds optional cells from the same snapshot, so cells match
        /// columns because the snapshot is only replaced together with a column rebuild.
        /// </summary>
        private RealTimeViewTableOptionsStorage _realtimeViewOptions;

		/// <summary>
		/// Rights set by SetMayRemoteEdit and checked each time the context menu opens.
		/// </summary>
		private bool _mayRemoteEdit;
		private bool _mayRemoteReg;

        #endregion

        #region Методы

        public ClientListView()
        {
            //Инициализация компонентов
            string resourcePath = "Alrelin.AutoClient.Controls.ClientListView.";
            // Bitmaps are read as manifest resources named by the namespace-style prefix plus the
            // file name.
            Assembly assembly = Assembly.GetExecutingAssembly();

            //Инициализация списка иконок для доступов в листвью
            Stream imageStream1 = assembly.GetManifestResourceStream(resourcePath + "_allowed.bmp");
            Stream imageStream2 = assembly.GetManifestResourceStream(resourcePath + "_forbidden.bmp");
            Stream imageStream3 = assembly.GetManifestResourceStream(resourcePath + "_neverMind.bmp");
            Stream imageStream4 = assembly.GetManifestResourceStream(resourcePath + "_unknown.bmp");
            // The order of adding fixes the icon indexes: 0 for _allowed, 1 for _forbidden, 2 for
            // _neverMind, 3 for _unknown. The access mappings in the fill methods and in
            // ConvertDescriptionToListItem rely on these numbers.
            ImageList images = new ImageList();
            images.Images.Add(Image.FromStream(imageStream1));
            images.Images.Add(Image.FromStream(imageStream2));
            images.Images.Add(Image.FromStream(imageStream3));
            images.Images.Add(Image.FromStream(imageStream4));

			contextMenu = new ContextMenu();

			menuItemSaveScr = new MenuItem();
			menuItemRemoteEdit = new MenuItem();
			menuItemRemoteReg = new MenuItem();
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItemRemoteReg,
				this.menuItemRemoteEdit,
				this.menuItemSaveScr});
			// 
			// menuItemRemoteReg
			// 
			this.menuItemRemoteReg.Index = 0;
			this.menuItemRemoteReg.Text = "Регистрировать номер";
			// All three items start disabled; contextMenu_Popup decides their state every time the
			// menu opens.
			this.menuItemRemoteReg.Enabled = false;
			// 
			// menuItemRemoteEdit
			// 
			this.menuItemRemoteEdit.Index = 1;
			this.menuItemRemoteEdit.Text = "Редактировать событие";
			this.menuItemRemoteEdit.Enabled = false;
			// 
			// menuItemSaveScr
			// 
			this.menuItemSaveScr.Index = 2;
			this.menuItemSaveScr.Text = "Сохранить снимок";
			this.menuItemSaveScr.Enabled = false;

			// Popup fires before the menu shows, so the items are evaluated against the row
			// selected at that moment.
			contextMenu.Popup += new EventHandler(contextMenu_Popup);
			this.menuItemRemoteReg.Click += new EventHandler(this.menuItemRemoteReg_Click);
			this.menuItemRemoteEdit.Click += new EventHandler(this.menuItemRemoteEdit_Click);
			this.menuItemSaveScr.Click += new EventHandler(this.menuItemSaveScr_Click);

			//Инициализация полей
			this._listView = new Alrelin.AutoClient.Controls.ClientListView.ListViewRealtime();
            this._listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listView.FullRowSelect = true;
            this._listView.GridLines = true;
            this._listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._listView.HideSelection = false;
            this._listView.MultiSelect = false;
            this._listView.Name = "listView";
            this._listView.Size = new System.Drawing.Size(296, 314);
            // Both lists share this ImageList and the context menu, so icon indexes and menu
            // actions mean the same for realtime and archive rows.
            this._listView.SmallImageList = images;
            this._listView.View = System.Windows.Forms.View.Details;
			this._listView.ContextMenu = contextMenu;
			this._archListView = new Alrelin.AutoClient.Controls.ClientListView.ListViewSorting();
            this._archListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._archListView.FullRowSelect = true;
            this._archListView.GridLines = true;
            this._archListView.HideSelection = false;
            this._archListView.MultiSelect = false;
            this._archListView.Name = "archListView";
            this._archListView.Size = new System.Drawing.Size(296, 314);
            this._archListView.SmallImageList = images;
            this._archListView.View = System.Windows.Forms.View.Details;
			this._archListView.ContextMenu = contextMenu;

            // Realtime selection feeds EventOnFocus and the V key feeds EventPrinted; archive
            // double click, Enter and Space feed EnterEvent.
            this._listView.SelectedIndexChanged += new EventHandler(_listView_SelectedIndexChanged);
            this._listView.KeyDown += new KeyEventHandler(_listView_KeyDown);
            
            this._archListView.DoubleClick += new EventHandler(_arch_DoubleClick);
            this._archListView.SelectedIndexChanged += new EventHandler(_arch_SelectedIndexChanged);
            this._archListView.KeyDown += new KeyEventHandler(_archListView_KeyDown);
            
            // Builds the initial archive columns and then the realtime columns; the realtime call
            // reads ProjectOptions, so those options must be available when this object is
            // constructed.
            ClearTableAndSetType(true);
            ClearTableAndSetType(false);
        }

        /// <summary>
        /// Which list the host showed last, set by the RealtimeView and ArchView getters. Both stay
        /// false until one getter is read, so the first read moves no selection.
        /// </summary>
        private bool _archInFocus;
        private bool _realtimeInFocus;

        public bool DoNotHighlightFocusElement
        {
            get
            {
                // Passed straight to the realtime list; ClearTableAndSetType(false) overwrites it
                // with the NeedColor option.
                return _listView.DoNotHighlightFocusElement;
            }
            set
            {
                _listView.DoNotHighlightFocusElement = value;
            }
        }

        /// <summary>
        /// Takes effect the next time the context menu opens.
        /// </summary>
        public void SetMayRemoteEdit(bool mayEdit, bool mayReg)
        {
            _mayRemoteEdit = mayEdit;
            _mayRemoteReg = mayReg;
        }

		public Control RealtimeView
        {
            get
            {
                // Reading this property is how the host switches to the realtime list: coming from
                // the archive it selects the last realtime item, and it turns archive header
                // sorting back on after SetTime turned it off.
                if (_archInFocus) SetFocusToEnd(false);
                _archInFocus = false;
                _realtimeInFocus = true;
                _archListView.IgnoreSorting = false;
                return _listView;
            }
        }

        public Control ArchView
        {
            get
            {
                // Coming from the realtime list, selects and scrolls to the last archive row.
                if ( _realtimeInFocus ) SetFocusToEnd(true) ;
                _archInFocus = true;
                _realtimeInFocus = false;
                return _archListView;
            }
        }
        public int LinesCountInArchList
        {
            get
            {
                return _archListView.Items.Count;
            }
        }
        public int LinesCountInRtList
        {
            get
            {
                return _listView.Items.Count;
            }
        }

        public bool Enabled
        {
            get
            {
                // Reports true when either list is enabled; the setter always changes both
                // together.
                return _listView.Enabled || _archListView.Enabled;
            }
            set
            {
                _listView.Enabled = value;
                _archListView.Enabled = value;
            }
        }

        /// <summary>
        /// Raised with the total width of the visible columns after every column rebuild, for
        /// example 400 for the plain archive layout.
        /// </summary>
        public delegate void ListWidthChangedHandler(int width);
		public event ListWidthChangedHandler ListWidthChanged;

        /// <summary>
        /// Set by FillListByParkingList and cleared by the other archive fills and by Clear;
        /// RenameCar leaves the archive alone while it is set.
        /// </summary>
        public bool IsArchListInParkingMode { get { return _archListView.ParkingMode; } }

        /// <summary>
        /// These texts serve both as DataTable column names looked up in
        /// CreateTableWithPersonalData and as header texts. SetColumnIndexes matches the same words
        /// as literals, so a change here must be made there too.
        /// </summary>
        private static readonly string OWNER_COLUMN_NAME = "Владелец";
        private static readonly string MODEL_COLUMN_NAME = "Модель";
        private static readonly string MARK_COLUMN_NAME    = "Марка";
        private static readonly string DIRECTION_COLUMN_NAME = "Направление";
        private static readonly string GROUP_COLUMN_NAME = "Группа";

		/// <summary>
		/// Subitem index of the event id in archive rows. It equals the number of columns, so the
		/// id sits in a subitem without a column and stays hidden, and the direction is always at
		/// indexIdArch - 1. FillListByParkingList sets it to 0 because parking rows keep the id in
		/// the item text.
		/// </summary>
		private int indexIdArch = -1;
		private int indexIdRealtime1 = -1;
        /// <summary>
        /// Fixed subitem positions shared by both lists; the realtime layout keeps them fixed by
        /// always adding its first five columns, with zero width when hidden.
        /// </summary>
        private const int indexCarNo = 1;
        /// <summary>
        /// Reset from the realtime headers by SetColumnIndexes; the realtime layout always has a
        /// channel header at position 3.
        /// </summary>
        private int indexChannelName = 3;
        private int indexRtDirection = 4;
        private const int indexTime = 2;
        /// <summary>
        /// Used when the cell at indexTime holds EmptyTimeStr: in a parking row without an entry
        /// time, the exit time at this index supplies the time instead.
        /// </summary>
        private const int indexTimeAlternative = 3;
        /// <summary>
        /// These and indexDirection and indexGroup are found by header text in SetColumnIndexes and
        /// are -1 when the realtime list lacks that column; writes through -1 throw and are
        /// swallowed by the try blocks around them.
        /// </summary>
        private int indexOwnerName;
        private int indexMark;
        private int indexModel;
        private int indexDirection;
        private int indexGroup;

        /// <summary>
        /// Must equal the placeholder that FillListByParkingList writes into empty time cells,
        /// since GetSelectedEvent and SetTime compare against it.
        /// </summary>
        public const string EmptyTimeStr = "-";
        private const string EmptyString = "-";
        /// <summary>
        /// Colours with HSL brightness below this get white text. Navy (0, 0, 128) gives about 0.25
        /// and is dark; yellow (255, 255, 0) gives exactly 0.5 and keeps black text.
        /// </summary>
        private const float BrightnessThreshold = 0.5f;

        /// <summary>
        /// RenameColor marks rows changed by RenameCar; CorrectionColor marks the car number of
        /// temporary realtime entries.
        /// </summary>
        public static readonly Color RenameColor = Color.LightBlue;
        public static readonly Color CorrectionColor = Color.LightGreen;

        /// <summary>
        /// Builds the archive layout for a table named TableWithPersonalData: four fixed columns,
        /// then owner, group, mark and model only when the table has them, then direction. With all
        /// four optional columns present the list has 9 columns, indexIdArch becomes 9 and the
        /// reported width is 400 + 80 + 80 + 60 + 60 = 680.
        /// </summary>
        private void CreateTableWithPersonalData(DataTable t)
        {
            ListView arch = _archListView;
            arch.Clear();
            // Event mode, so RenameCar searches these rows and GetSelectedEvent reads the
            // direction before the id.
            _archListView.ParkingMode = false;
            int listWidth = 400;
            int columnsCount = 4;
            arch.Columns.Add("", 20, HorizontalAlignment.Left);
            arch.Columns.Add("Номер", 77, HorizontalAlignment.Left);
            arch.Columns.Add("Время", 120, HorizontalAlignment.Left);
            arch.Columns.Add("Канал", 80, HorizontalAlignment.Left);

            if (t.Columns[OWNER_COLUMN_NAME] != null)
            {
                arch.Columns.Add(OWNER_COLUMN_NAME, 80, HorizontalAlignment.Left);
                listWidth += 80;
                columnsCount++;
            }
            if (t.Columns[GROUP_COLUMN_NAME] != null)
            {
                arch.Columns.Add(GROUP_COLUMN_NAME, 80, HorizontalAlignment.Left);
                listWidth += 80;
                columnsCount++;
            }
            if (t.Columns[MARK_COLUMN_NAME] != null)
            {
                arch.Columns.Add(MARK_COLUMN_NAME, 60, HorizontalAlignment.Left);
                listWidth += 60;
                columnsCount++;
            }
            if (t.Columns[MODEL_COLUMN_NAME] != null)
            {
                arch.Columns.Add(MODEL_COLUMN_NAME, 60, HorizontalAlignment.Left);
                listWidth += 60;
                columnsCount++;
            }

            arch.Columns.Add(DIRECTION_COLUMN_NAME, 80, HorizontalAlignment.Left);
            columnsCount++;

            indexIdArch = columnsCount;
            // The width is reported before rows are checked, so an empty result still resizes the
            // host.
            if (ListWidthChanged != null) ListWidthChanged(listWidth);
            int len = t.Rows.Count;
            if (len == 0) return;
            ListViewItem[] items = new ListViewItem[len];

            for (int i = 0; i < len; i++)
            {
                items[i] = new ListViewItem();
                // Subitem 0 is the icon column's empty text; car number, time and channel come
                // from table columns 1 to 3 by position.
                items[i].SubItems.Add(t.Rows[i][1].ToString());
                items[i].SubItems.Add(t.Rows[i][2].ToString());
                items[i].SubItems.Add(t.Rows[i][3].ToString());

                if (t.Columns[OWNER_COLUMN_NAME] != null)
                {
                    items[i].SubItems.Add(t.Rows[i][OWNER_COLUMN_NAME].ToString());
                }
                if (t.Columns[GROUP_COLUMN_NAME] != null)
                {
                    items[i].SubItems.Add(t.Rows[i][GROUP_COLUMN_NAME].ToString());
                }
                if (t.Columns[MARK_COLUMN_NAME] != null)
                {
                    items[i].SubItems.Add(t.Rows[i][MARK_COLUMN_NAME].ToString());
                }
                if (t.Columns[MODEL_COLUMN_NAME] != null)
                {
                    items[i].SubItems.Add(t.Rows[i][MODEL_COLUMN_NAME].ToString());
                }

                // Access code in column 4: "Y" picks icon 0, "N" icon 1, "I" icon 2, any other
                // value, including an empty one, icon 3.
                switch (t.Rows[i][4].ToString())
                {
                    case "Y":
                        items[i].ImageIndex = 0;
                        break;
                    case "N":
                        items[i].ImageIndex = 1;
                        break;
                    case "I":
                        items[i].ImageIndex = 2;
                        break;
                    default:
                        items[i].ImageIndex = 3;
                        break;
                }
                // Direction is read by column name and placed after the optional cells, then the
                // id from column 0 becomes the last, column-less subitem that indexIdArch points
                // to and that RenameCar reads as the last subitem.
                items[i].SubItems.Add(t.Rows[i][DIRECTION_COLUMN_NAME].ToString());
                items[i].SubItems.Add(t.Rows[i][0].ToString());
            }
            arch.Items.AddRange(items);
            
        }

        private delegate void ClearTableAndSetTypeHandler(bool arch);
        /// <summary>
        /// Rebuilds the columns of one list and clears its rows: true gives the plain archive
        /// layout, false the realtime layout from the current ProjectOptions.
        /// </summary>
        public void ClearTableAndSetType(bool arch)
        {
            if (_listView.InvokeRequired)
            {
                ClearTableAndSetTypeHandler del = new ClearTableAndSetTypeHandler(this.ClearTableAndSetType);
                // Control.Invoke runs the call on the list's thread and waits for it, so the
                // caller resumes only after the columns are rebuilt.
                _listView.Invoke(del, new object[] { arch });
                return;
            }

            if (arch)
            {
                ListView arch1 = _archListView;
                _archListView.ParkingMode = false;
                arch1.Clear();
                arch1.Columns.Add("", 20, HorizontalAlignment.Left);
                arch1.Columns.Add("Номер", 77, HorizontalAlignment.Left);
                arch1.Columns.Add("Время", 120, HorizontalAlignment.Left);
                arch1.Columns.Add("Канал", 80, HorizontalAlignment.Left);
                arch1.Columns.Add("Направление", 80, HorizontalAlignment.Left);
                // Five columns, so archive rows filled for this layout keep the id at subitem 5
                // and the direction at 4.
                indexIdArch = arch1.Columns.Count;
                if (ListWidthChanged != null) ListWidthChanged(400);
                return;
            }
            // Options are read fresh here, and ConvertDescriptionToListItem uses this same object,
            // so later realtime rows follow the columns built below.
            _realtimeViewOptions = ProjectOptions.Instance.RealTimeTableColumnsViewOptions.Value;
            _listView.DoNotHighlightFocusElement = _realtimeViewOptions.NeedColor;
            ListView rt = _listView;
            // Every row is removed by Clear below, so no confirmed entries remain.
            _realAddedCount = 0;
            rt.Clear();

            int listWidth = 0; 
            // The first five columns are always added, with width zero when switched off, so car
            // number, time, channel and direction stay at subitems 1 to 4 for IsCurrentItem,
            // AddCarToEnd, GetSelectedEvent and RenameCar; hidden columns add nothing to the
            // width.
            if (_realtimeViewOptions.Allow)
            {
                listWidth += 20;
                rt.Columns.Add("", 20, HorizontalAlignment.Left);
            }
            else
            {
                rt.Columns.Add("", 0, HorizontalAlignment.Left);
            }

            if (_realtimeViewOptions.CarNo)
            {
                listWidth += 77;
                rt.Columns.Add("Номер", 77, HorizontalAlignment.Left);
            }
            else
            {
                rt.Columns.Add("Номер", 0, HorizontalAlignment.Left);
            }


            if (_realtimeViewOptions.Time)
            {
                listWidth += 120;
                rt.Columns.Add("Время", 120, HorizontalAlignment.Left);
            }
            else
            {
                rt.Columns.Add("Время", 0, HorizontalAlignment.Left);
            }


            if (_realtimeViewOptions.Channel)
            {
                listWidth += 80;
                rt.Columns.Add("Канал", 80, HorizontalAlignment.Left);
            }
            else
            {
                rt.Columns.Add("Канал", 0, HorizontalAlignment.Left);
            }


            if (_realtimeViewOptions.Direction)
            {
                listWidth += 80;
                rt.Columns.Add("Направление", 80, HorizontalAlignment.Left);
            }
            else
            {
                rt.Columns.Add("Направление", 0, HorizontalAlignment.Left);
            }

            // Optional columns exist only when enabled, in the order owner, group, mark, model,
            // which ConvertDescriptionToListItem repeats when adding cells. With everything
            // enabled the width is 20 + 77 + 120 + 80 + 80 + 4 × 80 = 697.
            if (_realtimeViewOptions.Owner)
            {
                listWidth += 80;
                rt.Columns.Add("Владелец", 80, HorizontalAlignment.Left);
            }

            if (_realtimeViewOptions.Group)
            {
                listWidth += 80;
                rt.Columns.Add("Группа", 80, HorizontalAlignment.Left);
            }

            if (_realtimeViewOptions.Mark)
            {
                listWidth += 80;
                rt.Columns.Add("Марка", 80, HorizontalAlignment.Left);
            }

            if (_realtimeViewOptions.Model)
            {
                listWidth += 80;
                rt.Columns.Add("Модель", 80, HorizontalAlignment.Left);
            }

            indexIdRealtime1 = rt.Columns.Count;
            if (ListWidthChanged != null) ListWidthChanged(listWidth);
        }

        /// <summary>
        /// Builds a parking row: the id as item text, then car number, entry time, exit time and
        /// stay length. The id is idIn, or idOut when idIn is 0. Times are FILETIME values
        /// converted as UTC, and the stay is computed only when both ends are non-zero.
        /// </summary>
        private ListViewItem GetListViewItemSimple(OutOfParkingList.OutOfParkingListNode node)
        {
            ListViewItem item = new ListViewItem();

            ulong id = node.idIn == 0 ? node.idOut : node.idIn;
            item.Text = id.ToString();
            item.SubItems.Add(node.carNo);

            if (node.timeIn != 0 && node.timeOut != 0)
            {
                DateTime timeIn = DateTime.FromFileTimeUtc(node.timeIn);
                DateTime timeOut = DateTime.FromFileTimeUtc(node.timeOut);
                TimeSpan time = timeOut - timeIn;
                item.SubItems.Add(timeIn.ToString());
                item.SubItems.Add(timeOut.ToString());
                item.SubItems.Add(Formatter.GetFormattedTimeSpan(time));
            }
            else
            {
                // With only one end known, the other time cell and the stay cell get null text,
                // which reads back as an empty string and is replaced by "-" in
                // FillListByParkingList.
                if( node.timeIn != 0 )
                {
                    item.SubItems.Add(DateTime.FromFileTimeUtc(node.timeIn).ToString());
                    item.SubItems.Add((string)null);
                }
                else
                {
                    item.SubItems.Add((string)null);
                    item.SubItems.Add(DateTime.FromFileTimeUtc(node.timeOut).ToString());
                }
                item.SubItems.Add((string)null);
            }

            return item;
        }

        /// <summary>
        /// Adds one personal cell for each filter field that is not null, in the same order and
        /// under the same conditions as the headers added in FillListByParkingList, so cells line
        /// up with columns.
        /// </summary>
        private ListViewItem GetListViewItemEx(OutOfParkingList.OutOfParkingListNodeWithPersonalData node, RequestFilter filter)
        {
            ListViewItem item = GetListViewItemSimple(node);

            if (filter.ownerName != null)
                item.SubItems.Add(node.owner);

            if (filter.division != null)
                item.SubItems.Add(node.group);

            if (filter.mark != null)
                item.SubItems.Add(node.mark);

            if (filter.model != null)
                item.SubItems.Add(node.model);

            return item;
        }

        /// <summary>
        /// Shows a parking list in the archive view. Setting ParkingMode makes RenameCar skip the
        /// archive, and indexIdArch becomes 0 because these rows keep the id in the item text under
        /// a zero-width first column.
        /// </summary>
        public void FillListByParkingList(OutOfParkingList parkingList, RequestFilter filter)
        {
            ListView arch = _archListView;
            _archListView.ParkingMode = true;
            arch.Clear();

            // Чтобы работала быстро отрисовка при добавлении.
            arch.ListViewItemSorter = null;

            // Base width of the five parking columns; with owner and mark filters set the reported
            // width is 400 + 80 + 60 = 540.
            int listWidth = 400;
            indexIdArch = 0;

            arch.Columns.Add(string.Empty, 0, HorizontalAlignment.Left);
            arch.Columns.Add("Номер", 77, HorizontalAlignment.Left);
            arch.Columns.Add("Въезд", 120, HorizontalAlignment.Left);
            arch.Columns.Add("Выезд", 120, HorizontalAlignment.Left);
            arch.Columns.Add("Стоянка", 120, HorizontalAlignment.Left);

            if (filter.ownerName != null)
            {
                arch.Columns.Add(OWNER_COLUMN_NAME, 80, HorizontalAlignment.Left);
                listWidth += 80;
            }
            if (filter.division != null)
            {
                arch.Columns.Add(GROUP_COLUMN_NAME, 80, HorizontalAlignment.Left);
                listWidth += 80;
            }
            if (filter.mark != null)
            {
                arch.Columns.Add(MARK_COLUMN_NAME, 60, HorizontalAlignment.Left);
                listWidth += 60;
            }
            if (filter.model != null)
            {
                arch.Columns.Add(MODEL_COLUMN_NAME, 60, HorizontalAlignment.Left);
                listWidth += 60;
            }

            if (ListWidthChanged != null) ListWidthChanged(listWidth);

            ArrayList al = new ArrayList();
            // The type of the first node decides the path: when it carries personal data, every
            // following node is cast to that type as well. An empty list leaves both loops idle.
            OutOfParkingList.OutOfParkingListNode node = parkingList.FirstNode;
            OutOfParkingList.OutOfParkingListNodeWithPersonalData nodeWPD = node as OutOfParkingList.OutOfParkingListNodeWithPersonalData;
            if (nodeWPD == null)
            {
                while (node != null)
                {
                    ListViewItem item = GetListViewItemSimple(node);
                    al.Add(item);
                    node = node.next;
                }
            }
            else
            {
                while (nodeWPD != null)
                {
                    ListViewItem item = GetListViewItemEx(nodeWPD, filter);
                    al.Add(item);
                    nodeWPD = (OutOfParkingList.OutOfParkingListNodeWithPersonalData)nodeWPD.next;
                }
            }
            // Empty cells 0 to 4 become "-" and empty personal cells from 5 on become "-нет-". A
            // stay with only an exit time thus shows "-" at the entry cell, which GetSelectedEvent
            // and SetTime detect to read the exit time instead. The cell count comes from the
            // first row, since every row was built with the same filter.
            if (al.Count != 0)
            {
                ListViewItem[] items = (ListViewItem[])al.ToArray(typeof(ListViewItem));
                int i;
                int colNum = items[0].SubItems.Count;
                foreach (ListViewItem item in items)
                {
                    for (i = 0; i < 5; i++)
                    {
                        if (item.SubItems[i].Text == string.Empty)
                        {
                            item.SubItems[i].Text = "-";
                        }
                    }
                    for (i = 5; i < colNum; i++)
                    {
                        if (item.SubItems[i].Text == string.Empty)
                        {
                            item.SubItems[i].Text = "-нет-";
                        }
                    }
                }
                arch.Items.AddRange(items);
            }
        }

        private delegate void FillListViewByDataTableHandler(DataTable t);
        /// <summary>
        /// Fills the archive view from a query result. A table named TableWithPersonalData goes to
        /// CreateTableWithPersonalData; any other table first resets the plain archive layout and
        /// is then read by column position.
        /// </summary>
        public void FillListViewByDataTable(DataTable t)
        {
            if (_listView.InvokeRequired)
            {
                FillListViewByDataTableHandler del = new FillListViewByDataTableHandler(this.FillListViewByDataTable);
                _listView.Invoke(del, new object[] { t });
                return;
            }
            if (t.TableName == "TableWithPersonalData")
            {
                CreateTableWithPersonalData(t);
                return;
            }

            ClearTableAndSetType(true);

            int len = t.Rows.Count;
            if (len == 0) return;
            ListViewItem[] items = new ListViewItem[len];
            for (int i = 0; i < len; i++)
            {
                // Rows of a table named "неопознанные автомобили" hold only id, time and channel
                // in columns 0 to 2, so the car number and direction get fixed texts and icon 3.
                // Other tables give id, car number, time, channel, access code and direction in
                // columns 0 to 5.
                if (t.TableName != "неопознанные автомобили")
                {
                    items[i] = new ListViewItem();
                    items[i].SubItems.Add(t.Rows[i][1].ToString());
                    items[i].SubItems.Add(t.Rows[i][2].ToString());
                    items[i].SubItems.Add(t.Rows[i][3].ToString());
                    switch (t.Rows[i][4].ToString())
                    {
                        case "Y":
                            items[i].ImageIndex = 0;
                            break;
                        case "N":
                            items[i].ImageIndex = 1;
                            break;
                        case "I":
                            items[i].ImageIndex = 2;
                            break;
                        default:
                            items[i].ImageIndex = 3;
                            break;
                    }
                    items[i].SubItems.Add(t.Rows[i][5].ToString());
                    // The id goes last, at subitem 5, matching indexIdArch for this layout.
                    items[i].SubItems.Add(t.Rows[i][0].ToString());
                }
                else
                {
                    items[i] = new ListViewItem();
                    items[i].SubItems.Add("неопознан");
                    items[i].SubItems.Add(t.Rows[i][1].ToString());
                    items[i].SubItems.Add(t.Rows[i][2].ToString());
                    items[i].ImageIndex = 3;
                    items[i].SubItems.Add("неизвестно");
                    items[i].SubItems.Add(t.Rows[i][0].ToString());                    
                }
            }
            _archListView.Items.AddRange(items);
        }

        //время, прошедшее между событиями, при котором будем считать что это разные события
        readonly TimeSpan _criticalTimeSpan = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Turns an event into a confirmed realtime entry. Temporary entries it supersedes are
        /// removed, each announced through DescriptionRemoved. The new entry is inserted at
        /// _realAddedCount, just after the last confirmed one, and the count grows. The
        /// cross-thread path adds a reference to dsc before marshaling; the UI-thread body releases
        /// dsc once per removed entry.
        /// </summary>
        public void DeleteExtraRowsAndInsertDecription(CarDescription dsc)
        {
            if (_listView.InvokeRequired)
            {
                dsc.AddRef();
                AddCarToEndHandler del = new AddCarToEndHandler(this.DeleteExtraRowsAndInsertDecription);
                _listView.Invoke(del, new object[] { dsc });
                return;
            }

            try
            {
                // Walks only the temporary region and from the end, so RemoveAt never shifts
                // entries still to be visited.
                for (int i = _listView.Items.Count - 1; i >= _realAddedCount; i--)
                {
                    ListViewItem item = _listView.Items[i];
                    if (IsCurrentItem(dsc, item))
                    {
                        ulong eventId = ulong.Parse(item.Name);
                        try
                        {
                            _listView.Items.RemoveAt(i);
                        }
                        catch (Exception exMessage2)
                        {
                            Log.AddLog(exMessage2);
                        }
                        if (DescriptionRemoved != null) DescriptionRemoved(eventId);
                        dsc.Release();
                    }
                }

                // Confirmed entries give the car number cell the list's own background, while
                // temporary ones from AddCarToEnd use CorrectionColor. The group colour is looked
                // up only when NeedColor is set.
                Color backColorAll = Color.Empty;
                Color colorCarNo = _listView.BackColor;
                if (_realtimeViewOptions.NeedColor)
                {
                    backColorAll = RegCarsRequester.GetDescription(dsc.carNo).GroupСolor;
                }

                ListViewItem lv = ConvertDescriptionToListItem(ref dsc, backColorAll, colorCarNo, false);
                _listView.Items.Insert(_realAddedCount, lv);

                // With nothing selected the last item gets selected, which raises EventOnFocus
                // through SelectedIndexChanged.
                if (_listView.SelectedItems.Count == 0)
                    _listView.Items[_listView.Items.Count - 1].Selected = true;

                _realAddedCount++;
            }
            catch (Exception exept)
            {
                // Failures, such as an item name or time text that does not parse, are logged
                // instead of thrown, so processing stops at that point without reaching the
                // caller.
                Log.AddLog(exept);
            }
        }

        /// <summary>
        /// A temporary entry is superseded when its time is not later than the new event, or when
        /// it has the same car number and the new event is less than _criticalTimeSpan after it; a
        /// later entry always passes that test since the difference is negative. With the event at
        /// 12:00:30, an entry at 12:00:25 matches by time, the same car at 12:00:35 gives -5 s and
        /// matches, another car at 12:00:35 does not. DateTime.Parse requires the cell format
        /// written by dsc.time.ToString().
        /// </summary>
        private bool IsCurrentItem(CarDescription dsc, ListViewItem item)
        {
            string carNo = item.SubItems[indexCarNo].Text;
            DateTime time = DateTime.Parse(item.SubItems[indexTime].Text);
            return (time <= dsc.time) || ((carNo == dsc.carNo) && dsc.time - time < _criticalTimeSpan);
        }

        //хранит номер дескриптора, проверка номера дескриптора необходима для того, 
        //чтобы не отображать информацио о одном событии дважды.
        ulong _lastIndex = ulong.MaxValue;

        private delegate void AddCarToEndHandler(CarDescription dsc);
        /// <summary>
        /// Adds a temporary realtime entry, with Tag true, for an event not yet confirmed. It keeps
        /// the list within _maxListSize, decides whether to follow the tail, places the entry by
        /// time among the temporary ones and releases dsc once at the end; the cross-thread path
        /// first adds a reference.
        /// </summary>
        public void AddCarToEnd(CarDescription dsc)
        {
            if (_listView.InvokeRequired)
            {
                dsc.AddRef();
                AddCarToEndHandler del = new AddCarToEndHandler(this.AddCarToEnd);
                _listView.Invoke(del, new object[] { dsc});
                return;
            }


            // At the cap the entry at index 0 is dropped and announced through DescriptionRemoved;
            // when confirmed entries exist that was one of them, so their count shrinks by one.
            if (_listView.Items.Count >= _maxListSize)
            {
                ulong eventId = ulong.Parse(_listView.Items[0].Name);
                if (DescriptionRemoved != null) DescriptionRemoved(eventId);
                _listView.Items.RemoveAt(0);
                if (_realAddedCount > 0) _realAddedCount--;
            }

            
            // Follows the tail only while the realtime list is in view and nothing or the last
            // item is selected, so a user looking at an older row is not scrolled away. Exceptions
            // from these checks are ignored and leave the flag false.
            bool scrollAfterAdding = false;
            if (_realtimeInFocus)
            {
                try
                {
                    if (_listView.SelectedItems.Count == 0)
                    {
                        scrollAfterAdding = true;
                    }
                    else if (_listView.SelectedItems[0].Index == _listView.Items.Count - 1)
                    {
                        scrollAfterAdding = true;
                    }
                }
                catch { }
            }

            Color backColorAll = Color.Empty;
            if (_realtimeViewOptions.NeedColor)
            {
                backColorAll = RegCarsRequester.GetDescription(dsc.carNo).GroupСolor;
            }

            ListViewItem lv = ConvertDescriptionToListItem(ref dsc, backColorAll, CorrectionColor, true);

            //временные записи будут находиться в конце списка, 
            //делаем так для того, чтобы во время проигрывания архива найти позицию ближе

            int currentIndex = _listView.Items.Count;
            // Scans from the last item down to just above _realAddedCount and stops at the first
            // entry whose time is not later than the event. With 10 items and 4 confirmed: if item
            // 9 qualifies, i stays 9 and the entry is appended at 10; if item 7 qualifies, it is
            // inserted at 7; if none of 5 to 9 does, the loop ends at 4 and it goes in at 4. An
            // empty list gives i = -1, which also means append.
            int i = currentIndex - 1;
            for (; i > _realAddedCount; i--)
			{
                if (DateTime.Parse(_listView.Items[i].SubItems[indexTime].Text) <= dsc.time)
                    break;
			}
            int position;
            if (i == currentIndex - 1)
            {
                position = currentIndex;
                _listView.Items.Add(lv);
            }
            else
            {
                position = i;
                _listView.Items.Insert(position, lv);
                // A middle insert selects the new entry only when nothing else is selected.
                if (_listView.SelectedItems.Count == 0)
                    _listView.Items[position].Selected = true;
            }

            // Only an appended entry can scroll the view, and only when the tail was being
            // followed.
            if (position == currentIndex && scrollAfterAdding)
            {
                _listView.Items[position].Selected = true;
                _listView.EnsureVisible(position);
            }

            // Releases the reference to dsc once the entry has been built from it.
            dsc.Release();
        }

		/// <summary>
		/// Event captured when the context menu opened; each menu click consumes it and sets it to
		/// null, and Clear drops it too.
		/// </summary>
		AutoEvent _popupItem;
        /// <summary>
        /// Builds an AutoEvent from the first selected row of one list. With no selection it
        /// returns id 0, no channel or car number, DateTime.MinValue, tmp false and the Error
        /// direction. The id comes from subitem indexIdArch for archive rows and from the item name
        /// for realtime rows, and ulong.Parse throws when that text is not a number.
        /// </summary>
        private AutoEvent GetSelectedEvent(bool arch)
        {
            ulong id = 0;
            DateTime eventTime = DateTime.MinValue;
            string channelName = null;
            string carNo = null;
            bool tmp = false;
            int direction = (int) DriveWayDirection.Error;

            ListView container;
            if (arch) container = _archListView;
            else container = _listView;

            if (container.SelectedItems.Count == 0)
            {
                return new AutoEvent(id, channelName, eventTime, carNo, tmp, direction);
            }

            string indexStr;
			ListViewItem item = container.SelectedItems[0];

			// A parking row without entry time holds EmptyTimeStr in the time cell, so the exit
			// time at indexTimeAlternative is used; an unparsable time leaves time and channel
			// unset.
			if (arch)
            {
                indexStr = item.SubItems[indexIdArch].Text;
                try
                {
                    string timeStr = item.SubItems[indexTime].Text;
                    if ( timeStr == EmptyTimeStr )
                       timeStr = item.SubItems[indexTimeAlternative].Text;

                    eventTime = DateTime.Parse(timeStr);
                    channelName = item.SubItems[indexChannelName].Text;
                }
                catch (FormatException)
                {
                    eventTime = DateTime.MinValue;
                    channelName = null;
                }

                // The direction sits just before the id subitem. In parking mode indexIdArch is 0,
                // the index -1 throws, and the direction stays Error.
                try
                {
                    direction = DataBaseConverter.RusDirectionToDirection(item.SubItems[indexIdArch - 1].Text);
                }catch
                {
                }

            }
            else
            {
                // Realtime rows always carry a time written by ConvertDescriptionToListItem, and
                // their direction is at the fixed index indexRtDirection.
                indexStr = item.Name;
                eventTime = DateTime.Parse(item.SubItems[indexTime].Text);
                channelName = item.SubItems[indexChannelName].Text;

                try{
                direction = DataBaseConverter.RusDirectionToDirection(item.SubItems[indexRtDirection].Text);
                }catch{}
            }

            id = ulong.Parse(indexStr);
            carNo = item.SubItems[indexCarNo].Text;

            // Only realtime rows carry a bool Tag, true for temporary entries. Archive rows have
            // none, so the cast throws and tmp stays false.
            try
            {
                tmp = (bool)item.Tag;
            }
            catch { }

            return new AutoEvent(id, channelName, eventTime, carNo, tmp, direction);            
        }

		private string GetEditedEvetnNumber(CarRemoteEditInfo info, ulong id)
		{
			ListView.ListViewItemCollection items = this._listView.Items;
			for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
			{
				ListViewItem.ListViewSubItemCollection row = items[itemIndex].SubItems;

				if(id == info.drivewayEventIndex)
				{
					return row[1].Text;
				}
			}
			return string.Empty;
		}


		/// <summary>
		/// Looks for the realtime item whose name equals info.drivewayEventIndex and returns that
		/// id, or ulong.MaxValue when none matches. Names go through Convert.ToUInt32, so a name
		/// that is not a number or exceeds the 32-bit range counts as 0.
		/// </summary>
		public ulong GetEventId(CarRemoteEditInfo info)
		{
			ListView.ListViewItemCollection items = this._listView.Items;
			for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
			{
				ListViewItem.ListViewSubItemCollection row = items[itemIndex].SubItems;
				ulong id;
				try
				{
					id = System.Convert.ToUInt32( items[itemIndex].Name );
				}
				catch {
					id = 0;
				}

				if(id == info.drivewayEventIndex)
				{
					return id;
				}
			}
			return ulong.MaxValue;
		}


        /// <summary>
        /// Applies a remote edit to every realtime item whose name matches info.drivewayEventIndex:
        /// it sets the new car number and direction, then the owner, group, mark and model cells
        /// and the group colour when an owner is registered for the new number. Column indexes are
        /// refreshed from the headers first because the optional columns depend on the options.
        /// </summary>
        public void SetEditedEvent(CarRemoteEditInfo info)
        {
            this.SetColumnIndexes();
			ListView.ListViewItemCollection items = this._listView.Items;

            for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
            {
				ListViewItem.ListViewSubItemCollection row = items[itemIndex].SubItems;

                ulong id;
                try{
                    id = Convert.ToUInt32( items[itemIndex].Name );
                }catch{
                    id = 0;
                }

                if (id == info.drivewayEventIndex)
                {
                    row[indexCarNo].Text = info.carNo;

                    // The direction text goes both to the fixed realtime direction cell and to the
                    // cell found by header; in the realtime layout both are subitem 4.
                    string text = DataBaseConverter.DirectionToRus( info.carDirection );

                    try
                    {
                        row[indexRtDirection].Text = text;
                    }
                    catch { }
                    try
                    {
                        row[indexDirection].Text = text;
                    }
                    catch { }

                    try
                    {
                        AutoOwner owner = CarOwnersRequester.GetOwner(info.carNo);
                        if (!owner.IsEmpty)
                        {
                            // Empty owner fields show "-нет-", the same placeholder the archive
                            // uses; the group text is written as it comes.
                            string ownerName = string.IsNullOrEmpty(owner.OwnerName) ? "-нет-" : owner.OwnerName;
                            string mark = string.IsNullOrEmpty(owner.Mark) ? "-нет-" : owner.Mark;
                            string model = string.IsNullOrEmpty(owner.Model) ? "-нет-" : owner.Model;

                            try
                            {
                                row[indexModel].Text = model;
                            }
                            catch { }
                            try
                            {
                                row[indexMark].Text = mark;
                            }
                            catch { }
                            try
                            {
                                row[indexOwnerName].Text = ownerName;
                            }
                            catch { }
                            try
                            {
                                row[indexGroup].Text = owner.Division;
                            }
                            catch { }
                            // The group colour is applied to every cell except the car number.
                            GroupDescription group = GroupsRequestor.GetDescription(owner.Division);
                            SetItemColor(row, group.GroupСolor);
                        }
                    }
                    catch (Exception exMessage2)
                    {
                        Log.AddLog(exMessage2);
                    }                    
                }
            }
        }

        /// <summary>
        /// Applies a registration to the realtime list. Every row whose car number text equals
        /// evn.carNo, not only the selected row, gets the owner's car number, mark, model, owner
        /// name, group and group colour. A null event does nothing.
        /// </summary>
        public void SetEditedEvent(AutoOwner owner, AutoEvent evn)
        {
            if (evn == null)
                return;

            SetColumnIndexes();

            GroupDescription group = GroupsRequestor.GetDescription(owner.Division);

            ListView.ListViewItemCollection items = this._listView.Items;
			Color color = group.GroupСolor;
            string ownerName = string.IsNullOrEmpty(owner.OwnerName) ? "-нет-" : owner.OwnerName;
            string mark = string.IsNullOrEmpty(owner.Mark) ? "-нет-" : owner.Mark;
            string model = string.IsNullOrEmpty(owner.Model) ? "-нет-" : owner.Model;
            for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
            {
				ListViewItem.ListViewSubItemCollection row = items[itemIndex].SubItems;
				if (row[indexCarNo].Text == evn.carNo)
				{
					row[indexCarNo].Text = owner.CarNo;
					try
					{
						row[indexMark].Text = mark;
					}
					catch { }
					try
					{
						row[indexModel].Text = model;
					}
					catch { }
					try
					{
						row[indexOwnerName].Text = ownerName;
					}
					catch { }
					try
					{
						row[indexGroup].Text = owner.Division;
					}
					catch { }
					SetItemColor(row, color);
				}
            }
        }

        /// <summary>
        /// Colours every listed cell except the car number, which keeps its rename or correction
        /// marker. Text turns white only when the colour equals Color.FromArgb(0, 0, 0); any other
        /// colour, however dark, gets black text. Cells at index -1 because their column is absent
        /// throw and are skipped.
        /// </summary>
        private void SetItemColor(ListViewItem.ListViewSubItemCollection subItem, Color color)
        {
            Color fontColor = color == Color.FromArgb(0, 0, 0) ? Color.White : Color.Black;
            try
            {
                subItem[indexTime].BackColor = color;
                subItem[indexTime].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[0].BackColor = color;
                subItem[0].ForeColor = fontColor;
            }
            catch { }

            try
            {
                subItem[indexChannelName].BackColor = color;
                subItem[indexChannelName].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[indexDirection].BackColor = color;
                subItem[indexDirection].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[indexMark].BackColor = color;
                subItem[indexMark].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[indexModel].BackColor = color;
                subItem[indexModel].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[indexOwnerName].BackColor = color;
                subItem[indexOwnerName].ForeColor = fontColor;
            }
            catch { }
            try
            {
                subItem[indexGroup].BackColor = color;
                subItem[indexGroup].ForeColor = fontColor;
            }
            catch { }
        }

        /// <summary>
        /// Finds the optional columns of the realtime list by header text, so the index fields
        /// follow whatever ClearTableAndSetType(false) built. Each index starts at -1 and keeps it
        /// when its header is absent; car number and time are constants and are not searched.
        /// </summary>
        private void SetColumnIndexes()
        {
            
            indexOwnerName = indexModel = indexMark = indexDirection = indexGroup = indexChannelName = -1;

            for (int i = 0; i < _listView.Columns.Count; i++)
            {
                switch (_listView.Columns[i].Text)
                {
                    case "Канал":
                        indexChannelName = i;
                        break;
                    case "Владелец":
                        indexOwnerName = i;
                        break;
                    case "Модель":
                        indexModel = i;
                        break;
                    case "Марка":
                        indexMark = i;
                        break;
                    case "Направление":
                        indexDirection = i;
                        break;
                    case "Группа":
                        indexGroup = i;
                        break;
                }
            }

        }

        /// <summary>
        /// EnterEvent comes from an archive double click, Enter or Space; EventOnFocus from
        /// selection changes and archive playback; EventPrinted from the V key and the save menu
        /// item; EventEdit and EventRegistred from the other menu items; DescriptionRemoved carries
        /// the id of a realtime item taken out of the list.
        /// </summary>
        public event AutoEventHandler EnterEvent;
        public event AutoEventHandler EventOnFocus;
        public event AutoEventHandler EventPrinted;
		public event AutoEventHandler EventEdit;
		public event AutoEventHandler EventRegistred;
        public event DescriptionRemovedHandler DescriptionRemoved;

        private void _arch_DoubleClick(object sender, EventArgs e)
        {
            if (EnterEvent != null) EnterEvent(GetSelectedEvent(true));
        }

        /// <summary>
        /// Set only while ChangeArchSelectedIndex changes the archive selection itself.
        /// </summary>
        bool _myArchIndexChanched;

        /// <summary>
        /// Clearing and setting the selection each fire SelectedIndexChanged. The flag makes
        /// _arch_SelectedIndexChanged ignore them, so EventOnFocus is raised once, after the new
        /// row is selected and scrolled into view. The finally block clears the flag even when the
        /// index is out of range.
        /// </summary>
        private void ChangeArchSelectedIndex(int index)
        {
            _myArchIndexChanched = true;
            try
            {
                _archListView.SelectedItems.Clear();
                _archListView.Items[index].Selected = true;
                _archListView.EnsureVisible(index);
                AutoEventHandler eventHandler = EventOnFocus;
                if (eventHandler != null)
                    eventHandler(GetSelectedEvent(true));
            }
            finally
            {
                _myArchIndexChanched = false;
            }
        }

        void _arch_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_myArchIndexChanched)
                return;
            // Selection changes made by the user, including clearing the selection, which reports
            // the empty event.
            if (EventOnFocus != null) EventOnFocus(GetSelectedEvent(true));
        }

        void _listView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.V)
            {
                if (EventPrinted != null) EventPrinted(GetSelectedEvent(false));
            }                    
        }

        void _archListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Space open the archive event only when EnterEvent has a handler; otherwise
            // the key falls through to the V check, which does not match it.
            if( e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                if (EnterEvent != null)
                {
                    EnterEvent(GetSelectedEvent(true));
                    return;
                }
            }
            if(e.KeyCode == Keys.V)
            {
                if (EventPrinted != null) EventPrinted(GetSelectedEvent(true));
            }                    
        }

        private void _listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also fires when the selection is cleared, and then the empty event from
            // GetSelectedEvent is raised.
            if (EventOnFocus != null) EventOnFocus(GetSelectedEvent(false));
        }
        /// <summary>
        /// Builds a realtime row from an event: an icon chosen by access, then car number, time,
        /// channel and direction in subitems 1 to 4, then the optional owner cells in the order of
        /// ClearTableAndSetType(false), looked up by car number. The item name holds dsc.carId, the
        /// id every other realtime method parses, and Tag holds isTemp.
        /// </summary>
        private ListViewItem ConvertDescriptionToListItem(ref CarDescription dsc, Color backColorAll,
                                                          Color colorCarNo, bool isTemp)
        {
            ListViewItem lv = new ListViewItem();

            switch (dsc.access)
            {
                case Access.ДоступРазрешен:
                    lv.ImageIndex = 0;
                    break;
                case Access.ДоступЗапрещен:
                    lv.ImageIndex = 1;
                    break;
                case Access.ИгнорироватьАвтомобиль:
                    lv.ImageIndex = 2;
                    break;
                default:
                    lv.ImageIndex = 3;
                    break;
            }

            lv.SubItems.Add(dsc.PrintableName);
            lv.SubItems.Add(dsc.time.ToString());
            lv.SubItems.Add(dsc.channelName);
            lv.SubItems.Add(dsc.PrintableDirection);

            PrintableAutoOwner owner = new PrintableAutoOwner(RegCarsRequester.GetCarDescriptionEx(dsc.carNo));

            if (_realtimeViewOptions.Owner)
            {
                lv.SubItems.Add(owner.AutoOwner.OwnerName);
            }
            if (_realtimeViewOptions.Group)
            {
                lv.SubItems.Add(owner.AutoOwner.PrintableDivision);
            }
            if (_realtimeViewOptions.Mark)
            {
                lv.SubItems.Add(owner.AutoOwner.Mark);
            }
            if (_realtimeViewOptions.Model)
            {
                lv.SubItems.Add(owner.AutoOwner.Model);
            }
            
            


            lv.Tag = isTemp;
            lv.Name = dsc.carId.ToString();
            // Without a group colour the whole row uses colorCarNo with black text. With one, each
            // cell takes the group colour, text turns white when the colour is dark, and the car
            // number cell alone gets colorCarNo with black text, so confirmed and temporary
            // entries stay distinguishable.
            if (backColorAll == Color.Empty)
            {
                lv.UseItemStyleForSubItems = true;
                lv.BackColor = colorCarNo;
                lv.ForeColor = Color.Black;
            }
            else
            {
                bool isDark = backColorAll.GetBrightness() < BrightnessThreshold;

                lv.UseItemStyleForSubItems = false;
                lv.BackColor = backColorAll;
                if (isDark)
                {
                    lv.ForeColor = Color.White;
                }
                for (int i = lv.SubItems.Count, j = 0; j < i; j++)
                {
                    lv.SubItems[j].BackColor = backColorAll;
                    if (isDark)
                    {
                        lv.SubItems[j].ForeColor = Color.White;
                    }
                }
                lv.SubItems[indexCarNo].BackColor = colorCarNo;
                lv.SubItems[indexCarNo].ForeColor = Color.Black;
            }
            return lv;
        }

        /// <summary>
        /// Value the forward scan in SetTime leaves in its index when no row is early enough.
        /// </summary>
        private const long WrongIndex = -1;
        #region Проигрывание архива при помощи дат

		private delegate void SetTimeHandler(DateTime time);
        /// <summary>
        /// Moves the archive selection to the row matching a playback time, only while the archive
        /// is in view. Header sorting is switched off and SortByTimeBeforeArchPlay is called before
        /// scanning; RealtimeView and SetArchiveListHeadersEnabled switch sorting back on.
        /// </summary>
        public void SetTime(DateTime time)
        {
            if (!_archInFocus) return;

            if (_listView.InvokeRequired)
            {
                SetTimeHandler del = new SetTimeHandler(this.SetTime);
                _listView.Invoke(del, new object[] { time });
                return;
            }
            _archListView.IgnoreSorting = true;
            _archListView.SortByTimeBeforeArchPlay();

            int i;
            int len = _archListView.Items.Count;

            // Forward playback scans from the end for the last row not after the time, falling
            // back to row 0; backward playback scans from the start for the first row not before
            // it, falling back to the last row. With rows at 10:00, 10:05 and 10:10, moving from
            // 10:01 to 10:07 picks 10:05, and moving back to 10:03 picks 10:05 again.
            if (_lastTime < time)
            {
                for (i = len - 1; i >= 0; i--)
                {
                    string timeStr = _archListView.Items[i].SubItems[indexTime].Text;
                    if (timeStr == EmptyTimeStr)
                        timeStr = _archListView.Items[i].SubItems[indexTimeAlternative].Text;

                    if (DateTime.Parse(timeStr) <= time)
                        break;
                }
                if (i == WrongIndex && len != 0)
                {
                    i = 0;
                }

            }
            else
            {
                for (i = 0; i < len; i++)
                {
                    string timeStr = _archListView.Items[i].SubItems[indexTime].Text;
                    if (timeStr == EmptyTimeStr)
                        timeStr = _archListView.Items[i].SubItems[indexTimeAlternative].Text;

                    if (DateTime.Parse(timeStr) >= time)
                        break;
                }
                if (i == len && len != 0)
                {
                    i = len - 1;
                }
            }
            
            // Only an empty list reaches these values: -1 on the forward path and len on the
            // backward one.
            if (i == WrongIndex || i == len)
                return;
            
            // Stored time decides the scan direction of the next call.
            _lastTime = time;
            ulong currentIndex = ulong.Parse(
                _archListView.Items[i].SubItems[indexIdArch].Text);
            
            // The row is reselected only when its id differs from the last one, so repeated ticks
            // within one event raise EventOnFocus once; in the example above the second call
            // changes nothing.
            if (currentIndex != _lastIndex)
            {
                _lastIndex = currentIndex;
                ChangeArchSelectedIndex(i);
            }
        }

        #endregion

        private delegate void ClearHandler();
        /// <summary>
        /// Removes every row of both lists but keeps their columns, leaves parking mode, and resets
        /// the confirmed count and the captured menu event. No DescriptionRemoved is raised here.
        /// </summary>
        public void Clear()
        {
            if (_listView.InvokeRequired)
            {
                ClearHandler del = new ClearHandler(this.Clear);
                _listView.Invoke(del);
                return;
            }

            _archListView.Items.Clear();
            _archListView.ParkingMode = false;
            _listView.Items.Clear();
            _realAddedCount = 0;
            _popupItem = null;
        }

        private delegate void ClearNamedHandler(string userName);
        /// <summary>
        /// Drops every temporary realtime entry, raising DescriptionRemoved for each, then removes
        /// confirmed entries whose channel cell equals one of the names
        /// UserRequester.ProhibitedRealtimeNames returns for the user, lowering _realAddedCount for
        /// each. With a null or empty name list only the temporary entries go.
        /// </summary>
        public void ClearNamed(string userName)
        {
            if (_listView.InvokeRequired)
            {
                ClearNamedHandler del = new ClearNamedHandler(this.ClearNamed);
                _listView.Invoke(del, new object[] { userName });
                return;
            }

            string[] prohIncomingStrs =     UserRequester.ProhibitedRealtimeNames(userName);

            for (int i = _listView.Items.Count - 1; i >= _realAddedCount; i--)
            {
                ulong eventId = ulong.Parse(_listView.Items[i].Name);
                _listView.Items.RemoveAt(i);
                if (DescriptionRemoved != null) DescriptionRemoved(eventId);

            }

            if (prohIncomingStrs == null || prohIncomingStrs.Length == 0)
            {
                return;
            }

            // Walking backward keeps lower indexes valid after each RemoveAt, and the inner loop
            // stops at the first matching name so an entry is removed only once.
            for (int i = _realAddedCount - 1; i >= 0; i--)
            {
                ListViewItem item = _listView.Items[i];
                ulong eventId = ulong.Parse(item.Name);
                string channel = item.SubItems[indexChannelName].Text;
                for (int j = 0; j < prohIncomingStrs.Length; j++)
                {
                    if (channel == prohIncomingStrs[j])
                    {
                        _realAddedCount--;
                        _listView.Items.RemoveAt(i);
                        
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first SetTime with any later time takes the forward
        /// path.
        /// </summary>
        DateTime _lastTime = DateTime.MinValue;

        /// <summary>
        /// Selects and scrolls to the last row of one list and leaves an empty list alone.
        /// Marshaling reuses ClearTableAndSetTypeHandler because that delegate has the same bool
        /// signature.
        /// </summary>
        private void SetFocusToEnd(bool arch)
        {
            if (_listView.InvokeRequired)
            {
                ClearTableAndSetTypeHandler del = new ClearTableAndSetTypeHandler(this.SetFocusToEnd);
                _listView.Invoke(del,new object[]{arch});
                return;
            }

            ListView container;
            if (arch) container = _archListView;
            else container = _listView;

            int len = container.Items.Count - 1;
            if (len == -1) return;
            container.SelectedItems.Clear();
            container.Items[len].Selected = true ;
            container.EnsureVisible(len);


        }

        /// <summary>
        /// Turns archive header sorting on or off; SetTime turns it off on its own.
        /// </summary>
        public void SetArchiveListHeadersEnabled(bool enabled)
        {
            _archListView.IgnoreSorting = !enabled;

        }

        private delegate void RenameCarHandler(ulong id, string carNo, int direction);
        /// <summary>
        /// Applies a changed car number or direction for one event id to both lists. A null carNo
        /// removes the event instead, and the Error direction leaves the direction text as it is.
        /// </summary>
        public void RenameCar(ulong id, string carNo, int direction)
        {
            if (_listView.InvokeRequired)
            {
                RenameCarHandler del = new RenameCarHandler(this.RenameCar);
                _listView.Invoke(del, new object[] { id, carNo, direction });
                return;
            }

            // Only confirmed realtime entries are searched. The loop runs backward so removals
            // keep lower indexes valid, and each removed entry is announced through
            // DescriptionRemoved.
            for (int i = _realAddedCount - 1; i >= 0; i--)
            {
                ListViewItem lv = _listView.Items[i];
                ulong index = ulong.Parse(lv.Name);
                if (index == id)
                {
                    if (carNo == null)
                    {
                        _realAddedCount--;
                        _listView.Items.RemoveAt(i);
                        if (DescriptionRemoved != null) DescriptionRemoved(index);
                    }
                    else
                    {
                        lv.SubItems[indexCarNo].Text = carNo;
                        // With group colours on, the row is recoloured by the new number's group,
                        // with white text for dark colours and black otherwise, and the car number
                        // cell is marked with RenameColor; without them the row background takes
                        // RenameColor.
                        if (_realtimeViewOptions.NeedColor)
                        {
                            Color backColorAll = RegCarsRequester.GetDescription(carNo).GroupСolor;
                            bool isDark = backColorAll.GetBrightness() < BrightnessThreshold;

                            lv.UseItemStyleForSubItems = false;
                            lv.BackColor = backColorAll;

                            if (isDark)
                            {
                                lv.ForeColor = Color.White;
                            }
                            else
                            {
                                lv.ForeColor = Color.Black;
                            }
							var countAll = lv.SubItems.Count;
							for (int j = 0; j < countAll; j++)
                            {
                                lv.SubItems[j].BackColor = backColorAll;
                                if (isDark)
                                {
                                    lv.SubItems[j].ForeColor = Color.White;
                                }
                                else
                                {
                                    lv.SubItems[j].ForeColor = Color.Black;
                                }
                            }
                            lv.SubItems[indexCarNo].BackColor = RenameColor;
                            lv.SubItems[indexCarNo].ForeColor = Color.Black;
                        }
                        else
                        {
                            lv.BackColor = RenameColor;
                        }
                        if (direction != (int)DriveWayDirection.Error)
                        {
                            try
                            {
                                string dirRus = DataBaseConverter.DirectionToRus(direction);
                                lv.SubItems[indexRtDirection].Text = dirRus;
                            }
                            catch (Exception exept)
                            {
                                Log.AddLog(exept);
                            }
                        }
                    }
                }

            }

            // Parking rows keep the id in the item text and have no direction cell, so the archive
            // is searched only in event mode, where the id is the last subitem of each row.
            if (_archListView.ParkingMode)
                return;
            try
            {
                for (int i = _archListView.Items.Count - 1; i >= 0; i--)
                {
                    ListViewItem lv = _archListView.Items[i];
                    ulong index = ulong.Parse(lv.SubItems[lv.SubItems.Count - 1].Text);
                    if (index == id)
                    {
                        if (carNo == null)
                        {
                            _archListView.Items.RemoveAt(i);
                        }
                        else
                        {
                            lv.SubItems[indexCarNo].Text = carNo;
                            lv.BackColor = RenameColor;
                            if (direction != (int)DriveWayDirection.Error)
                            {
                                try
                                {
                                    string dirRus = DataBaseConverter.DirectionToRus(direction);
                                    // In event mode the direction cell always sits just before the
                                    // id subitem.
                                    lv.SubItems[indexIdArch - 1].Text = dirRus;
                                }
                                catch (Exception exept)
                                {
                                    Log.AddLog(exept);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception exept)
            {
                Log.AddLog(exept);
            }
        }
		#endregion

        /// <summary>
        /// Captures the event of the list shown last and enables the menu items for it. Saving
        /// needs a server connection and an event without the Uncorrect flag. Edit and register
        /// also need a non-temporary event: edit needs the edit right and a known direction, and
        /// register needs the registration right, a number CarDescription.IsNumberCorrect accepts
        /// and a number CarOwnersRequester does not know yet.
        /// </summary>
        private void contextMenu_Popup(object sender, EventArgs e)
		{
			_popupItem = this.GetSelectedEvent(this._archInFocus);
            bool isCorrectEvent = _connectedWithServer && !_popupItem.Uncorrect;
            bool isNotTmp = isCorrectEvent && !_popupItem.tmp;

			this.menuItemSaveScr.Enabled = isCorrectEvent;
            if (isNotTmp)
            {
                bool enabledEdit = _mayRemoteEdit && !_popupItem.tmp && (_popupItem.direction != (int)DriveWayDirection.Error);
                bool enabledReg = _mayRemoteReg && CarDescription.IsNumberCorrect(_popupItem.carNo) && !CarOwnersRequester.IsCarNoExists(_popupItem.carNo);
                this.menuItemRemoteEdit.Enabled = enabledEdit;
                this.menuItemRemoteReg.Enabled = enabledReg;
            }
            else
            {
                this.menuItemRemoteEdit.Enabled = false;
                this.menuItemRemoteReg.Enabled = false;
            }
        }
        /// <summary>
        /// Set by the host through ConnectedWithServer; without a connection every menu item stays
        /// disabled.
        /// </summary>
        bool _connectedWithServer;

        public bool ConnectedWithServer
        {
            get { return _connectedWithServer; }
            set { _connectedWithServer = value; }
        }

        /// <summary>
        /// Raises EventPrinted with the event captured at popup and then drops it, so a second
        /// click without a new popup does nothing.
        /// </summary>
        private void menuItemSaveScr_Click(object sender, EventArgs e)
		{
            if (_popupItem == null)
                return;

            if (EventPrinted != null && !_popupItem.Uncorrect)
                EventPrinted(_popupItem);

			_popupItem = null;
		}

        /// <summary>
        /// Raises EventEdit with the captured event, checking the Uncorrect flag again, then drops
        /// it.
        /// </summary>
        private void menuItemRemoteEdit_Click(object sender, EventArgs e)
		{
            if (_popupItem == null)
                return;

            if (EventEdit != null && !_popupItem.Uncorrect)
                EventEdit(_popupItem);

			_popupItem = null;
		}

        /// <summary>
        /// Raises EventRegistred with the captured event, checking the Uncorrect flag again, then
        /// drops it.
        /// </summary>
        private void menuItemRemoteReg_Click(object sender, EventArgs e)
		{
            if (_popupItem == null)
                return;

            if (EventRegistred != null && !_popupItem.Uncorrect)
                EventRegistred(_popupItem);

			_popupItem = null;
		}
    }
}
