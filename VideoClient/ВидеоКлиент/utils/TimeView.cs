/*
 * Shows a TimeSpan as text; every change of Value, of one of its parts or of SecsVisible rewrites
 * Text through показать.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Показ времени суток в виде "чч:мм:сс" (или "чч:мм" без секунд), обычно только для чтения.
	/// </summary>
	public class TimeView : TextBox, ITimeControl
	{
		private TimeSpan value;
		private bool secsVisible = true;

		[Browsable(false)]
		public TimeSpan Value
		{
			get { return value; }
			set
			{
				this.value = value;
				показать();
			}
		}

		public int Часы
		{
			get { return value.Hours; }
			// Rebuilds the span from the new hours and the current minutes and seconds, so the
			// Value setter refreshes the text.
			set { Value = new TimeSpan(value, this.value.Minutes, this.value.Seconds); }
		}

		public int Минуты
		{
			get { return value.Minutes; }
			set { Value = new TimeSpan(this.value.Hours, value, this.value.Seconds); }
		}

		public int Секунды
		{
			get { return value.Seconds; }
			set { Value = new TimeSpan(this.value.Hours, this.value.Minutes, value); }
		}

		/// <summary>Показывать ли секунды.</summary>
		public bool SecsVisible
		{
			get { return secsVisible; }
			set
			{
				secsVisible = value;
				показать();
			}
		}

		private void показать()
		{
			// Pads each part to two digits: 9 h 5 min 7 s gives 09:05:07, or 09:05 without
			// seconds.
			Text = string.Format(secsVisible ? "{0:00}:{1:00}:{2:00}" : "{0:00}:{1:00}", value.Hours, value.Minutes, value.Seconds);
		}
	}
}
