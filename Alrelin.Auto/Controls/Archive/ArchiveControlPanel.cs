/*
 * Lets the user choose a start and end time for recognition over archived records, shows the
 * events found for one day in an events bar, and steps through a three-mode cycle driven by the
 * start button. The current mode is stored only as the start button's text, so State and the
 * button's caption are always the same thing. Date and channel changes are packed into an
 * UpdateState and handed to _thWorker; its callback UpdateEvents reads the channels and times
 * through Invoke, queries DriveEventsRequester and posts the results back with BeginInvoke. The
 * host supplies callbacks for the chosen channels and the player time, handles ExportEvent and
 * TimeFocused, and calls SetTime to advance the progress bar.
 */
using System;
using System.Collections;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.BaseControls;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Net;

namespace Alrelin.Auto.Controls.Archive
{
    public partial class ArchiveControlPanel : UserControl
    {
        #region Fields

        /// <summary>
        /// Day last requested for the events bar; a channel change reloads this same day.
        /// </summary>
        private DateTime _showedDate;
        /// <summary>
        /// Host callback for the selected channels; UpdateEvents does nothing while it is null.
        /// </summary>
        private BitArrayCallback GetChoosenChannels;
        private GetTimeCallback GetCurrentPlayerTime;

        /// <summary>
        /// Last time passed to SetTime; buttonPlToDB_Click uses its date to load and focus that
        /// day.
        /// </summary>
        private DateTime _settedTime;
        /// <summary>
        /// Event times for the selected channels, or null to clear the marks; it is written before
        /// UpdateCalendarInternal is queued and read when that call runs.
        /// </summary>
        private DateTime[] _boldedTimes;

        /// <summary>
        /// Текст в кнопке старта; т.к. текст используется при получении состояния системы, то нельзя его менять
        /// </summary>
        private const string TEXT_START = "Старт";
        /// <summary>
        /// Текст в кнопке остановки; т.к. текст используется при получении состояния системы, то нельзя его менять
        /// </summary>
        private const string TEXT_STOP = "Стоп";
        /// <summary>
        /// Текст в кнопке, обозначающей возможности выбраза каналов; т.к. текст используется при получении состояния системы, то нельзя его менять
        /// </summary>
        private const string TEXT_CHANNEL_CHOOSE = "Выбор каналов";

        /// <summary>
        /// Time last focused in the events bar; DateTime.MinValue means nothing is focused yet, and
        /// the start and end buttons in the database group then do nothing.
        /// </summary>
        private DateTime _focusedDBTime;

        #endregion

        /// <summary>
        /// Raised by the start button with the mode that follows the current one. The click handler
        /// never assigns State itself, so the mode changes only if a handler sets it.
        /// </summary>
        public event ExportEventHandler ExportEvent;

        public delegate void ExportEventHandler(Mode mode);

        public delegate System.Collections.BitArray BitArrayCallback();

        public delegate DateTime GetTimeCallback();

        /// <summary>
        /// {0} receives the earliest allowed event time and {1} a program name; shown when the
        /// whole range is older than the retention limit.
        /// </summary>
        private string STR_MASK_MESSAGE1 = "Указанный временной диапазон не попадает во время хранения записей в базе данных." +
        " Минимальное допустимое время события - {0}.\r\n\r\nДля изменения времени хранения записей в базе данных воспользуйтесь конфигуратором базы данных, запускаемом из программы '{1}', пункт меню 'Программа->Конфигурация БД'.";

        /// <summary>
        /// Shown when only the start is too old; answering Yes moves the start time to the earliest
        /// allowed time.
        /// </summary>
        private string STR_MASK_MESSAGE2 = "Время начала распознавания не попадает во время хранения записей в базе данных." +
        "  Минимальное допустимое время события - {0}, установить это время на начальное?\r\n\r\nДля изменения времени хранения записей в базе данных воспользуйтесь конфигуратором базы данных, запускаемом из программы '{1}', пункт меню 'Программа->Конфигурация БД'.";

        #region Работа с DetectedEventsBar

        /// <summary>
        /// The first OnChannelChange call initialises the view to today instead of queuing a
        /// channel update.
        /// </summary>
        private bool _firstTimeChannelChange = true;

        private ThreaderWorker _thWorker;

        #endregion

