/*
 * Builds a date-and-time picker from a read-only date text box, a button that opens a pop-up
 * Calendar, and hour, minute and second spinners. The calendar holds the date and the spinners
 * hold the time, and GetTime adds them together. A date picked in the calendar updates the text
 * and raises DateChanged, then DateTimeChanged. A spinner change raises only DateTimeChanged.
 * Dates can be bolded on the calendar either as a day range or as a given list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using System.Resources;
using CommonControls.DateAndTime;

namespace Alrelin.AppFramework.BaseControls
{
    public class DateTimeControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.TextBox textBoxTime;
        private System.Windows.Forms.Button buttonShow;
        private TimeUpDown numericUpDownSecond;
        private TimeUpDown numericUpDownMinute;
        private TimeUpDown numericUpDownHour;

        private Container components = null;

        Calendar    _calendar;
        /// <summary>
        /// Assigned after the private constructor has finished, which is harmless because it is
        /// read only when the button is clicked.
        /// </summary>
        bool        _leftAnchor;

        public delegate void DateTimeChangedHandler(DateTime time);
      
        /// <summary>
        /// Carries the combined value from GetTime. DateChanged carries only the calendar's Date.
        /// </summary>
        public event DateTimeChangedHandler     DateTimeChanged;
        public event DateTimeChangedHandler     DateChanged;

        /// <summary>
        /// Fills the text box with the calendar's starting date. No handler is attached yet, so no
        /// event fires here.
        /// </summary>
        private DateTimeControl(bool topMost)
        {
            InitializeComponent();
            _calendar = new Calendar(topMost);
            _calendar.DateSelected += new DateRangeEventHandler(calendar_DateChanged);
            calendar_DateChanged(null, null);
        }

        public DateTimeControl(bool topMost, bool leftAnchor) : this(topMost)
        {
            _leftAnchor = leftAnchor;
        }

        
        /// <summary>
        /// The bounds bold each day from minTime onward through SetBorderCalendarTimes.
        /// </summary>
        public DateTimeControl(DateTime minTime, DateTime maxTime, bool topMost, bool leftAnchor) : this(topMost, leftAnchor)
        {
            SetBorderCalendarTimes(minTime, maxTime);
        }

        public void     SetBorderCalendarTimes(DateTime minTime, DateTime maxTime)
        {
            // A MinValue or MaxValue bound, or an empty or reversed range, clears all bolding.
            if(minTime == DateTime.MinValue || maxTime == DateTime.MaxValue || maxTime <= minTime)
            {
                _calendar.SetBoldedDates(null);
                return;
            }
            
            TimeSpan diff = maxTime - minTime;
            // One entry per whole day from minTime, each keeping minTime's time of day. Example:
            // day 0 10:00 to day 2 09:00 is 1.96 days, floor(2.96) = 2 entries, day 0 and day 1.
            int     count = (int)Math.Floor(diff.TotalDays + 1);
            DateTime[]      dates = new DateTime[count];
            for(int i = 0; i < count; i++)
                dates[i] = minTime + new TimeSpan(i, 0, 0, 0);
            
            _calendar.SetBoldedDates(dates);
        }

        /// <summary>
        /// Hands the array to the calendar unchanged. Null is the same value that
        /// SetBorderCalendarTimes passes to clear the bolding.
        /// </summary>
        public void     SetBoldedTimes(DateTime[] dates)
        {
            _calendar.SetBoldedDates(dates);
        }


        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        

        /// <summary>
        /// The button image is loaded from the resources embedded for DateTimeControl. The layout
        /// is two rows in a 120×48 control: the text box and a 16 px button at y 0, and three 40 px
        /// spinners at y 24. The spinner maxima of 23, 59 and 59 keep every value valid for
        /// TimeSpan.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceManager res_man = new System.Resources.ResourceManager(typeof(DateTimeControl));

            this.textBoxTime = new System.Windows.Forms.TextBox();
            this.buttonShow = new System.Windows.Forms.Button();
            this.numericUpDownSecond = new TimeUpDown();
            this.numericUpDownMinute = new TimeUpDown();
            this.numericUpDownHour = new TimeUpDown();

            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecond)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHour)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxTime
            // 
            this.textBoxTime.Location = new System.Drawing.Point(0, 0);
            this.textBoxTime.Name = "textBoxTime";
            this.textBoxTime.ReadOnly = true;
            this.textBoxTime.Size = new System.Drawing.Size(104, 20);
            this.textBoxTime.TabIndex = 4;
            this.textBoxTime.Text = "";
            // 
            // buttonShow
            // 
            this.buttonShow.Image = (System.Drawing.Image)res_man.GetObject("buttonShow.Image");
            this.buttonShow.Location = new System.Drawing.Point(104, 0);
            this.buttonShow.Name = "buttonShow";
            this.buttonShow.Size = new System.Drawing.Size(16, 20);
            this.buttonShow.TabIndex = 5;
            this.buttonShow.Click += new System.EventHandler(this.buttonShow_Click);
            // 
            // numericUpDownSecond
            // 
            this.numericUpDownSecond.Location = new System.Drawing.Point(80, 24);
            this.numericUpDownSecond.Maximum = new System.Decimal(new int[] {
                                                                                59,
                                                                                0,
                                                                                0,
                                                                                0});
            this.numericUpDownSecond.Name = "numericUpDownSecond";
            this.numericUpDownSecond.Size = new System.Drawing.Size(40, 20);
            this.numericUpDownSecond.TabIndex = 3;
            this.numericUpDownSecond.Leave += new System.EventHandler(this.numericUpDown_Leave);
            this.numericUpDownSecond.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // numericUpDownMinute
            // 
            this.numericUpDownMinute.Location = new System.Drawing.Point(40, 24);
            this.numericUpDownMinute.Maximum = new System.Decimal(new int[] {
                                                                                59,
                                                                                0,
                                                                                0,
                                                                                0});
            this.numericUpDownMinute.Name = "numericUpDownMinute";
            this.numericUpDownMinute.Size = new System.Drawing.Size(40, 20);
            this.numericUpDownMinute.TabIndex = 2;
            this.numericUpDownMinute.Leave += new System.EventHandler(this.numericUpDown_Leave);
            this.numericUpDownMinute.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // numericUpDownHour
            // 
            this.numericUpDownHour.Location = new System.Drawing.Point(0, 24);
            this.numericUpDownHour.Maximum = new System.Decimal(new int[] {
                                                                                23,
                                                                                0,
                                                                                0,
                                                                                0});
            this.numericUpDownHour.Name = "numericUpDownHour";
            this.numericUpDownHour.Size = new System.Drawing.Size(40, 20);
            this.numericUpDownHour.TabIndex = 1;
            this.numericUpDownHour.Leave += new System.EventHandler(this.numericUpDown_Leave);
            this.numericUpDownHour.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // DateTimeControl
            // 
            this.Controls.Add(this.buttonShow);
            this.Controls.Add(this.textBoxTime);
            this.Controls.Add(this.numericUpDownSecond);
            this.Controls.Add(this.numericUpDownMinute);
            this.Controls.Add(this.numericUpDownHour);
            this.Name = "DateTimeControl";
            this.Size = new System.Drawing.Size(120, 48);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSecond)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHour)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Calendar date plus the three spinners; milliseconds are always zero.
        /// </summary>
        public DateTime     GetTime()
        {
            DateTime    res = _calendar.Date;
            TimeSpan    ts;
            // With the spinners capped at 23:59:59, the span stays under one day. Example: a Date
            // of 5 March 00:00 plus 14, 30 and 0 gives 5 March 14:30:00.
            ts = new TimeSpan((int)numericUpDownHour.Value, (int)numericUpDownMinute.Value, (int)numericUpDownSecond.Value);
            
            res += ts;
                        
            return res;
        }
        
        /// <summary>
        /// Spinners are set before the date, and each changed spinner raises DateTimeChanged on its
        /// own, so listeners can see the new time with the old date.
        /// </summary>
        public void SetTime(DateTime time)
        {
            numericUpDownHour.Value = time.Hour;
            numericUpDownMinute.Value = time.Minute;
            numericUpDownSecond.Value = time.Second;  

            SetDate(time);
        }

        /// <summary>
        /// Raises no DateChanged, because the calendar forwards only DateSelected, which
        /// code-driven selection does not fire. "D" is the current culture's long date pattern.
        /// </summary>
        public void SetDate(DateTime time)
        {
            _calendar.Date = time; 
            this.textBoxTime.Text = time.ToString("D");
        }

        /// <summary>
        /// Places the pop-up just below the text box: 2 px right of its left edge when
        /// left-anchored, otherwise 42 px left of it.
        /// </summary>
        private void buttonShow_Click(object sender, EventArgs e)
        {
            Point       shift;
            if(_leftAnchor)
                shift = new Point(2, textBoxTime.Height);
            else
                shift = new Point(-42, textBoxTime.Height);

            // PointToScreen converts the offset, which is relative to the text box, into screen
            // coordinates for the pop-up's Location.
            _calendar.Location = textBoxTime.PointToScreen(shift);
            _calendar.Show();
        }

        /// <summary>
        /// The constructor also calls this handler with null arguments, so it must not read sender
        /// or e.
        /// </summary>
        private void calendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            textBoxTime.Text = _calendar.Date.ToString("D");

            if(DateChanged != null)
                DateChanged(_calendar.Date);

            if(DateTimeChanged != null)
                DateTimeChanged(GetTime());
        }

        /// <summary>
        /// Writes the spinner values back together with the date, refreshing the date text after
        /// editing.
        /// </summary>
        private void numericUpDown_Leave(object sender, EventArgs e)
        {
            // Rewriting each spinner's Value makes it show its stored value again after the user
            // has typed in it.
            SetTime(GetTime());
        }

        /// <summary>
        /// Runs for code-driven changes too, so a single SetTime can raise DateTimeChanged up to
        /// three times.
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if(DateTimeChanged != null)
                DateTimeChanged(GetTime());
        }

    }
}
