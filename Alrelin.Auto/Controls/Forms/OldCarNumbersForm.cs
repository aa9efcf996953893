using System.Collections;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls
{
    /// <summary>The channel's last recognised plates, shown over the plate label while the mouse rests on it.</summary>
    public class OldCarNumbersForm : Form
    {
        public OldCarNumbersForm(ICollection numbers)
        {
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            foreach (object number in numbers)
                list.Items.Add(number);
            list.MouseLeave += delegate { Close(); };
            list.Click += delegate { Close(); };
            Controls.Add(list);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
        }
    }
}
