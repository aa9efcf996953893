/*
 * Shows a small tool window with a seconds field for the time before an event, and reports each
 * change through TimeSpanChanged as a TimeSpan. The form keeps no value of its own.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// Popup above the archive play button: how long before an event its video starts
    /// (TimeSpanChanged gives the new time as it is changed).
    /// </summary>
    public class TimePreRunForm : Form
    {
        public delegate void TimeSpanChangedHandler(TimeSpan span);

        public event TimeSpanChangedHandler TimeSpanChanged;

        private readonly NumericUpDown _seconds;

        public TimePreRunForm(TimeSpan delay)
        {
            Label label = new Label { Text = "Начало, с до события:", Location = new Point(4, 8), Size = new Size(130, 16) };
            _seconds = new NumericUpDown { Location = new Point(136, 4), Size = new Size(60, 20), Minimum = 0, Maximum = 3600 };
            // Clamped to 0..3600 before assigning, since NumericUpDown.Value throws out of range.
            // For example, 5000 s shows as 3600 and a negative delay shows as 0.
            _seconds.Value = Math.Min(_seconds.Maximum, Math.Max(0, (decimal)delay.TotalSeconds));
            // Attached after the first value is set, so the initial value raises no event.
            _seconds.ValueChanged += delegate
            {
                if (TimeSpanChanged != null)
                    TimeSpanChanged(TimeSpan.FromSeconds((double)_seconds.Value));
            };
            Controls.Add(label);
            Controls.Add(_seconds);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            // With a manual start position, the caller must set Location.
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(200, 28);
        }
    }
}
