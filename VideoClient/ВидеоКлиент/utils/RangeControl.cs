using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// A bar from Minimum (left) to Maximin (right): a click on it picks the value under the mouse
	/// and reports it through Scroll (e.g. a camera's zoom, focus or iris bar).
	/// </summary>
	public class RangeControl : Control
	{
		private int minimum;
		private int maximin = 100;
		private int value;
		private Color color = Color.Gray;

		public event ScrollEventHandler Scroll;

		public RangeControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public int Minimum
		{
			get { return minimum; }
			set { minimum = value; Invalidate(); }
		}

		/// <summary>The value at the right end of the bar.</summary>
		public int Maximin
		{
			get { return maximin; }
			set { maximin = value; Invalidate(); }
		}

		/// <summary>Colour of the bar.</summary>
		public Color Color
		{
			get { return color; }
			set { color = value; Invalidate(); }
		}

		/// <summary>The value last picked.</summary>
		public int Value
		{
			get { return value; }
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Left || Width <= 1)
				return;
			int x = Math.Max(0, Math.Min(Width - 1, e.X));
			int old = value;
			value = minimum + (int)Math.Round((double)x * (maximin - minimum) / (Width - 1));
			Invalidate();
			if (Scroll != null)
				Scroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, old, value));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var bar = new Rectangle(0, Height / 4, Width - 1, Height / 2);
			using (var brush = new SolidBrush(color))
				e.Graphics.FillRectangle(brush, bar);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, bar);
			if (maximin != minimum)
			{
				int x = (int)((double)(value - minimum) * (Width - 1) / (maximin - minimum));
				e.Graphics.FillRectangle(SystemBrushes.ControlText, x - 1, 0, 3, Height);
			}
		}
	}
}
