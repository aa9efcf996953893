/*
 * Builds a list box that fills the window and a "Отладка" check box docked under it, and appends
 * each message with its time of day, scrolled into view. LogError always adds; LogDebug adds only
 * while the box is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AxisService
{
    /// <summary>
    /// The log window opened from the tray: state and error messages, and debug messages while
    /// "Отладка" is checked. Messages may come from any thread.
    /// </summary>
    public class MainForm : Form
    {
        private ListBox listBox_Сообщения;
        private CheckBox checkBox_Отладка;

        public MainForm()
        {
            listBox_Сообщения = new ListBox
            {
                Dock = DockStyle.Fill,
                HorizontalScrollbar = true,
                IntegralHeight = false
            };
            checkBox_Отладка = new CheckBox
            {
                Dock = DockStyle.Bottom,
                Text = "Отладка"
            };
            // The fill list box is added before the bottom check box because docking lays out the
            // last-added control first, so the list takes only the space the check box leaves.
            Controls.Add(listBox_Сообщения);
            Controls.Add(checkBox_Отладка);
            Text = Program.WindowTitle;
            ClientSize = new Size(640, 360);
        }

        public void LogError(string msg)
        {
            add(msg);
        }

        public void LogDebug(string msg)
        {
            if (checkBox_Отладка.Checked)
                add(msg);
        }

        private void add(string msg)
        {
            if (InvokeRequired)
            {
                // A call from another thread is reposted to the form's thread without waiting, and
                // returns there.
                BeginInvoke(new Action<string>(add), msg);
                return;
            }
            listBox_Сообщения.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + msg);
            // Scrolls so that the newest line is the last one shown.
            listBox_Сообщения.TopIndex = listBox_Сообщения.Items.Count - 1;
        }
    }
}
