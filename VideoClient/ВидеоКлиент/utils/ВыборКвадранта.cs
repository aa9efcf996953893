/*
 * Lets the user pick one of five title places on a small frame picture. квадрант maps a place
 * number to a rectangle a third of the client size. OnMouseClick tests the five rectangles in
 * order and stores the first hit, and OnPaint draws them all with the chosen one highlighted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A picture of the frame with five places for the titles: the four corners (0 top left,
	/// 1 top right, 2 bottom left, 3 bottom right) and the centre (4). A click picks one.
	/// </summary>
	public class ВыборКвадранта : Control
	{
		/// <summary>
		/// -1 means no place is chosen, and no rectangle is highlighted.
		/// </summary>
		private int выбранныйКвадрант = -1;

		/// <summary>The user picked a place.</summary>
		public event EventHandler ВыбранныйКвадрантИзменён;

		public ВыборКвадранта()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Size = new Size(160, 120);
			BackColor = SystemColors.Window;
		}

		public int ВыбранныйКвадрант
		{
			get { return выбранныйКвадрант; }
			set
			{
				выбранныйКвадрант = value;
				Invalidate();
			}
		}

		private Rectangle квадрант(int номер)
		{
			// At the default 160 by 120 size each place is 53 by 40 pixels, so place 1 starts at x
			// 107 and the centre at (53, 40).
			int w = ClientSize.Width / 3, h = ClientSize.Height / 3;
			switch (номер)
			{
				case 0: return new Rectangle(0, 0, w, h);
				case 1: return new Rectangle(ClientSize.Width - w, 0, w, h);
				case 2: return new Rectangle(0, ClientSize.Height - h, w, h);
				case 3: return new Rectangle(ClientSize.Width - w, ClientSize.Height - h, w, h);
				// Any number outside 0 to 3 gives the centre rectangle.
				default: return new Rectangle(w, h, w, h);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			for (int i = 0; i < 5; i++)
			{
				if (!квадрант(i).Contains(e.Location))
					continue;
				// A click outside every rectangle leaves the choice unchanged and raises no event.
				ВыбранныйКвадрант = i;
				if (ВыбранныйКвадрантИзменён != null)
					ВыбранныйКвадрантИзменён(this, EventArgs.Empty);
				return;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
			for (int i = 0; i < 5; i++)
			{
				var r = квадрант(i);
				r.Inflate(-3, -3);
				e.Graphics.FillRectangle(i == выбранныйКвадрант ? SystemBrushes.Highlight : SystemBrushes.Control, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r);
			}
		}
	}
}
