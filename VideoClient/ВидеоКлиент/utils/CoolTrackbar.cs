/*
 * Track bar that jumps straight to the clicked or dragged-to position instead of paging. It raises
 * ValueChanged only when the value differs from the last reported one.
 */
using System;

namespace ВидеоКлиент.utils
{
	public class CoolTrackBar : System.Windows.Forms.TrackBar
	{
		private const int WM_LBUTTONDOWN = 0x201;

		private int prevValue;
		private bool prevValueInited;
		private bool suppressValueChanged;

		protected override void OnCreateControl()
		{
			// With LargeChange at zero, the built-in click-to-page step has no effect, so onMouse
			// alone decides the value.
			LargeChange = 0;
			base.OnCreateControl();
		}


		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			this.onMouse(e);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			this.onMouse(e);
			base.OnMouseMove(e);
		}

		private void onMouse(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left) return;
			// Maps X to a value assuming an 8-pixel left inset and 18 pixels of total padding.
			// Example: Width 118, range 0..10, X 58 gives 50*10/100 = 5. The result is clamped to
			// the range.
			int pos = (e.X - 8) * (Maximum - Minimum) / (this.Width - 18);
			pos += Minimum;
			if (pos < Minimum) pos = Minimum;
			if (pos > Maximum) pos = Maximum;
			if (Value != pos)
			{
				// The override drops the change raised by the Value setter. Scroll is then raised,
				// followed by a single ValueChanged.
				suppressValueChanged = true;
				this.Value = pos;
				this.OnScroll(EventArgs.Empty);
				suppressValueChanged = false;
				base.OnValueChanged(e);
			}
		}
		protected override void OnValueChanged(EventArgs e)
		{
			if (suppressValueChanged) return;
			if (prevValueInited && Value == prevValue) return;
			prevValue = Value;
			prevValueInited = true;
			base.OnValueChanged(e);
		}
	}
}
