/*
 * Draws one day of detected events as a horizontal timeline of vertical lines, with pixel x mapped
 * linearly between _minTime (midnight) and _maxTime (23:59:59). SetEvents loads the day's events,
 * and Instance_CarSavedToHardDrive appends new ones as AlertDispather reports them. The mouse
 * drives the view: dragging selects the range _time1.._time2 and raises TimeRangeChoosen, a click
 * without movement moves the cursor through SetFocus, and the right button opens a context menu
 * that works with the cursor. All drawing goes into an off-screen bitmap in OnPaintBackground,
 * which is then copied to the screen. Shared fields are guarded by a lock on _sync.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Alrelin.AppFramework.Core.Lock;
using Alrelin.AppFramework.BalloonCS;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Archive
{
	/// <summary>
	/// Summary description for DetectedEventsBar.
	/// </summary>
	public class DetectedEventsBar : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Colors for the range border markers, the background outside the selection and the shaded
        /// band between the borders.
        /// </summary>
        private static readonly System.Drawing.Color _s_bordersColor = System.Drawing.Color.FromArgb(255, 255, 255);
        private static readonly System.Drawing.Color _s_backgColor = System.Drawing.Color.FromArgb(0, 0, 0);
        private static readonly System.Drawing.Color _s_backgColorSelected = System.Drawing.Color.FromArgb(125, 125, 125);
        private static readonly System.Drawing.Brush _s_backgBrush        = new System.Drawing.SolidBrush(_s_backgColor);
        private static readonly System.Drawing.Brush _s_backgBrushSelected = new System.Drawing.SolidBrush(_s_backgColorSelected);

        /// <summary>
        /// Normal events inside the selected band use this color; outside it they use
        /// _s_normalStateColorSelected, so the "Selected" variants mark events outside the range.
        /// </summary>
        public static readonly System.Drawing.Color _s_normalStateColor         = System.Drawing.Color.FromArgb(0, 0, 255);
        private static readonly System.Drawing.Color _s_normalStateColorSelected = System.Drawing.Color.FromArgb(70, 130, 180);

        public static  readonly System.Drawing.Color _s_unkStateColor         = System.Drawing.Color.FromArgb(255, 0, 0);
        private static readonly System.Drawing.Color _s_unkStateColorSelected = System.Drawing.Color.FromArgb(199, 21, 133);
        public static readonly System.Drawing.Color _s_cursorColor = System.Drawing.Color.FromArgb(0, 255, 127);

        /// <summary>
        /// One second short of 24 hours, so date + FullDay is 23:59:59 of the same day; this is the
        /// span of the timeline scale.
        /// </summary>
        public static readonly TimeSpan FullDay = new TimeSpan(23, 59, 59);

        /// <summary>
        /// DateTimeCallback is the type of _GetPlayerTime, which menuItemGoPl_Click calls to read
        /// the player position.
        /// </summary>
        public delegate DateTime DateTimeCallback();
        public delegate void DateTimeHandler(DateTime time);
        public event DateTimeHandler TimeOnFocus;
        public event DateTimeHandler PlayerTimeSetted;
        public event DateTimeHandler DateChanged;
        public event DateRangeEventHandler TimeRangeChoosen;

        /// <summary>
        /// Lock object for _events, the time fields, _mode and _onPaint, which UI handlers and the
        /// AlertDispather callback both touch.
        /// </summary>
        NamedObject _sync = new NamedObject("Синхронизация DetectedEventsBar");

        #region Private fields

        ContextMenu contextMenu;
        MenuItem menuItemT0;
        MenuItem menuItemTk;
        MenuItem menuItem3;
        MenuItem menuItemSetPl;
        MenuItem menuItemGoPl;
        private HoverBalloon _baloon;
        /// <summary>
        /// Holds DriveEventsRequester.Event items. Null means no day is loaded: painting then shows
        /// only BackColor, and mouse selection is skipped.
        /// </summary>
        ArrayList _events;
        /// <summary>
        /// Bounds of the timeline scale: midnight and 23:59:59 of the loaded day, or both
        /// DateTime.MinValue after SetEvents(null).
        /// </summary>
        DateTime _minTime;
        DateTime _maxTime;
        /// <summary>
        /// Selection bounds, which may be in either order. A bound equal to DateTime.MinValue is
        /// not drawn, and the shaded band needs both bounds set.
        /// </summary>
        DateTime _time1;
        DateTime _time2;
        /// <summary>
        /// Focused time, drawn as the green marker. DateTime.MinValue hides it.
        /// </summary>
        DateTime _cursor;

        DateTimeCallback _GetPlayerTime;

        Bitmap   _backgroundBmp;
        Graphics _backgroundGraphics;

		/// <summary>
		/// In Authomatic mode, mouse selection and the context menu are off. The mode is switched
		/// only by SetAutomaticMode and SetUserInteractionMode.
		/// </summary>
		private enum Mode
		{
			UserInteraction,
			Authomatic
		}

		private Mode _mode;
        /// <summary>
        /// Maximum number of event descriptions in the balloon. Once the limit is reached, the next
        /// match is replaced by TEXT_DESCRIPTION_ETS.
        /// </summary>
        const int MaxStringsInHint = 30;
		const string TEXT_DESCRIPTION_NONE = "-";
		const string TEXT_DESCRIPTION_ETS = "...";
        #endregion

        /// <summary>
        /// True from a mouse press until its release. OnMouseMove updates the selection only while
        /// this flag is set.
        /// </summary>
        private bool _onPaint = false;
        /// <summary>
        /// Time under the pointer when a button was pressed. It is reset to MinValue after a
        /// finished drag, and OnMouseUp ignores a release while it is MinValue.
        /// </summary>
        private DateTime _mouseDownPosition;
        private const int _c_offset = 2;
        /// <summary>
        /// Delegate used by SetEvents to post Invalidate through BeginInvoke.
        /// </summary>
        private delegate void InvalideteHandler();

        /// <summary>
        /// Конструктор
        /// </summary>
		public DetectedEventsBar(DateTimeCallback GetPlayerTime)
		{
			InitializeComponent();

            this.Dock = System.Windows.Forms.DockStyle.Fill;
			_mode = Mode.UserInteraction;
			AlertDispather.Instance.CarSavedToHardDrive += new AlertDispather.CarLostMessageHandler(Instance_CarSavedToHardDrive);

			// The initial selection covers today from midnight to 23:59:59, but nothing is drawn
			// until SetEvents supplies events.
			_time1 = DateTime.Now.Date;
			_time2 = DateTime.Now.Date + FullDay;

            // May be null; menuItemGoPl_Click checks it before calling.
            _GetPlayerTime = GetPlayerTime;
		}

        /// <summary>
        /// Обработчик события создания дескриптора контрола
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Создание подсказки

            _baloon = new HoverBalloon();
            // The balloon is created only here, once a handle exists, which is why OnResize
            // touches it only when Created is true.
            _baloon.SetToolTip(this, false);

            // Создание графического буфера

            UpdateBackgroundUtils();
        }

        /// <summary>
        /// Обновление графического буфера
        /// </summary>
        private void UpdateBackgroundUtils()
        {
            // A zero-sized bitmap cannot be created, so the previous buffer is kept until the
            // control has a real size.
            if (Width == 0 || Height == 0) return;

            // The old bitmap and graphics are disposed before they are replaced, so each resize
            // does not leak GDI resources.
            if (_backgroundBmp != null) _backgroundBmp.Dispose();
            if (_backgroundGraphics != null) _backgroundGraphics.Dispose();

            _backgroundBmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            _backgroundGraphics = Graphics.FromImage(_backgroundBmp);
        }

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Detaching from the singleton dispatcher stops it from keeping this control
				// reachable and from calling it after disposal.
				AlertDispather.Instance.CarSavedToHardDrive -= new AlertDispather.CarLostMessageHandler(Instance_CarSavedToHardDrive);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Left empty on purpose: all drawing happens in OnPaintBackground, and not calling
		/// base.OnPaint means the Paint event is not raised.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

        /// <summary>
        /// Отрисовка параметров на графике
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Holding the lock keeps SetEvents and Instance_CarSavedToHardDrive from changing the
            // list or the bounds in the middle of a draw.
            lock (_sync)
            {
                if (_events == null)
                {
                    e.Graphics.FillRegion(new SolidBrush(BackColor), new Region(e.ClipRectangle));
                    return;
                }

                using (Pen pen = new Pen(Color.Black))
                {
                    DateTime borderMin, borderMax;
                    // The shaded band and the inside/outside coloring apply only when both bounds
                    // are set.
                    bool borders = (_time1 != DateTime.MinValue) && (_time2 != DateTime.MinValue);

                    // The bounds are put in order because SetBorders and the menu items can leave
                    // _time1 later than _time2.
                    if (_time1 > _time2) { borderMin = _time2; borderMax = _time1; }
                    else { borderMin = _time1; borderMax = _time2; }

                    // Only the clip rectangle is cleared in the buffer, yet the whole bitmap is
                    // copied at the end, so areas outside the clip keep their earlier drawing.
                    _backgroundGraphics.FillRegion(_s_backgBrush, new Region(e.ClipRectangle));

                    if (borders)
                    {
                        // x2 is the band width. With Width 528, 06:00 maps to 132 and 12:00 to
                        // 264, so the band is 132 pixels wide.
                        int x1 = GetCoorinateFromTime(borderMin);
                        int x2 = GetCoorinateFromTime(borderMax) - x1;
                        _backgroundGraphics.FillRegion(_s_backgBrushSelected, new Region(new Rectangle(x1, 0, x2, Height)));
                    }

                    // Unknown events are drawn first, so a normal event on the same pixel column
                    // paints over them.
                    foreach (DriveEventsRequester.Event e1 in _events)
                    {
                        if (e1.Unknown)
                        {
                            // The comparisons are strict, so an event exactly on a border gets the
                            // outside color.
                            if (borders && e1.time > borderMin && e1.time < borderMax)
                            {
                                DrawLine(_backgroundGraphics, e1.time, _s_unkStateColor, false, pen);
                            }
                            else
                            {
                                DrawLine(_backgroundGraphics, e1.time, _s_unkStateColorSelected, false, pen);
                            }
                        }
                    }

                    foreach (DriveEventsRequester.Event e1 in _events)
                    {
                        if (e1.Unknown == false)
                        {
                            if (borders && e1.time > borderMin && e1.time < borderMax)
                            {
                                DrawLine(_backgroundGraphics, e1.time, _s_normalStateColor, false, pen);
                            }
                            else
                            {
                                DrawLine(_backgroundGraphics, e1.time, _s_normalStateColorSelected, false, pen);
                            }
                        }
                    }

                    // Borders and the cursor are drawn last, with arrowheads, so they sit on top
                    // of the event lines.
                    if (_time1 != DateTime.MinValue)
                    {
                        DrawLine(_backgroundGraphics, _time1, _s_bordersColor, true, pen);
                    }

                    if (_time2 != DateTime.MinValue)
                    {
                        DrawLine(_backgroundGraphics, _time2, _s_bordersColor, true, pen);
                    }

                    if(_cursor != DateTime.MinValue)
                    {
                        DrawLine(_backgroundGraphics, _cursor, _s_cursorColor, true, pen);
                    }

                    e.Graphics.DrawImage(_backgroundBmp, PointF.Empty);
                }
            }
        }

        /// <summary>
        /// Обработчик события изменения размеров контрола
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // _baloon is null until OnHandleCreated runs, and resizes can happen before that, for
            // example when Dock is set in the constructor.
            if (Created) _baloon.Resize(Handle);

            UpdateBackgroundUtils();

            Invalidate();
        }

        /// <summary>
        /// Формирование подсказки, содержащей все события в районе указанного времени
        /// </summary>
		private string GetDescription(DateTime time)
		{
			// The search window is two pixels' worth of time on each side of the point. With a day
			// range and Width 528, 863,990,000,000 ticks / 528 * 2 = 3,272,689,392 ticks, which is
			// about ±327 seconds.
			TimeSpan range = _maxTime - _minTime;
            long rangeInTicks = range.Ticks / Width * 2;

            DateTime timeMin = time.AddTicks(-rangeInTicks);
            DateTime timeMax = time.AddTicks( rangeInTicks);

			StringBuilder sb = new StringBuilder();
            int n = 0;

            foreach (DriveEventsRequester.Event event1 in _events)
            {
                // Events without a description are neither shown nor counted.
                if (event1.time >= timeMin && event1.time <= timeMax && event1.description != null)
                {
					// A newline goes before every entry except the first, including before the
					// ellipsis marker.
					if (n!=0) sb.Append(Environment.NewLine);

                    // When the 31st match is reached, TEXT_DESCRIPTION_ETS is written in its place
                    // and the scan stops.
                    if (n == MaxStringsInHint)
                    {
						sb.Append(TEXT_DESCRIPTION_ETS);
                        break;
                    }

					sb.Append(event1.description);

                    n++;
                }
            }

			// If no described event is in the window, the balloon shows TEXT_DESCRIPTION_NONE.
			if(n==0)
			{
				return TEXT_DESCRIPTION_NONE;
			}
			else
			{
				return sb.ToString();
			}
		}

        /// <summary>
        /// Обработчик события перемещения указателя мыши над контролом
        /// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

            lock (_sync)
            {
                if (_events != null)
                {
                    // The balloon updates on every move in both modes. Its title is the time under
                    // the pointer, and its text is the nearby events.
                    DateTime time = GetTimeFromCoordinate(e.X);

                    _baloon.Title = time.ToString();
                    _baloon.Text = GetDescription(time);

                    // While dragging, the selection follows the pointer in ascending order. A time
                    // equal to the press position leaves it unchanged.
                    if (_mode == Mode.UserInteraction && _onPaint)
                    {
                        if (time > _mouseDownPosition)
                        {
                            _time1 = _mouseDownPosition;
                            _time2 = time;

                            Invalidate();
                        }
                        else if (time < _mouseDownPosition)
                        {
                            _time1 = time;
                            _time2 = _mouseDownPosition;

                            Invalidate();
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Обработчик события нажатия кнопки мыши над контролом
        /// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

            lock (_sync)
            {
                // A second press during an ongoing drag is ignored.
                if (_onPaint) return;
            }

            if (_mode == Mode.UserInteraction && _events != null)
            {
                // This check is for the cleared state, in which both scale bounds are MinValue.
                if (_minTime == DateTime.MinValue) return;

                DateTime timeClick = GetTimeFromCoordinate(e.X);
                _mouseDownPosition = timeClick;

                _onPaint = true;

                Invalidate();
            }
		}

        /// <summary>
        /// Обработчик события отпускания кнопки мыши
        /// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

            lock (_sync)
            {
                if (_mode == Mode.UserInteraction && _events != null)
                {
                    // A release with no recorded press, such as one after a finished drag, is
                    // ignored.
                    if (_mouseDownPosition == DateTime.MinValue) return;

                    _onPaint = false;

                    DateTime time = GetTimeFromCoordinate(e.X);

                    // Press and release on the same pixel give the same computed time, so this is
                    // a click: it moves the cursor, and SetFocus takes the reentrant lock again.
                    if (_mouseDownPosition == time)
                    {
                        SetFocus(time);
                    }
                    else
                    {
                        // The range is stored in ascending order before it is reported.
                        if (_mouseDownPosition > time)
                        {
                            _time1 = time;
                            _time2 = _mouseDownPosition;
                        }
                        else
                        {
                            _time1 = _mouseDownPosition;
                            _time2 = time;
                        }

                        _mouseDownPosition = DateTime.MinValue;

                        if (TimeRangeChoosen != null)
                        {
                            DateRangeEventArgs e1 = new DateRangeEventArgs(_time1, _time2);
                            // The sender is null here, while the menu handlers pass this.
                            TimeRangeChoosen(null, e1);
                        }

                        Invalidate();
                    }
                }
            }

            // The press is not filtered by button, so a right click first moves the cursor through
            // the code above, and the menu items then act on that cursor.
            if (e.Button == MouseButtons.Right && _mode == Mode.UserInteraction)
            {
                contextMenu.Show(this, new Point(e.X, e.Y));
            }
		}

        /// <summary>
        /// Вычисление горизонтального положения указанного времени на контроле
        /// </summary>
        private int GetCoorinateFromTime(DateTime time)
		{
			// This is a linear map: 06:00 with Width 528 gives 528 * 21600 s / 86399 s = 132.
			// Times outside the scale give x values off the control, so DrawLine clamps before
			// calling this.
			long ticks = (time - _minTime).Ticks;
			return (int)((Width * ticks) / (_maxTime - _minTime).Ticks);
		}

        /// <summary>
        /// Вычисление времени для указанной горизонтальной позиции на контроле
        /// </summary>
        private DateTime GetTimeFromCoordinate(int x)
		{
			// This is the inverse map: x = 132 gives 86399 s * 132 / 528 = 21599.75 s, or
			// 05:59:59.75. A round trip through both maps drifts by less than a pixel's worth of
			// time.
			return new DateTime(((_maxTime.Ticks - _minTime.Ticks) * x) / Width + _minTime.Ticks);
		}

        /// <summary>
        /// Отрисовка маркера времени на контроле
        /// </summary>
        private void DrawLine(Graphics g, DateTime time, Color color, bool withArrows, Pen pen)
        {
            // Markers outside the loaded day are pinned to the left or right edge.
            if (time > _maxTime) time = _maxTime;
            else if (time < _minTime) time = _minTime;

            // The pen is shared across calls, so each marker sets its own color.
            pen.Color = color;

            int x1 = GetCoorinateFromTime(time);
            // Height - 1 keeps the bottom end and its arrow inside the client area.
            int height = Height - 1;
            Point from = new Point(x1, 0), to = new Point(x1, height);
            g.DrawLine(pen, from, to);

            if (withArrows)
            {
                // Each arrowhead is a triangle 4 pixels wide and 2 pixels tall, pointing into the
                // bar from the top and the bottom edges.
                Point[] arrowTop = new System.Drawing.Point[] {	new Point(x1 - 2, 0), 
																new Point(x1 + 2, 0), 
																new Point(x1, 2), 
																new Point(x1 - 2, 0)};

                Point[] arrowBottom = new Point[] {	new Point(x1 - 2, height), 
													new Point(x1 + 2, height), 
													new Point(x1, height - 2), 
													new Point(x1 - 2, height)};

                g.DrawPolygon(pen, arrowTop);
                g.DrawPolygon(pen, arrowBottom);
            }
        }

        /// <summary>
        /// Установка фокуса на указанное время (cursor)
        /// </summary>
        public void SetFocus(DateTime time)
        {
            lock (_sync)
            {
                // Does nothing while no day is loaded. Otherwise the cursor moves and the handlers
                // below are raised.
                if (_events != null)
                {
                    _cursor = time;

                    // DateChanged is raised, with that day's midnight, before TimeOnFocus, and
                    // only when the time falls on a different day than the loaded one.
                    if (time.Date != _maxTime.Date)
                    {
                        if (DateChanged != null) DateChanged(time.Date);
                    }
                    if (TimeOnFocus != null) TimeOnFocus(time);

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Установка границ контрола
        /// </summary>
        public void SetBorders(DateTime minTime, DateTime maxTime)
        {
			lock(_sync)
			{
	            // The bounds are stored as given, unordered and without raising TimeRangeChoosen;
	            // painting puts them in order.
	            _time1 = minTime;
				_time2 = maxTime;
				Invalidate();
			}
        }

        // Режимы работы контрола

        /// <summary>
        /// Установка в режим воспроизведения
        /// </summary>
        public void SetAutomaticMode(DateTime borderMin, DateTime borderMax)
        {
            lock (_sync)
            {
                // The borders are set and the cursor moves to borderMin, which can raise
                // DateChanged and TimeOnFocus while the lock is held.
                _mode = Mode.Authomatic;
                _time1 = borderMin;
                _time2 = borderMax;

                SetFocus(borderMin);
                Invalidate();
            }
        }

        /// <summary>
        /// Установка в режим работы с пользователем
        /// </summary>
        public void SetUserInteractionMode()
        {
            lock (_sync)
            {
                _mode = Mode.UserInteraction;
            }
        }

        /// <summary>
        /// Получение событий обнаружения состояний 
        /// </summary>
        public void SetEvents(DateTime date, DriveEventsRequester.Event[] events)
        {
            InvalideteHandler handler;
            
            lock (_sync)
            {
                // A null array clears the view: both scale bounds become MinValue, which also
                // makes Instance_CarSavedToHardDrive reject every time.
                if (events == null)
                {
                    _events = null;
                    _minTime = DateTime.MinValue;
                    _maxTime = DateTime.MinValue;
                }
                else
                {
                    // The array is copied into a new ArrayList, so later additions do not touch
                    // the caller's array.
                    _events = new ArrayList(events);

                    DateTime date1 = date.Date;

                    // The date is truncated to midnight, so any time of day selects the same
                    // one-day scale.
                    _minTime = date1;
                    _maxTime = date1 + FullDay;
                }
            }

            // Invalidate is posted through BeginInvoke after the lock is released, so SetEvents
            // can be called from a thread other than the UI thread.
            handler = new InvalideteHandler(Invalidate);
            BeginInvoke(handler);
        }

        /// <summary>
        /// Обработчик события сохранения нового состояния на диск
        /// </summary>
		private void Instance_CarSavedToHardDrive(ref CarDescription car)
		{
            lock (_sync)
            {
                // Only events strictly inside the loaded day are added. When nothing is loaded,
                // both bounds are MinValue and no time passes this test.
                if (car.time > _minTime && car.time < _maxTime)
                {
                    _events.Add(new DriveEventsRequester.Event(ref car));

                    Invalidate();
                }
            }
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemT0 = new System.Windows.Forms.MenuItem();
            this.menuItemTk = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemSetPl = new System.Windows.Forms.MenuItem();
            this.menuItemGoPl = new System.Windows.Forms.MenuItem();
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemT0,
            this.menuItemTk,
            this.menuItem3,
            this.menuItemSetPl,
            this.menuItemGoPl});
            // 
            // menuItemT0
            // 
            this.menuItemT0.Index = 0;
            this.menuItemT0.Text = "Установить время курсора как начальное время";
            this.menuItemT0.Click += new System.EventHandler(this.menuItemT0_Click);
            // 
            // menuItemTk
            // 
            this.menuItemTk.Index = 1;
            this.menuItemTk.Text = "Установить время курсора как конечное время";
            this.menuItemTk.Click += new System.EventHandler(this.menuItemTk_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // menuItemSetPl
            // 
            this.menuItemSetPl.Index = 3;
            this.menuItemSetPl.Text = "Установить время плеера на время курсора";
            this.menuItemSetPl.Click += new System.EventHandler(this.menuItemSetPl_Click);
            // 
            // menuItemGoPl
            // 
            this.menuItemGoPl.Index = 4;
            this.menuItemGoPl.Text = "Установить курсор на время плеера";
            this.menuItemGoPl.Click += new System.EventHandler(this.menuItemGoPl_Click);
            // 
            // DetectedEventsBar
            // 
            this.Name = "DetectedEventsBar";
            this.Size = new System.Drawing.Size(528, 32);

		}
		#endregion

        private void menuItemT0_Click(object sender, EventArgs e)
        {
            lock (_sync)
            {
                // Sets the start border to the cursor without reordering, so _time1 can end up
                // later than _time2.
                _time1 = _cursor;
                if (TimeRangeChoosen != null) TimeRangeChoosen(this, new DateRangeEventArgs(_time1, _time2));
            }

            Invalidate();
        }

        private void menuItemTk_Click(object sender, EventArgs e)
        {
            lock (_sync)
            {
                // Sets the end border to the cursor; as with the start border, the order is left
                // as it is.
                _time2 = _cursor;
                if (TimeRangeChoosen != null) TimeRangeChoosen(this, new DateRangeEventArgs(_time1, _time2));
            }

            Invalidate();
        }

        private void menuItemSetPl_Click(object sender, EventArgs e)
        {
            lock (_sync)
            {
                // Hands the cursor time to the PlayerTimeSetted subscribers.
                if (PlayerTimeSetted != null) PlayerTimeSetted(_cursor);
            }
        }

        private void menuItemGoPl_Click(object sender, EventArgs e)
        {
            // The reverse of menuItemSetPl_Click: it reads the player time through the callback
            // and moves the cursor there.
            if (_GetPlayerTime != null) SetFocus(_GetPlayerTime());
        }
    }
}
