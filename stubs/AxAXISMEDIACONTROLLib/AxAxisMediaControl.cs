// Stand-in for AxAXISMEDIACONTROLLib.AxAxisMediaControl, the AXIS Media Control ActiveX that shows
// an AXIS camera's stream and sends PTZ commands on clicks (outside code; a COM video control, and
// no COM here). It keeps the settings it is given and shows the stream's address and state in
// place of the picture.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxAXISMEDIACONTROLLib
{
	public class AxAxisMediaControl : Control, ISupportInitialize
	{
		private bool playing;

		public AxAxisMediaControl()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			BackColor = Color.Black;
			ForeColor = Color.White;
		}

		public int ClientOverlay { get; set; }
		public bool StretchToFit { get; set; }
		public bool EnableContextMenu { get; set; }
		public string ToolbarConfiguration { get; set; }
		public string UIMode { get; set; }
		public string MediaUsername { get; set; }
		public string MediaPassword { get; set; }
		public string PTZControlURL { get; set; }
		public string MediaURL { get; set; }

		/// <summary>The control's saved state from the designer (kept, not read).</summary>
		public AxHost.State OcxState { get; set; }

		public void Play()
		{
			playing = true;
			Invalidate();
		}

		public void Stop()
		{
			playing = false;
			Invalidate();
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var text = (playing ? "Воспроизведение: " : "Остановлено: ") + (MediaURL ?? string.Empty) + "\n" + (UIMode ?? string.Empty);
			TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
		}
	}
}
