/*
 * Shows a MonthCalendar in a borderless form that serves as a pop-up date picker, which the caller
 * must position because StartPosition is Manual. The form hides itself when it loses activation or
 * when a date is picked. Picking a date runs the hide handler wired in InitializeComponent first
 * and the forwarder wired in the constructor second, so DateSelected subscribers see a form that
 * is already hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AppFramework.BaseControls
{
	public class Calendar : Form
    {
        private MonthCalendar monthCalendar1;
        private Container components = null;

        
        public DateTime Date
        {
            get { return monthCalendar1.SelectionStart; }
            set
            {
                // Strips the time part and sets start and end to the same day, so the control
                // always holds a single-day selection.
                DateTime        dt = value.Date;
                monthCalendar1.SelectionStart = dt;
                monthCalendar1.SelectionEnd = dt;
            }
        }

        public void SetBoldedDates(DateTime[] dates)
        {
            monthCalendar1.BoldedDates = dates;
        }
        
        public Calendar(bool topMost)
        {
            InitializeComponent();
            TopMost = topMost;
            monthCalendar1.DateSelected += new DateRangeEventHandler(monthCalendar1_DateSelected);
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
        

        private void InitializeComponent()
        {
            this.monthCalendar1 = new MonthCalendar();

            this.SuspendLayout();
            // 
            // monthCalendar1
            // 
            this.monthCalendar1.Location = new Point(0, 0);
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.TabIndex = 0;
            this.monthCalendar1.DateSelected += new DateRangeEventHandler(this.monthCalendar1_DateChanged);
            // 
            // Calendar
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(200, 155);
            this.Controls.Add(this.monthCalendar1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Calendar";
            this.ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);

        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            this.Hide();
        }

        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            this.Hide();
        }

        public event DateRangeEventHandler      DateSelected;

        private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
        {
            if(DateSelected != null)
                DateSelected(sender, e);
        }

        /// <summary>
        /// Width of the inner calendar, not of the form, whose client size is fixed at 200 by 155.
        /// </summary>
        public int      RealWidth
        {
            get{ return monthCalendar1.Width; }
        }
    }
}
