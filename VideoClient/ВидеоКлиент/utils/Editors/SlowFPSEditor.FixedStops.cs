/*
 * Edits the SlowFPS of each selected ДваДетектораPRO detector with a myTrackBar whose positions
 * index a fixed table of steps. index2fps turns a position into a rate, and fps2index turns a rate
 * back into a position through DetectorFPMSConvertor.fps2ms. Any rate below 14 is treated as off
 * and stored as 0. setРежимРедактирования saves the detector's current SlowFPS in общаяSlowFPS,
 * and настроитьКонтрол later uses that value to place the slider.
 */
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
	public class SlowFPSEditor : PRODetectorEditor
	{
		/// <summary>
		/// After integer division by 40, these entries give the rates 0, 14, 25, 37, 50, 62, 75, 87
		/// and 100.
		/// </summary>
		private static readonly int[] values = new int[] { 0, 560, 1000, 1500, 2000, 2500, 3000, 3500, 4000 };
		protected int общаяSlowFPS;

		private int index2fps(int index) { return values[index] / 40; }
		private int fps2index(int fps)
		{
			if (fps < 14)
			{
				return 0;
			}
			int ms = DetectorFPMSConvertor.fps2ms(fps);
			for (int i = 0; i < values.Length; i++)
			{
				if (ms <= values[i])
				{
					return i;
				}
			}
			// Rates whose converted value is above every entry fall on the last step.
			return values.Length - 1;
		}


		protected override void сменаЗначения(object sender, System.EventArgs e)
		{
			TrackBar trackBar = (TrackBar)sender;
			int значение = index2fps(trackBar.Value);
			if (значение < 14)
			{
				значение = 0;
				((myTrackBar)control).Text = "Выкл";
			}
			else
			{
				double seconds = DetectorFPSecConvertor.fps2sec(значение);
				// A computed 0.6 seconds is shown on the label as 0.5.
				if (seconds == 0.6)
				{
					seconds = 0.5;
				}
				((myTrackBar)control).Text = seconds.ToString() + " сек";
			}

			foreach (ДваДетектораPRO детектор in детекторы)
			{
				// Only detectors whose value differs are assigned.
				if (детектор.SlowFPS != значение)
				{
					детектор.SlowFPS = значение;
				}
			}
		}

		protected override void настроитьКонтрол(Control контрол, int значение)
		{
			myTrackBar трекбар = (myTrackBar)контрол;
			трекбар.приписка = " сек";
			трекбар.TrackBar.SetRange(0, values.Length - 1);
			трекбар.min = 0;
			трекбар.max = values.Length - 1;
			трекбар.TrackBar.TickFrequency = 1;
			трекбар.Value = fps2index(общаяSlowFPS);
		}

		protected override object возвратЗначения(Control контрол)
		{
			myTrackBar трекбар = (myTrackBar)контрол;
			int значение = index2fps(трекбар.Value);
			if (значение < 14)
			{
				значение = 0;
			}
			return значение;
		}


		protected override void setРежимРедактирования(ДваДетектораPRO детектор, bool режим)
		{
			детектор.режимРедактированияSlowFPS = режим;
			общаяSlowFPS = детектор.SlowFPS;
		}
	}
}
