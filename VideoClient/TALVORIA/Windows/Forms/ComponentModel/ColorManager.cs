/*
 * Mixes two colors channel by channel, weighting front by alpha/255 and back by the remainder,
 * returning an opaque color.
 */
using System.Drawing;

namespace TALVORIA.Windows.Forms.ComponentModel {
	public class ColorManager {
		///<summary>
		///alpha - 1...255
		///</summary>
		public static Color Light (Color front, Color back, int alpha) {
			// The inputs' own alpha is ignored and only their RGB values are mixed.
			Color p = Color.FromArgb (255, front),
				b = Color.FromArgb (255, back);

			float pr = p.R,
				pg = p.G,
				pb = p.B,
				br = b.R,
				bg = b.G,
				bb = b.B,
				r = (pr * alpha / 255f) + br * ((255 - alpha) / 255f),
				gg = (pg * alpha / 255f) + bg * ((255 - alpha) / 255f),
				bbb = (pb * alpha / 255f) + bb * ((255 - alpha) / 255f);

			// The cast drops fractions: front R 200, back R 100 and alpha 128 give about 150.2,
			// stored as 150.
			byte rr = (byte) r, rg = (byte) gg, rbb = (byte) bbb;

			return Color.FromArgb (255, (int) rr, (int) rg, (int) rbb);
		}
	}
}
