/*
 * Pairs a single-date MonthCalendar with a DetectedEventsBar and re-exposes the bar's focus,
 * player-time and range events by forwarding subscriptions. A date picked in the calendar or
 * reported by the bar goes through OnDateChanged, which stores the day and raises DateChanged.
 * SetEvents moves the calendar selection and fills the bar, and the other setters pass straight to
 * the bar.
 */
using System;
using System.Windows.Forms;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.Archive
{
    /// <summary>
    /// The archive window's events panel: a calendar whose bold dates have recorded events, and the
    /// bar of detected events of the chosen date.
    /// </summary>
    public class EventsPanel : UserControl
    {
        private readonly MonthCalendar _calendar;
        private readonly DetectedEventsBar _bar;
        private DateTime _settedDate = DateTime.MinValue;

        public event DetectedEventsBar.DateTimeHandler DateChanged;

        /// <summary>
        /// Handlers are added to the bar itself, so the panel keeps no list of its own for these
        /// events.
        /// </summary>
        public event DetectedEventsBar.DateTimeHandler TimeOnFocus
        {
            add { _bar.TimeOnFocus += value; }
            remove { _bar.TimeOnFocus -= value; }
        }

        public event DetectedEventsBar.DateTimeHandler PlayerTimeSetted
        {
            add { _bar.PlayerTimeSetted += value; }
            remove { _bar.PlayerTimeSetted -= value; }
        }

        public event DateRangeEventHandler TimeRangeChoosen
        {
            add { _bar.TimeRangeChoosen += value; }
            remove { _bar.TimeRangeChoosen -= value; }
        }

        public EventsPanel(DetectedEventsBar.DateTimeCallback getPlayerTime)
        {
            _calendar = new MonthCalendar();
            _calendar.Dock = DockStyle.Left;
            _calendar.MaxSelectionCount = 1;
            _calendar.DateSelected += delegate(object sender, DateRangeEventArgs e) { OnDateChanged(e.Start); };
            _bar = new DetectedEventsBar(getPlayerTime);
            _bar.Dock = DockStyle.Fill;
            _bar.DateChanged += OnDateChanged;
            // The Fill-docked bar is added before the Left-docked calendar, so the calendar takes
            // the left strip and the bar fills what remains.
            Controls.Add(_bar);
            Controls.Add(_calendar);
        }

        private void OnDateChanged(DateTime date)
        {
            // Only the day is stored, yet DateChanged still receives the full value passed in.
            _settedDate = date.Date;
            if (DateChanged != null)
                DateChanged(date);
        }

        /// <summary>The date whose events the bar shows (MinValue before the first).</summary>
        public DateTime SettedDate
        {
            get { return _settedDate; }
        }

        public void SetBoldedDates(DateTime[] dates)
        {
            // A null array is swapped for an empty one, so passing null removes every bold date.
            _calendar.BoldedDates = dates ?? new DateTime[0];
        }

        public void SetEvents(DateTime date, DriveEventsRequester.Event[] events)
        {
            // The date is stored here directly and DateChanged is not raised, unlike a date chosen
            // through the calendar or the bar.
            _settedDate = date.Date;
            _calendar.SelectionStart = date.Date;
            _bar.SetEvents(date, events);
        }

        public void SetFocus(DateTime time) { _bar.SetFocus(time); }

        public void SetBorders(DateTime minTime, DateTime maxTime) { _bar.SetBorders(minTime, maxTime); }

        public void SetAuthomaticMode(DateTime borderMin, DateTime borderMax) { _bar.SetAutomaticMode(borderMin, borderMax); }

        public void SetUserInteractionMode() { _bar.SetUserInteractionMode(); }
    }
}
