/*
 * A TextBox that takes over painting and draws its non-empty text at the top-left using a font
 * from SqueeezeLabel.GetScaledFont, based on the text, font and client size.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Alrelin.AppFramework.BaseControls {
	public class SqueeezeTextBox : TextBox {
		public SqueeezeTextBox() {
			// UserPaint routes drawing through OnPaint below.
			SetStyle(ControlStyles.UserPaint, true);
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Empty text gets only the base paint.
			if (Text == "") {
				base.OnPaint(e);
				return;
			}

			Font sFont = SqueeezeLabel.GetScaledFont(e.Graphics, Text, Font, ClientSize);
			// Without a scaled font, paint normally.
			if (sFont == null) {
				base.OnPaint(e);
				using (SolidBrush br = new SolidBrush(ForeColor))
					e.Graphics.DrawString(Text, Font, br, 0, 0);
				return;
			}

			try {
				using (SolidBrush br = new SolidBrush(ForeColor))
					e.Graphics.DrawString(Text, sFont, br, 0, 0);
			} finally {
				// Each paint owns its scaled font and disposes it.
				sFont.Dispose();
			}
		}
	}
}
