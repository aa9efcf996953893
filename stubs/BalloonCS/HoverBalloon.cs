// Stand-in for BalloonCS.HoverBalloon (the BalloonCS library is outside code): a balloon tooltip
// shown while the mouse hovers over the control, over WinForms' ToolTip.
using System;
using System.Windows.Forms;

namespace BalloonCS
{
	public class HoverBalloon : IDisposable
	{
		private readonly ToolTip toolTip = new ToolTip { IsBalloon = true };
		private Control control;
		private string text = string.Empty;

		/// <summary>The text of the balloon.</summary>
		public string Text
		{
			get => text;
			set
			{
				text = value ?? string.Empty;
				if (control != null)
					toolTip.SetToolTip(control, text);
			}
		}

		/// <summary>The balloon's title.</summary>
		public string Title
		{
			get => toolTip.ToolTipTitle;
			set => toolTip.ToolTipTitle = value ?? string.Empty;
		}

		/// <summary>The icon in the balloon's title.</summary>
		public TooltipIcon TitleIcon
		{
			get => (TooltipIcon)toolTip.ToolTipIcon;
			set => toolTip.ToolTipIcon = (ToolTipIcon)value;
		}

		/// <summary>The balloon belongs to the control; absolute: it stays where it was shown.</summary>
		public void SetToolTip(Control control, bool absolute)
		{
			this.control = control;
			toolTip.SetToolTip(control, text);
		}

		public void SetToolTip(IntPtr handle, bool absolute)
		{
			var found = Control.FromHandle(handle);
			if (found != null)
				SetToolTip(found, absolute);
		}

		/// <summary>The control changed its size: the balloon's area follows (the tooltip covers the whole control).</summary>
		public void Resize(IntPtr handle)
		{
		}

		public void Dispose()
		{
			toolTip.Dispose();
		}
	}
}
