/*
 * Keeps the non-null camera settings and builds three sliders and a black chart panel. It loads
 * the sliders from the first setting with the заполнение flag raised, so that loading writes
 * nothing back. Any later slider change repaints the chart and writes all three slider values into
 * every setting. Gamma is held on its slider in tenths, so 10 means 1.0. The chart draws one
 * vertical line per pixel column, and each line's height is the level that уровень gives for that
 * column's input.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The picture settings of one or several cameras (brightness, contrast, gamma) with sliders,
	/// over a chart of how the settings map the input levels to the shown ones. The first
	/// camera's values are shown; a moved slider sets the value on every camera at once.
	/// </summary>
	public abstract class ДиалогСГистограммой : ДиалогBase
	{
		protected readonly НастройкаИзображенияКамеры[] настройки;
		protected readonly Label label_Text;
		private readonly TrackBar яркость;
		private readonly TrackBar контраст;
		private readonly TrackBar гамма;
		private readonly Panel гистограмма;
		/// <summary>
		/// Stays true while заполнить sets the sliders, so изменено only repaints and does not copy
		/// the first camera's values onto the others.
		/// </summary>
		private bool заполнение;

		protected ДиалогСГистограммой(НастройкаИзображенияКамеры[] настройки)
		{
			// With an empty result, заполнить returns at once and slider moves update no settings.
			this.настройки = настройки.Where(н => н != null).ToArray();
			Size = new Size(220, 330);
			label_Text = new Label { Location = new Point(4, 2), Size = new Size(190, 28), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var закрыть = new Button { Location = new Point(198, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			закрыть.Click += (s, e) => Закрыть();
			гистограмма = new Panel { Location = new Point(4, 32), Size = new Size(212, 110), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.Black };
			гистограмма.Paint += гистограмма_Paint;
			яркость = ползунок("Яркость", 148, sbyte.MinValue, sbyte.MaxValue);
			контраст = ползунок("Контраст", 198, sbyte.MinValue, sbyte.MaxValue);
			// The range is in tenths, giving gamma 0.1 to 4.0.
			гамма = ползунок("Гамма", 248, 1, 40);
			var поУмолчанию = new Button { Text = "По умолчанию", Location = new Point(116, 298), Size = new Size(100, 25) };
			поУмолчанию.Click += (s, e) =>
			{
				// Each assignment fires ValueChanged outside filling, so every setting is reset as
				// it happens.
				яркость.Value = 0;
				контраст.Value = 0;
				гамма.Value = 10;
			};
			Controls.AddRange(new Control[] { label_Text, закрыть, гистограмма, поУмолчанию });
			заполнить();
		}

		private TrackBar ползунок(string название, int y, int min, int max)
		{
			Controls.Add(new Label { Text = название, Location = new Point(4, y + 4), Size = new Size(64, 20) });
			var бар = new TrackBar { Location = new Point(70, y), Size = new Size(146, 45), Minimum = min, Maximum = max, TickStyle = TickStyle.None };
			бар.ValueChanged += (s, e) => изменено();
			Controls.Add(бар);
			return бар;
		}

		private void заполнить()
		{
			if (настройки.Length == 0)
				return;
			заполнение = true;
			var первая = настройки[0];
			яркость.Value = первая.ЯркостьДекодера;
			контраст.Value = первая.КонтрастДекодера;
			// Gamma is scaled to tenths and clamped: 2.2 becomes 22, and 5.0 becomes 50, which is
			// clamped to 40.
			гамма.Value = Math.Max(гамма.Minimum, Math.Min(гамма.Maximum, (int)Math.Round(первая.ГаммаДекодера * 10)));
			заполнение = false;
		}

		private void изменено()
		{
			гистограмма.Invalidate();
			if (заполнение)
				return;
			foreach (var н in настройки)
			{
				// The brightness and contrast sliders span exactly the sbyte range, so these casts
				// keep the values.
				н.ЯркостьДекодера = (sbyte)яркость.Value;
				н.КонтрастДекодера = (sbyte)контраст.Value;
				н.ГаммаДекодера = гамма.Value / 10.0;
			}
		}

		/// <summary>The shown level of an input level 0..255 with the current settings.</summary>
		protected int уровень(int вход)
		{
			double x = вход / 255.0;
			// Contrast 0 gives k = 1, and 127 gives about 1.99, which steepens the slope around
			// mid-grey.
			double k = (контраст.Value + 128) / 128.0;
			double y = (x - 0.5) * k + 0.5 + яркость.Value / 255.0;
			y = Math.Max(0, Math.Min(1, y));
			// With brightness 0, contrast 0 and gamma 10 the mapping is identity, so 128 stays
			// 128. Gamma 20 raises y to the power 0.5, so 0.25 becomes 0.5.
			y = Math.Pow(y, 1.0 / (гамма.Value / 10.0));
			return (int)Math.Round(y * 255);
		}

		private void гистограмма_Paint(object sender, PaintEventArgs e)
		{
			var r = гистограмма.ClientRectangle;
			for (int x = 0; x < r.Width; x++)
			{
				// Maps columns 0..Width-1 onto 0..255. Max(1, ...) avoids division by zero on a
				// one-pixel-wide panel.
				int вход = x * 255 / Math.Max(1, r.Width - 1);
				// Scaling by Height-1 makes level 255 reach the top row.
				int h = уровень(вход) * (r.Height - 1) / 255;
				e.Graphics.DrawLine(Pens.LightGray, x, r.Height - 1, x, r.Height - 1 - h);
			}
		}
	}
}
