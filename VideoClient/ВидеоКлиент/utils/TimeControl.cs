/*
 * Edits a time of day in three spin fields, laid out left to right for hours, minutes and seconds.
 * Each field change goes through поле_ValueChanged to ValueChanged. While the Value setter writes
 * all three fields, установка holds these events back, and the setter then raises one event at the
 * end.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Поле ввода времени суток: часы, минуты и секунды в трёх полях прокрутки.
	/// </summary>
	public class TimeControl : UserControl, ITimeControl
	{
		private readonly TimeUpDown часы;
		private readonly TimeUpDown минуты;
		private readonly TimeUpDown секунды;
		/// <summary>
		/// True only inside the Value setter, so поле_ValueChanged skips the per-field events.
		/// </summary>
		private bool установка;

		/// <summary>Время изменилось (пользователем или через Value).</summary>
		public event EventHandler ValueChanged;

		public TimeControl()
		{
			часы = создатьПоле(0, 23);
			минуты = создатьПоле(40, 59);
			секунды = создатьПоле(80, 59);
			Controls.AddRange(new Control[] { часы, минуты, секунды });
			Size = new System.Drawing.Size(120, 20);
		}

		private TimeUpDown создатьПоле(int x, int maximum)
		{
			// Each field is 40 pixels wide, so the offsets 0, 40 and 80 put the three side by side
			// in the 120-pixel control.
			var поле = new TimeUpDown { Location = new System.Drawing.Point(x, 0), Size = new System.Drawing.Size(40, 20), Maximum = maximum };
			поле.ValueChanged += поле_ValueChanged;
			return поле;
		}

		/// <summary>Время суток; значение вне 00:00:00 - 23:59:59 не принимается (исключение).</summary>
		[Browsable(false)]
		public TimeSpan Value
		{
			get { return new TimeSpan(Часы, Минуты, Секунды); }
			set
			{
				// Days is 0 only below 24 hours, so 24:00:00 (Days 1) and any negative span are
				// rejected before any field changes.
				if (value < TimeSpan.Zero || value.Days > 0)
					throw new ArgumentOutOfRangeException("value", value, "Время суток должно быть от 00:00:00 до 23:59:59");
				var было = Value;
				установка = true;
				try
				{
					часы.Value = value.Hours;
					минуты.Value = value.Minutes;
					секунды.Value = value.Seconds;
				}
				finally
				{
					установка = false;
				}
				// Compares whole seconds read back from the fields: setting 10:20:30.5 while
				// 10:20:30 is shown raises nothing.
				if (было != Value)
					OnValueChanged(EventArgs.Empty);
			}
		}

		public int Часы
		{
			get { return (int)часы.Value; }
			set { часы.Value = value; }
		}

		public int Минуты
		{
			get { return (int)минуты.Value; }
			set { минуты.Value = value; }
		}

		public int Секунды
		{
			get { return (int)секунды.Value; }
			set { секунды.Value = value; }
		}

		public bool ReadOnly
		{
			get { return часы.ReadOnly; }
			set { часы.ReadOnly = минуты.ReadOnly = секунды.ReadOnly = value; }
		}

		/// <summary>Можно ли менять секунды.</summary>
		public bool SecsEnabled
		{
			get { return секунды.Enabled; }
			set { секунды.Enabled = value; }
		}

		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		private void поле_ValueChanged(object sender, EventArgs e)
		{
			if (!установка)
				OnValueChanged(e);
		}
	}
}
