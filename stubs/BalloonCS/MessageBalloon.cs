// Stand-in for BalloonCS.MessageBalloon (the BalloonCS library is outside code): a balloon with a
// message shown on demand at a control, over WinForms' ToolTip.
using System;
using System.Windows.Forms;

namespace BalloonCS
{
	public class MessageBalloon : IDisposable
	{
		private readonly Control parent;
		private readonly ToolTip toolTip = new ToolTip { IsBalloon = true };

		public MessageBalloon(Control parent)
		{
			this.parent = parent;
		}

		public string Text { get; set; } = string.Empty;

		public string Title
		{
			get => toolTip.ToolTipTitle;
			set => toolTip.ToolTipTitle = value ?? string.Empty;
		}

		public TooltipIcon TitleIcon
		{
			get => (TooltipIcon)toolTip.ToolTipIcon;
			set => toolTip.ToolTipIcon = (ToolTipIcon)value;
		}

		/// <summary>The side of the control the balloon points at.</summary>
		public BalloonAlignment Align { get; set; }

		/// <summary>Shows the balloon at the control's left or right side (Align), half-way down.</summary>
		public void Show()
		{
			Show(Align == BalloonAlignment.Left ? 0 : parent.Width, parent.Height / 2);
		}

		/// <summary>Shows the balloon pointing at (x, y) in the control's coordinates.</summary>
		public void Show(int x, int y)
		{
			toolTip.Show(Text, parent, x, y);
		}

		public void Hide()
		{
			toolTip.Hide(parent);
		}

		public void Dispose()
		{
			Hide();
			toolTip.Dispose();
		}
	}
}
