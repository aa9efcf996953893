using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// A small window with a message that stays on screen while a long operation runs; the caller
	/// closes it when the operation is over.
	/// </summary>
	public class ИнформационноеОкно : Form
	{
		private ИнформационноеОкно(string текст)
		{
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 80);
			Controls.Add(new Label { Dock = DockStyle.Fill, Text = текст, TextAlign = ContentAlignment.MiddleCenter });
		}

		/// <summary>Shows the message in a window of its own over the owner (which may be null) and paints it at once.</summary>
		public static ИнформационноеОкно ПоказатьОтдельно(string текст, IWin32Window owner)
		{
			var окно = new ИнформационноеОкно(текст);
			if (owner != null)
			{
				окно.StartPosition = FormStartPosition.Manual;
				var control = Control.FromHandle(owner.Handle);
				if (control != null)
				{
					var r = control.RectangleToScreen(control.ClientRectangle);
					окно.Location = new Point(r.Left + (r.Width - окно.Width) / 2, r.Top + (r.Height - окно.Height) / 2);
				}
			}
			окно.Show(owner);
			окно.Refresh();
			return окно;
		}
	}
}