        #region Инициализация

        /// <summary>
        /// InitializeComponent must run first, because it creates the panels that the events bar
        /// and the time controls are added to. State is assigned only after T0, Tk and _eventsBar
        /// exist, because the ChannelChoose setter touches all three.
        /// </summary>
        public ArchiveControlPanel(BitArrayCallback GetChannelCallback, GetTimeCallback GetTimeCallback)
        {
            InitializeComponent();

            GetChoosenChannels = GetChannelCallback;
            GetCurrentPlayerTime = GetTimeCallback;

            // The events bar receives the same player-time callback as the panel.
            _eventsBar = new EventsPanel(GetTimeCallback.Invoke);
            _eventsBar.Dock = DockStyle.Fill;
            _eventsBar.TimeOnFocus += _eventsBar_TimeOnFocus;
            _eventsBar.TimeRangeChoosen += _eventsBar_TimeRangeChoosen;
            _eventsBar.DateChanged += Calendar_DateChanged;
            _eventsBar.PlayerTimeSetted += _eventsBar_PlayerTimeSetted;
            panelEvents.Controls.Add(_eventsBar);

            T0 = new DateTimeControl(true, true);
            Tk = new DateTimeControl(true, false);
            T0.Dock = DockStyle.Fill;
            Tk.Dock = DockStyle.Fill;
            panelDT0.Controls.Add(T0);
            panelDTk.Controls.Add(Tk);

            // The default range runs from today's midnight to midnight plus
            // DetectedEventsBar.FullDay.
            T0.SetTime(DateTime.Now.Date);
            Tk.SetTime(DateTime.Now.Date + DetectedEventsBar.FullDay);

            T0.DateChanged += Calendar_DateChanged;
            Tk.DateChanged += Calendar_DateChanged;

            T0.DateTimeChanged += Calendar_DateTimeChanged;
            Tk.DateTimeChanged += Calendar_DateTimeChanged;

            State = Mode.ChannelChoose;

            WaitCallback threaderCallback = UpdateEvents;
            _thWorker = new ThreaderWorker(threaderCallback);
        }

        #endregion

        #region Работа с состоянием

        /// <summary>
        /// Предоставляет доступ к следующему состоянию системы
        /// </summary>
        public Mode GetNextMode()
        {
            // Cycle: ChannelChoose → Start → Stop → ChannelChoose.
            switch (State)
            {
                case Mode.ChannelChoose:
                    return Mode.Start;
                case Mode.Start:
                    return Mode.Stop;
                case Mode.Stop:
                    return Mode.ChannelChoose;
            }
            throw new Exception("Неизвестный Mode");
        }

        /// <summary>
        /// Состояние системы
        /// Работа с состоянием == работа с ButtonStart
        /// </summary>
        public Mode State
        {
            // The captions are offset by one mode: the text names the action for the next step, so
            // "Старт" means the panel is in ChannelChoose.
            get
            {
                switch (buttonStart.Text)
                {
                    case TEXT_START:
                        return Mode.ChannelChoose;
                    case TEXT_STOP:
                        return Mode.Start;
                    case TEXT_CHANNEL_CHOOSE:
                        return Mode.Stop;
                }
                throw new Exception("Неизвестный Mode");
            }
            // ChannelChoose unlocks the time inputs, resets the progress bar and gives the events
            // bar back to the user. Start locks the inputs and passes the chosen range to the
            // events bar. Stop changes only the caption, so the inputs stay locked until
            // ChannelChoose.
            set
            {
                string text;
                switch (value)
                {
                    case Mode.ChannelChoose:
                        text = TEXT_START;
                        SetButtonsEnabled(true);
                        progressBar.Value = progressBar.Minimum;
                        _eventsBar.SetUserInteractionMode();
                        break;

                    case Mode.Start:
                        text = TEXT_STOP;
                        SetButtonsEnabled(false);
                        _eventsBar.SetAuthomaticMode(T0.GetTime(), Tk.GetTime());
                        break;

                    case Mode.Stop:
                        text = TEXT_CHANNEL_CHOOSE;
                        break;

                    default:
                        throw new Exception("Неизвестный Mode");
                }
                buttonStart.Text = text;
            }
        }

