/*
 * Shows one channel's latest recognition result in three parts: an access icon, the car number (or
 * frame time) and an info line. AddCarInfo can be called from any thread and is marshalled to the
 * UI thread. It turns each result into CarInfo entries in a doubly linked list held by first and
 * last, then drops every entry that did not come from that result. A shared tick handler is
 * subscribed on the first result and removed by Stop. On each tick it purges expired entries and
 * moves the display to the entry after the one last shown, so several cars rotate one per tick.
 * The list is guarded by lockObj, and the display lifetime is a static value shared by all
 * instances and set from the interface options.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Alrelin.AppFramework.BaseControls;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.BL.BD;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.BD.Groups;
using Alrelin.Auto.Core;

namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// Summary description for RecogResControl.
    /// </summary>
    public class RecogResControl : Alrelin.Common.Video.RecogResControlBase
    {
        /// <summary>
        /// Info text shown for an unidentified car; AddCarInfo pairs it with _unnCarNo.
        /// </summary>
        private const string _unnCarMessage = "Неопознанный автомобиль в зоне детекции";
        /// <summary>
        /// Car number given to unidentified-car entries. _timer_Tick drops such an entry once
        /// MaxShowUncknowNumberTimeSpan has passed since its addTime, even if its localTimeToDelete
        /// is later.
        /// </summary>
        private const string _unnCarNo = "неопознан";

        private SqueeezeLabel labelCarNumber;
        private SqueeezeLabel labelInfo;
        private Splitter splitter1;
        private PictureBox pictureBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Recent car names from lost-car messages for this channel, oldest first, kept to at most
        /// ten and shown in a popup on hover.
        /// </summary>
        private ArrayList lastNumbers;

        /// <summary>
        /// Access icons indexed 0 to 3, loaded in the constructor and picked in ShowInfo1 by the
        /// entry's Access value.
        /// </summary>
        private Bitmap[] _icons;

        /// <summary>
        /// Guards the first/last list in UpdateInfo, ClearCarNo and the tick handler.
        /// </summary>
        private NamedObject lockObj = new NamedObject("синхронизация RecogResControl");
        /// <summary>
        /// True while _timer_Tick is subscribed to the shared timer, so AddCarInfo subscribes only
        /// once and Stop unsubscribes only once.
        /// </summary>
        private bool _timerOnStart = false;
        /// <summary>
        /// Channel index; Instance_CarLostMessage ignores lost-car messages for any other channel.
        /// </summary>
        private readonly int _id;
        private static readonly TimeSpan MaxShowUncknowNumberTimeSpan = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Lifetime used when the options say to always show the number. At about 9999 days,
        /// entries in practice stay until ClearCarNo removes them for a newer result.
        /// </summary>
        private static readonly TimeSpan MaxTimeSpan = new TimeSpan(9999, 0, 0, 0, 0);
        private static object _s_loskObjOptions = new object();
        /// <summary>
        /// How long an entry stays in the list after it is added. It is static, so one options
        /// change applies to every instance; it is read and written under _s_loskObjOptions.
        /// </summary>
        private static TimeSpan TimeSpanToDelete;
        private static void SetTimeSpanToDelete(TimeSpan ts)
        {
            lock (RecogResControl._s_loskObjOptions)
            { 
                RecogResControl.TimeSpanToDelete = ts; 
            }
        }

        /// <summary>
        /// Head and tail of the doubly linked list of cars to show; both are null when the list is
        /// empty.
        /// </summary>
        private CarInfo first;
        private CarInfo last;
        /// <summary>
        /// One list node: the number, text, colour and access to show for one car, plus the
        /// wall-clock time after which the tick handler removes it.
        /// </summary>
        private class CarInfo
        {
            public string carNo;
            public string info;
            public Color color;
            public DateTime frameTime;
            public Access access;

            public CarInfo next;
            public CarInfo prev;

            public DateTime localTimeToDelete;
            public DateTime addTime;

            public CarInfo(string carNo, string info, Color color, DateTime frameTime, Access access,
                DateTime localTimeToDelete, DateTime addTime)
            {
                this.carNo = carNo;
                this.info = info;
                this.color = color;
                this.frameTime = frameTime;
                this.access = access;
                
                this.localTimeToDelete = localTimeToDelete;
                this.addTime = addTime;
            }

            /// <summary>
            /// True when both the number and the text are null or empty; ShowInfo1 then shows the
            /// channel's idle view.
            /// </summary>
            public bool IsEmpty
            {
                get { return (carNo==null || carNo==String.Empty) && (info==null || info==String.Empty); }
            }
        }

        /// <summary>
        /// carNo of the entry shown last; _timer_Tick looks it up to move on to the following
        /// entry. When the display is idle or stopped it holds a marker string, and if no entry's
        /// number equals the marker, the next tick starts from first.
        /// </summary>
        string _oldCarNo;
        
        private delegate void InfoDelegate(CarInfo info);

        /// <summary>
        /// Renders one entry, re-posting itself to the UI thread when called from another thread. A
        /// null or empty entry shows the last frame time (or nothing before any frame), the channel
        /// name and no icon. Otherwise it shows the number in the entry's colour, or the frame time
        /// in black when the entry has no number.
        /// </summary>
        private void ShowInfo1(CarInfo info)
        {
            if (InvokeRequired)
            {
                InfoDelegate d = new InfoDelegate(ShowInfo1);
                this.BeginInvoke(d, info);
            }
            else 
            {
                if (info == null || info.IsEmpty)
                {
                    if (_frameTime == DateTime.MinValue)
                    {
                        labelCarNumber.Text = String.Empty;
                    }
                    else
                    {
                        labelCarNumber.ForeColor = Color.Black;
                        // "T" is the current culture's long time pattern, for example 14:05:09.
                        labelCarNumber.Text = _frameTime.ToString("T");
                    }
                    labelInfo.ForeColor = Color.Black;
                    labelInfo.Text = _channelName;
                    pictureBox.Image = null;
                    _oldCarNo = "|";
                }
                else
                {
                    _oldCarNo = info.carNo;
                
                    labelInfo.ForeColor = info.color;

                    if (info.carNo != null && info.carNo != String.Empty)
                    {
                        labelCarNumber.ForeColor = info.color;
                        labelCarNumber.Text = info.carNo;
                    }
                    else
                    {
                        labelCarNumber.ForeColor = Color.Black;
                        labelCarNumber.Text = info.frameTime.ToString("T");
                    }

                    labelInfo.Text = info.info;

                    switch (info.access)
                    {
                        case Access.ИгнорироватьАвтомобиль:
                            {
                                pictureBox.Image = _icons[0];
                            }; break;
                        case Access.ДоступЗапрещен:
                            {
                                pictureBox.Image = _icons[1];
                            }; break;
                        case Access.ДоступРазрешен:
                            {
                                pictureBox.Image = _icons[2];
                            }; break;
                        // Any Access value other than the three listed cases gets _icons[3].
                        default:
                            {
                                pictureBox.Image = _icons[3];
                            }; break;
                    }
                }
            }
        }

        /// <summary>
        /// Time of the last result that carried corrected zones or lost cars. An unidentified-car
        /// result arriving within SilentTimeSpan after it does not take the unidentified branch.
        /// </summary>
        private DateTime _lastUpdateTimeNormal = DateTime.MinValue;
        private static readonly TimeSpan SilentTimeSpan = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Runs on each tick of the shared timer and is also called directly from AddCarInfo. It
        /// walks from first, unlinking entries past localTimeToDelete and unidentified entries
        /// older than five seconds, until it reaches the entry whose carNo equals _oldCarNo. It
        /// then takes the next entry, wrapping to first at the tail, and shows it. Entries after
        /// the match are left for a later tick.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            lock (lockObj)
            {
                CarInfo curInfo = first;

                while (curInfo != null)
                {
                    // нужно удалить элемент
                    if (DateTime.Now > curInfo.localTimeToDelete
                        || (curInfo.carNo == _unnCarNo && DateTime.Now > curInfo.addTime + MaxShowUncknowNumberTimeSpan))
                    {
                        // Unlink by patching the neighbour or the head/tail. curInfo.next is
                        // untouched, so the walk continues from it.
                        if (curInfo.prev == null)
                        {
                            first = curInfo.next;
                        }
                        else
                        {
                            curInfo.prev.next = curInfo.next;
                        }

                        if (curInfo.next == null)
                        {
                            last = curInfo.prev;
                        }
                        else
                        {
                            curInfo.next.prev = curInfo.prev;
                        }

                        curInfo = curInfo.next;
                    }
                    else
                    {
                        // This is the entry currently shown, so the one after it is shown next.
                        // Example: with A, B, C in the list and B shown, C is chosen; with C
                        // shown, the walk wraps to A.
                        if (curInfo.carNo == _oldCarNo)
                        {
                            if (curInfo.next == null)
                            {
                                curInfo = first;
                            }
                            else
                            {
                                curInfo = curInfo.next;
                            }
                            break;
                        }

                        curInfo = curInfo.next;
                    }
                }

                // случай, когда пропал последний элемент
                if (curInfo == null)
                {
                    // No match was found (the shown entry expired or _oldCarNo held the marker),
                    // so restart at first. first may be null, which gives the idle view.
                    curInfo = first;
                }

                ShowInfo1(curInfo);
            }
        }

        /// <summary>
        /// Matches by carNo. An existing entry keeps its position and takes the new text, colour,
        /// access, frame time and timestamps; otherwise the node is appended at the tail. Within
        /// one result, a repeated number overwrites the earlier one.
        /// </summary>
        private void UpdateInfo(CarInfo info)
        {
            lock (lockObj)
            {
                CarInfo curInfo = first;
                while (curInfo != null)
                {
                    if (curInfo.carNo == info.carNo)
                    {
                        curInfo.color = info.color;
                        curInfo.info = info.info;
                        curInfo.access = info.access;
                        curInfo.frameTime = info.frameTime;

                        curInfo.localTimeToDelete = info.localTimeToDelete;
                        curInfo.addTime = info.addTime;

                        return;
                    }
                    curInfo = curInfo.next;
                }

                if (last == null)
                {
                    first = last = info;
                }
                else
                {
                    last.next = info;
                    info.prev = last;
                    last = info;
                }
            }
        }

        /// <summary>
        /// Removes every entry whose localTimeToDelete differs from newDeleteTime. AddCarInfo
        /// stamps all entries of one result with the same deleteTime, so afterwards the list holds
        /// only the cars of the latest result.
        /// </summary>
        private void ClearCarNo(DateTime newDeleteTime)
        {
            lock (lockObj)
            {
                CarInfo curInfo = first;

                while (curInfo != null)
                {
                    if (curInfo.localTimeToDelete != newDeleteTime)
                    {
                        if (curInfo.prev == null)
                        {
                            first = curInfo.next;
                        }
                        else
                        {
                            curInfo.prev.next = curInfo.next;
                        }
                        if (curInfo.next == null)
                        {
                            last = curInfo.prev;
                        }
                        else
                        {
                            curInfo.next.prev = curInfo.prev;
                        }
                    }
                    // A removed node still holds its next link, so the walk advances correctly
                    // after an unlink.
                    curInfo = curInfo.next;
                }
            }
        }
        


        private delegate void AddCarInfoHandler(Common.Core.RecogResultBase result);
        // Добавить информацию о распознанном автомобиле
        public override void AddCarInfo(Common.Core.RecogResultBase value)
        {
            // Off the UI thread the call is re-posted with BeginInvoke; a failure to post is
            // logged, not rethrown.
            if (InvokeRequired)
            {
                try
                {
                    AddCarInfoHandler d = new AddCarInfoHandler(AddCarInfo);
                    this.BeginInvoke(d, value);
                }
                catch (Exception ex)
                {
                    Alrelin.Extentions.Loging.Log.AddLog(ex, "Неожидаемое исключение при добавлении информации о автомобиле");
                }
            }
            else
            {

                TimeSpan tsToDelete;

                lock (_s_loskObjOptions)
                {
                    // Snapshot of the shared lifetime, taken under the static lock.
                    tsToDelete = TimeSpanToDelete;
                }

                DateTime nowTime = DateTime.Now;
                // Example: with IfaceShowCarNoTime = 10, an entry added at 12:00:00 expires at
                // 12:00:10 unless a later result replaces it first.
                DateTime deleteTime = nowTime + tsToDelete;

                // Precondition: value must be a RecogResult, otherwise this cast throws
                // InvalidCastException.
                RecogResult result = (RecogResult)value;
                _frameTime = result.frameTime;

                // Subscribes the tick handler on the first result only; Stop undoes this.
                if (!_timerOnStart)
                {
                    _timerOnStart = true;
                    Timer1000.Instance.Tick += _timer_Tick;
                }
                
                // The unidentified entry is shown only if more than SilentTimeSpan has passed
                // since the last normal update. Example: a normal update at 12:00:00.5 and an
                // unidentified report at 12:00:01.2 (0.7 s later) skip this branch and fall
                // through to the zone and lost-car checks.
                if (result.undefCar
                    && DateTime.Now > _lastUpdateTimeNormal + SilentTimeSpan )
                {
                    UpdateInfo(new CarInfo(_unnCarNo, _unnCarMessage, DBCache.DefaultPolicyDscr.GroupСolor,
                        result.frameTime, Access.Неизвестно,
                        deleteTime, nowTime));
                    // Leaves the unidentified entry as the only one in the list.
                    ClearCarNo(deleteTime);

                    return;
                }
                else if (result.correctionsZones != null && result.correctionsZones.Length > 0)
                {
                    // Corrected zones take priority over lost cars; each zone creates or updates
                    // one entry.
                    _lastUpdateTimeNormal = DateTime.Now;
                    int count = result.correctionsZones.Length;
                    for (int i = 0; i < count; i++)
                    {
                        CarnoZones corZone = result.correctionsZones[i];
                        UpdateInfo(new CarInfo(corZone.carNo, corZone.info.Information, corZone.info.GroupСolor,
                            result.frameTime, AccessConventer.ConvertToAccess(corZone.info.GroupAccess),
                            deleteTime, nowTime));
                    }
                    ClearCarNo(deleteTime);
                    // With a single car it is shown now instead of on the next tick. Whether or
                    // not _oldCarNo matches, the tick lands on first, which is that only entry.
                    if (count == 1)
                    {
                        _timer_Tick(null, null);
                    }
                }
                else if (result.lostCars != null && result.lostCars.Length > 0)
                {
                    // Same as the zone branch, but using the result's lost cars, and reached only
                    // when there are no corrected zones. A result with neither leaves the list as
                    // it is.
                    _lastUpdateTimeNormal = DateTime.Now;
                    int count = result.lostCars.Length;
                    for (int i = 0; i < count; i++)
                    {
                        CarDescription cd = result.lostCars[i];
                        UpdateInfo(new CarInfo(cd.carNo, cd.groupDescription.Information, cd.groupDescription.GroupСolor,
                            result.frameTime, AccessConventer.ConvertToAccess(cd.groupDescription.GroupAccess),
                            deleteTime, nowTime));
                    }
                    ClearCarNo(deleteTime);
                    if (count == 1)
                    {
                        _timer_Tick(null, null);
                    }
                }
            }
        }

        private delegate void StopDelegate();
        /// <summary>
        /// Resets the labels, the icon and the list to the idle state and unsubscribes from the
        /// timer, on the UI thread. With _frameTime at MinValue, the idle view shows an empty
        /// number.
        /// </summary>
        public override void Stop()
        {
            if (InvokeRequired)
            {
                StopDelegate d = new StopDelegate(Stop);
                this.BeginInvoke(d);
            }
            else
            {
                labelCarNumber.Text = null;
                labelInfo.Text = null;
                pictureBox.Image = null;
                _oldCarNo = "-|--";
                _frameTime = DateTime.MinValue;
                _lastUpdateTimeNormal = DateTime.MinValue;

                first = last = null;

                if (_timerOnStart)
                {
                    Timer1000.Instance.Tick -= _timer_Tick;
                    _timerOnStart = false;
                }
            }
        }



        private delegate void ColorHandler(Color color);
        /// <summary>
        /// Paints the background of the icon and both labels, marshalled to the UI thread.
        /// </summary>
        private void SetLabelColor(Color color)
        {
            if (InvokeRequired)
            {
                ColorHandler d = new ColorHandler(SetLabelColor);
                this.BeginInvoke(d, color);
            }
            else
            {
                pictureBox.BackColor = color;
                labelCarNumber.BackColor = color;
                labelInfo.BackColor = color;
            }
        }

        private bool _inFocus = false;
        private readonly Color _backColor;
        /// <summary>
        /// The highlight colour is used only when both inFocus and FocusVisible are true; otherwise
        /// the background captured in the constructor is restored.
        /// </summary>
        public override bool inFocus
        {
            set 
            {
                _inFocus = value;
                if (value && _focusVisible)
                {
                    SetLabelColor(_focusBackColor);
                }
                else
                {
                    SetLabelColor(_backColor);
                }
            }
            get { return _inFocus; }
        }

        private string _channelName;
        public override string ChannelName
        {
            set
            {
                _channelName = value;
            }
            get { return _channelName; }
        }

        private readonly Color _focusBackColor = Color.FromArgb(105, 203, 105);
        private bool _focusVisible = true;
        public override bool FocusVisible
        {
            set
            {
                _focusVisible = value;
                if (_focusVisible && _inFocus)
                {
                    SetLabelColor(_focusBackColor);
                }
                else
                {
                    SetLabelColor(_backColor);
                }
            }
            get { return _focusVisible; }
        }

        /// <summary>
        /// Builds the layout, hooks the cache, options and lost-car events, and loads the four
        /// icons from embedded resources located relative to this type's namespace. The options
        /// handler runs once here so the shared lifetime is set before the first result arrives.
        /// </summary>
        public RecogResControl(int channelIndex)
        {
            InitializeComponent();

            DBCache.CacheFlashed += DBCache_CacheFlashed;
            DCRServerOptions.IfaceOptionsChanged += DCRServerOptions_IfaceOptionsChanged;

            lastNumbers = new ArrayList(MaxCarsNoCountInDropDownList);
            _id = channelIndex;
            // Captured after InitializeComponent, so it is the label's designer background; the
            // focus setters restore it.
            _backColor = labelCarNumber.BackColor;
            this.Dock = DockStyle.Fill;

            _icons = new Bitmap[4];
            _icons[0] = new Bitmap(this.GetType(), "1_big.ico");
            _icons[1] = new Bitmap(this.GetType(), "2_big.ico");
            _icons[2] = new Bitmap(this.GetType(), "3_big.ico");
            _icons[3] = new Bitmap(this.GetType(), "4_big.ico");

            _frameTime = DateTime.MinValue;

            _timerOnStart = false;
            
            DCRServerOptions_IfaceOptionsChanged();
            AlertDispather.Instance.CarLostMessage += Instance_CarLostMessage;
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null) 
            {
                components.Dispose();
            }

            if (disposing)
            {
                AlertDispather.Instance.CarLostMessage -= Instance_CarLostMessage;
            }

            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.labelCarNumber = new SqueeezeLabel();
            this.labelInfo = new SqueeezeLabel();
            this.splitter1 = new Splitter();
            this.pictureBox = new PictureBox();
            this.SuspendLayout();

            this.labelCarNumber.BorderStyle = BorderStyle.FixedSingle;
            this.labelCarNumber.Dock = DockStyle.Left;
            this.labelCarNumber.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelCarNumber.Location = new Point(40, 0);
            this.labelCarNumber.Name = "labelCarNumber";
            this.labelCarNumber.Size = new Size(128, 48);
            this.labelCarNumber.TabIndex = 0;
            this.labelCarNumber.MouseHover += new EventHandler(labelCarNumber_MouseHover);

            this.labelInfo.BackColor = SystemColors.Control;
            this.labelInfo.BorderStyle = BorderStyle.FixedSingle;
            this.labelInfo.Dock = DockStyle.Fill;
            this.labelInfo.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.labelInfo.ForeColor = SystemColors.ControlText;
            this.labelInfo.Location = new Point(168, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(120, 48);
            this.labelInfo.TabIndex = 1;

            this.splitter1.BackColor = Color.Black;
            this.splitter1.Location = new Point(168, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(1, 48);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;

            this.pictureBox.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox.Dock = DockStyle.Left;
            this.pictureBox.Location = new Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new Size(40, 48);
            this.pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox.TabIndex = 3;
            this.pictureBox.TabStop = false;
            this.pictureBox.Resize += new EventHandler(pictureBox1_Resize);

            this.Controls.Add(this.splitter1);
            this.Controls.Add(labelInfo);
            this.Controls.Add(labelCarNumber);
            this.Controls.Add(this.pictureBox);
            this.Name = "RecogResControl";
            this.Size = new Size(288, 48);
            this.Resize += new EventHandler(RecogResControl_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        private const int MaxCarsNoCountInDropDownList = 10;

        private DateTime _frameTime;

        /// <summary>
        /// Keeps the icon square: its width follows its height.
        /// </summary>
        private void pictureBox1_Resize(object sender, EventArgs e)
        {
            pictureBox.Width = pictureBox.Height;
        }

        private void DBCache_CacheFlashed()
        {
        }

        private void RecogResControl_Resize(object sender, EventArgs e)
        {
            // The number label takes 12/50 of the width, using integer division. At the designer
            // width of 288 that is 3456 / 50 = 69 pixels.
            labelCarNumber.Width = (this.Width * 12) / 50;
        }

        /// <summary>
        /// Pops up the remembered numbers in a form that is as wide as the label and one label
        /// height tall per entry, placed over the label. For example, 3 entries on a 48-pixel label
        /// give a 144-pixel form.
        /// </summary>
        private void labelCarNumber_MouseHover(object sender, EventArgs e)
        {
            if (lastNumbers.Count > 0)
            {
                Form form = new OldCarNumbersForm(lastNumbers);
                form.Size = new Size(labelCarNumber.Width, lastNumbers.Count * labelCarNumber.Height);
                form.Location = labelCarNumber.PointToScreen(new Point(0, 0));
                form.Show();
            }
        }

        /// <summary>
        /// Records a lost car for this channel; unidentified cars are recorded only when the
        /// options ask to memorize them. At ten entries the oldest is dropped first. The printable
        /// name is then added unless the last stored entry equals car.carNo.
        /// </summary>
        private void Instance_CarLostMessage(ref CarDescription car)
        {
            if (car.channelIndex != _id || (car.IsUnidentified && !DCRServerOptions.NeedMemorazeUnkCars))
            {
                return;
            }

            if (lastNumbers.Count > 9)
            {
                lastNumbers.RemoveAt(0);
            }
            if (lastNumbers.Count > 0)
            {
                if ((string)lastNumbers[lastNumbers.Count - 1] != car.carNo)
                {
                    lastNumbers.Add(car.PrintableName);
                }
            }
            else
            {
                lastNumbers.Add(car.PrintableName);
            }
        }

        /// <summary>
        /// Recomputes the shared display lifetime: MaxTimeSpan when numbers are always shown,
        /// otherwise IfaceShowCarNoTime seconds (for example, 15 gives 00:00:15).
        /// </summary>
        private void DCRServerOptions_IfaceOptionsChanged()
        {
            TimeSpan newVal;
            if (DCRServerOptions.IfaceShowCarNoAlways)
            {
                newVal = MaxTimeSpan;
            }
            else
            {
                int newint = DCRServerOptions.IfaceShowCarNoTime;
                newVal = new TimeSpan(0, 0, newint);
            }

            SetTimeSpanToDelete(newVal);
        }
    }
}
