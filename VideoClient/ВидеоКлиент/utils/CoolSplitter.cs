/*
 * Splitter that collapses to zero on a click and restores the remembered position on the next
 * click. Drags move it as usual and do not toggle it. savedSplitPosition holds the size to return
 * to, and it is shared by clicks and SetPosition. OnPaint draws a «/» arrow sized to the
 * splitter's thickness. The arrow points the way a click will move the panel, and ReverseSymbol
 * flips it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ВидеоКлиент.utils
{
	public class CoolSplitter : Splitter
	{
		private bool reverseSymbol;

		[DefaultValue(false)]
		public bool ReverseSymbol
		{
			get { return this.reverseSymbol; }
			set { this.reverseSymbol = value; }
		}

		public int RestoredSplitPosition
		{
			get { return savedSplitPosition; }
		}

		private int savedSplitPosition;

		private bool ignoreOnClick;

		public CoolSplitter()
		{
			// With both minimums at zero, SplitPosition can reach 0, which is the collapsed state
			// the rest of the class tests for.
			this.MinExtra = MinSize = 0;
		}

		public void SetPosition(int splitPosition, bool panelVisible)
		{
			if (SplitPosition == -1)
				return;
			// Hiding a panel remembers the requested size, so a later click restores it rather
			// than zero.
			if (!panelVisible)
			{
				this.savedSplitPosition = splitPosition;
				this.SplitPosition = 0;
			}
			else
				this.SplitPosition = splitPosition;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.Invalidate();
		}

		protected override void OnSplitterMoved(SplitterEventArgs sevent)
		{
			base.OnSplitterMoved(sevent);
			this.Refresh();
			this.ignoreOnClick = false;
		}

		protected override void OnSplitterMoving(SplitterEventArgs sevent)
		{
			base.OnSplitterMoving(sevent);
			this.Refresh();
			// Marks that a drag is in progress so that OnClick does not toggle during it. The flag
			// clears when the move completes.
			this.ignoreOnClick = true;
		}

		protected override void OnClick(EventArgs e)
		{
			if (ignoreOnClick)
				return;
			// The change is posted with BeginInvoke so it runs after the current mouse message has
			// been handled.
			if (this.SplitPosition == 0)
				BeginInvoke(new setSplitPositionInvoke(setSplitPosition), savedSplitPosition);
			else
			{
				this.savedSplitPosition = SplitPosition;
				BeginInvoke(new setSplitPositionInvoke(setSplitPosition), 0);
			}
		}
		private delegate void setSplitPositionInvoke(int value);
		private void setSplitPosition(int value)
		{
			Form form = FindForm();
			if (form != null)
				form.SuspendLayout();
			// Click subscribers are raised here, after the deferral and before the position
			// changes, inside the suspended form layout.
			base.OnClick(EventArgs.Empty);
			SplitPosition = value;
			if (form != null)
				form.ResumeLayout();
		}



		protected override void OnPaint(PaintEventArgs e)
		{
			string symbol = string.Empty;
			bool vertical;
			int buttonLength;
			bool collapsed = this.SplitPosition == 0;
			if (this.reverseSymbol)
				collapsed = !collapsed;

			switch (this.Dock)
			{
				case DockStyle.Top:
					vertical = true;
					symbol = (collapsed ? "»" : "«");
					break;
				case DockStyle.Bottom:
					vertical = true;
					symbol = (collapsed ? "«" : "»");
					break;
				case DockStyle.Left:
					vertical = false;
					symbol = (collapsed ? "»" : "«");
					break;
				case DockStyle.Right:
					vertical = false;
					symbol = (collapsed ? "«" : "»");
					break;
				default:
					return;
			}

			// Top- and bottom-docked splitters are thin in height, and side-docked ones are thin
			// in width. That thickness becomes the glyph's pixel size, and the glyph is drawn only
			// when it is above 4.
			buttonLength = vertical ? this.Height : this.Width;

			if (buttonLength > 4)
			{
				try
				{
					using (Font f = new Font(FontFamily.GenericMonospace, buttonLength, GraphicsUnit.Pixel))
					{
						if (vertical)
							e.Graphics.DrawString(symbol, f, SystemBrushes.ControlText, this.Width / 2, 0, new StringFormat(StringFormatFlags.DirectionVertical));
						else
							e.Graphics.DrawString(symbol, f, SystemBrushes.ControlText, 0, this.Height / 2);
					}
				}
				catch { }
			}

			base.OnPaint(e);
		}
	}
}