        private void SetButtonsEnabled(bool enable)
        {
            T0.Enabled = enable;
            Tk.Enabled = enable;
            buttonTime0.Enabled = enable;
            buttonTimeK.Enabled = enable;
            buttonPlToDB.Enabled = enable;
            buttonTimeT0DB.Enabled = enable;
            buttonTimeTkDB.Enabled = enable;
            buttonDBToPl.Enabled = enable;
        }

        /// <summary>
        /// The retention check runs only when leaving ChannelChoose, that is before recognition
        /// starts.
        /// </summary>
        private void buttonChangeMode_Click(object sender, EventArgs e)
        {
            if (State == Mode.ChannelChoose)
            {
                DateTime t0 = StartTime;
                DateTime tk = StopTime;

                // Pick the retention in days: the smaller of the two values when both are
                // positive, otherwise whichever is positive; 0 for both skips the check. Example:
                // 30 and 10 give 10; 0 and 10 give 10; 30 and 0 give 30.
                long imagesDaysFromDB = Options.DeleteImagesNumber;
                long dbDaysFromSystemConfig = Options.GetKeepingTimeDBRecord();

                if (imagesDaysFromDB > 0 && dbDaysFromSystemConfig > 0)
                    imagesDaysFromDB = Math.Min(imagesDaysFromDB, dbDaysFromSystemConfig);
                else if (dbDaysFromSystemConfig > 0)
                    imagesDaysFromDB = dbDaysFromSystemConfig;

                if (imagesDaysFromDB > 0)
                {
                    DateTime now = DateTime.Now;
                    // With 10 days of retention, minDate is the present moment minus 10 days.
                    DateTime minDate = now.AddDays(-imagesDaysFromDB);

                    // If the end is also too old the start is refused; otherwise the user may move
                    // the start forward to minDate or cancel.
                    if (t0 < minDate)
                    {
                        if (tk < minDate)
                        {
                            MessageBox.Show(this, string.Format(STR_MASK_MESSAGE1, minDate, "Domination АВТО Сервер"), Alrelin.AppFramework.App.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        else
                        {
                            DialogResult result = MessageBox.Show(this, string.Format(STR_MASK_MESSAGE2, minDate, "Domination АВТО Сервер"), Alrelin.AppFramework.App.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            if (result != DialogResult.Yes)
                                return;
                            T0.SetTime(minDate);
                        }
                    }
                }
            }

            // ExportEvent is raised even when the retention check was skipped or the start time
            // was adjusted.
            if (ExportEvent != null)
                ExportEvent(GetNextMode());
        }

        public DateTime StartTime
        {
            get
            {
                return T0.GetTime();
            }
            set
            {
                T0.SetTime(value);
            }
        }

        public DateTime StopTime
        {
            get
            {
                return Tk.GetTime();
            }
        }

        #region Делегаты

        private delegate void SetTimeCallback(DateTime time);

        /// <summary>
        /// Устанавливает время записи
        /// </summary>
        public void SetTime(DateTime time)
        {
            // When called from another thread, the call is queued to the UI thread and returns
            // before the label or progress bar changes.
            if (InvokeRequired)
            {
                SetTimeCallback callback = SetTime;
                BeginInvoke(callback, time);
                return;
            }

            try
            {
                // The label and _settedTime are always updated, but the progress bar and the
                // events-bar focus move only in the Start mode.
                this.labelInfo.Text = time.ToString();

                _settedTime = time;
                if (State != Mode.Start)
                    return;

                TimeSpan shift = time - StartTime;
                TimeSpan fullTime = StopTime - StartTime;

                // The position within the range is scaled to the bar's Maximum and then clamped.
                // Example: range 10:00–12:00, time 11:30 and Maximum 100 give 90/120·100 = 75.
                int procent = (int)((double)shift.Ticks / fullTime.Ticks * progressBar.Maximum);

                if (procent >= progressBar.Minimum && procent <= progressBar.Maximum)
                    progressBar.Value = procent;
                else if (procent < progressBar.Minimum)
                    progressBar.Value = progressBar.Minimum;
                else
                    progressBar.Value = progressBar.Maximum;

                _eventsBar.SetFocus(time);
            }
            catch (DivideByZeroException)
            {
                progressBar.Value = progressBar.Maximum;
            }
        }

        #endregion

        /// <summary>
        /// Shared by the player button and the database button; sender tells them apart. The player
        /// time also reloads that day's events, while the database time is used only once something
        /// has been focused.
        /// </summary>
        private void buttonTime0_Click(object sender, EventArgs e)
        {
            if (sender == buttonTime0)
            {
                if (GetCurrentPlayerTime != null)
                {
                    DateTime time = GetCurrentPlayerTime();
                    T0.SetTime(time);
                    Calendar_DateChanged(time.Date);
                }
            }
            else
            {
                if (_focusedDBTime != DateTime.MinValue)
                    T0.SetTime(_focusedDBTime);
            }
        }

        /// <summary>
        /// Same as buttonTime0_Click, but sets the end time.
        /// </summary>
        private void buttonTimeK_Click(object sender, EventArgs e)
        {
            if (sender == buttonTimeK)
            {
                if (GetCurrentPlayerTime != null)
                {
                    DateTime time = GetCurrentPlayerTime();
                    Tk.SetTime(time);
                    Calendar_DateChanged(time.Date);
                }
            }
            else
            {
                if (_focusedDBTime != DateTime.MinValue)
                    Tk.SetTime(_focusedDBTime);
            }
        }
        #endregion

        #region Работа с записями

        /// <summary>
        /// Passed to _thWorker as an object and unboxed in UpdateEvents.
        /// </summary>
        private struct UpdateState
        {
            public readonly DBWorkState State;
            public readonly DateTime Time;

            public UpdateState(DBWorkState state, DateTime time)
            {
                State = state;
                Time = time;
            }
        }

        /// <summary>
        /// DateChanged reloads only the day's events; ChannelChanged also refreshes the calendar
        /// marks.
        /// </summary>
        private enum DBWorkState { DateChanged, ChannelChanged }

        /// <summary>
        /// Handles date changes from T0, Tk and the events bar alike.
        /// </summary>
        private void Calendar_DateChanged(DateTime time)
        {
            UpdateState state = new UpdateState(DBWorkState.DateChanged, time);
            _showedDate = time;
            _thWorker.DoEvent(state);
        }

        /// <summary>
        /// The first call runs before the InvokeRequired check, so it runs on the caller's thread;
        /// SetTime marshals itself.
        /// </summary>
        public void OnChannelChange()
        {
            if (_firstTimeChannelChange)
            {
                SetTime(GetCurrentPlayerTime());
                Calendar_DateChanged(DateTime.Now.Date);
                _eventsBar.SetFocus(DateTime.Now);
                _firstTimeChannelChange = false;
                return;
            }

            if (InvokeRequired)
            {
                OnChannelChangeHandler callback = OnChannelChange;
                BeginInvoke(callback);
                return;
            }

            // Later calls reload the day currently shown, using the new channel selection.
            UpdateState state = new UpdateState(DBWorkState.ChannelChanged, _showedDate);
            _thWorker.DoEvent(state);
        }

        private delegate void OnChannelChangeHandler();

#region Работа с Календарем

        /// <summary>
        /// The query runs on the calling thread; only the redraw is marshalled.
        /// </summary>
        private void BeginUpdateCalendar(BitArray channels)
        {
            _boldedTimes = DriveEventsRequester.GetEventsTimes(channels);
            UpdateCalendarInternal();
        }

        private void BeginClearCalendar()
        {
            _boldedTimes = null;
            UpdateCalendarInternal();
        }

        private delegate void UpdateCalendarInternalCallback();

        /// <summary>
        /// Перерисовывает календарь на основе общедоступного _boldedTimes
        /// </summary>
        private void UpdateCalendarInternal()
        {
            // Because _boldedTimes is read when the queued call runs, a later write made before
            // then is the one drawn.
            if (InvokeRequired)
            {
                UpdateCalendarInternalCallback callback = UpdateCalendarInternal;
                BeginInvoke(callback);
                return;
            }
            T0.SetBoldedTimes(_boldedTimes);
            Tk.SetBoldedTimes(_boldedTimes);
            _eventsBar.SetBoldedDates(_boldedTimes);
        }

#endregion

        /// <summary>
        /// Reloads the date set in the events bar, if one has been set.
        /// </summary>
        public void RepaintSettedDate()
        {
            if (_eventsBar.SettedDate != DateTime.MinValue)
                Calendar_DateChanged(_eventsBar.SettedDate);
        }

        /// <summary>
        /// Loads exactly one day, starting at the time carried in the state.
        /// </summary>
        private void UpdateEvents(object state)
        {
            if (GetChoosenChannels == null)
                return;

            UpdateState updateState = (UpdateState)state;
            DateTime t0 = updateState.Time;
            DateTime tk = t0 + DetectedEventsBar.FullDay;

            BitArray chs = null;
            bool timeIsOK = false;
            // Synchronous, so the channels are known before the query; both the callback and the
            // time controls are read on the UI thread.
            Invoke((MethodInvoker)delegate
            {
                chs = GetChoosenChannels();
                timeIsOK = T0.GetTime() < Tk.GetTime();
            });
            bool channelsIsSelected = false;
            foreach (bool b in chs)
                if (b)
                {
                    channelsIsSelected = true;
                    break;
                }

            // Start is allowed only when at least one channel bit is set.
            BeginInvoke((MethodInvoker)delegate { buttonStart.Enabled = channelsIsSelected; });

            // The database query runs on the calling thread; its results are posted to the UI
            // thread.
            DriveEventsRequester.Event[] events = DriveEventsRequester.GetEvents(t0, tk, chs);

            BeginInvoke((MethodInvoker)delegate { _eventsBar.SetEvents(t0, events); });

            if (updateState.State == DBWorkState.ChannelChanged)
            {
                if (channelsIsSelected)
                    BeginUpdateCalendar(chs);
                else
                    BeginClearCalendar();
            }
        }
#endregion

#region Работа с шаркающей линией и боковыми панелями

        /// <summary>
        /// Raised with a database time that the player should move to.
        /// </summary>
        public event DetectedEventsBar.DateTimeHandler TimeFocused;

        private void _eventsBar_TimeOnFocus(DateTime time)
        {
            _focusedDBTime = time;
            this.labelInfoDB.Text = time.ToString();
        }

        /// <summary>
        /// A range picked in the events bar sets both ends at once.
        /// </summary>
        private void _eventsBar_TimeRangeChoosen(object sender, DateRangeEventArgs e)
        {
            T0.SetTime(e.Start);
            Tk.SetTime(e.End);
        }

        /// <summary>
        /// Raises the event even when _focusedDBTime is still DateTime.MinValue.
        /// </summary>
        private void buttonDBToPl_Click(object sender, EventArgs e)
        {
            if (TimeFocused != null)
                TimeFocused(_focusedDBTime);
        }

        /// <summary>
        /// Loads events only if the bar shows a different date from the player's date; this query
        /// runs on the UI thread. The bar is then focused on the player time.
        /// </summary>
        private void buttonPlToDB_Click(object sender, EventArgs e)
        {
            DateTime t0 = _settedTime.Date;
            if (t0 != _eventsBar.SettedDate)
            {
                BitArray chs = GetChoosenChannels();
                DriveEventsRequester.Event[] events = DriveEventsRequester.GetEvents(t0, t0 + DetectedEventsBar.FullDay, chs);

                _eventsBar.SetEvents(t0, events);            
            }
            _eventsBar.SetFocus(_settedTime);
        }

        /// <summary>
        /// Any change to either end redraws the range borders in the events bar.
        /// </summary>
        private void Calendar_DateTimeChanged(DateTime time)
        {
            DateTime t0 = T0.GetTime();
            DateTime tk = Tk.GetTime();

            _eventsBar.SetBorders(t0, tk);
        }

        /// <summary>
        /// A player time set from the bar is treated as a focused database time and forwarded to
        /// the host.
        /// </summary>
        private void _eventsBar_PlayerTimeSetted(DateTime time)
        {
            _eventsBar_TimeOnFocus(time);
            if (TimeFocused != null)
                TimeFocused(time);
        }

#endregion


        #region Управление панелью

        /// <summary>
        /// The host places its channel selection controls here.
        /// </summary>
        public void AddChannelControl(Control channelControl)
        {
            panelChannelNames.Controls.Add(channelControl);
        }

        public bool ChanelPanelVisible
        {
            get
            {
                return groupBoxChannel.Visible;
            }
            set
            {
                groupBoxChannel.Visible = value;
            }
        }

        #endregion
    }
}
