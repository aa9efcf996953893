using System;
using System.Windows.Forms;
using CommonControls.Interfaces;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The player's day picker: a date box with a drop-down month. Choosing a day (or setting
	/// Дата) reports it; установитьДату only shows it. Until a day is chosen Дата is MinValue.
	/// </summary>
	public class Календарь : UserControl, CommonControls.Interfaces.IКалендарь, IКалендарь
	{
		private readonly DateTimePicker picker;
		private DateTime дата = DateTime.MinValue;
		private bool молча;

		public event CommonControls.Interfaces.ВыборДняHandler ВыборДня;
		public event EventHandler КалендарикРаскрыт;
		/// <summary>The user chose a day (or a range: Дата to Дата2).</summary>
		public event EventHandler ВыбранДень;
		private ВидеоКлиент.utils.ВыборДняHandler выборДняUtils;

		event ВидеоКлиент.utils.ВыборДняHandler IКалендарь.ВыборДня
		{
			add { выборДняUtils += value; }
			remove { выборДняUtils -= value; }
		}

		public Календарь()
		{
			picker = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };
			picker.ValueChanged += (sender, e) =>
			{
				if (молча)
					return;
				if (ОграничитьВводТолькоЖирнымиДатами && Array.IndexOf(ПравильныеДни, picker.Value.Date) < 0)
				{
					// Only days with records may be chosen: the box goes back to the chosen day.
					установитьДату(дата);
					return;
				}
				дата = picker.Value.Date;
				Дата2 = дата;
				сообщитьВыбор();
				ВыбранДень?.Invoke(this, EventArgs.Empty);
			};
			picker.DropDown += (sender, e) => КалендарикРаскрыт?.Invoke(this, EventArgs.Empty);
			Controls.Add(picker);
			Height = picker.Height;
		}

		/// <summary>The chosen day; setting it reports the choice.</summary>
		public DateTime Дата
		{
			get => дата;
			set
			{
				установитьДату(value);
				if (value != DateTime.MinValue)
					сообщитьВыбор();
			}
		}

		/// <summary>The last day of the chosen range (this picker chooses one day: the same as Дата).</summary>
		public DateTime Дата2 { get; private set; } = DateTime.MinValue;

		/// <summary>Only the days that have records (ПравильныеДни) may be chosen.</summary>
		public bool ОграничитьВводТолькоЖирнымиДатами { get; set; }

		private void сообщитьВыбор()
		{
			ВыборДня?.Invoke(дата);
			выборДняUtils?.Invoke(дата);
		}

		/// <summary>The days that have records.</summary>
		public DateTime[] ПравильныеДни { get; set; } = new DateTime[0];

		/// <summary>No day chosen, no days with records.</summary>
		public void Init()
		{
			установитьДату(DateTime.MinValue);
			ПравильныеДни = new DateTime[0];
		}

		/// <summary>Shows the day without reporting it.</summary>
		public void установитьДату(DateTime date)
		{
			дата = date == DateTime.MinValue ? date : date.Date;
			Дата2 = дата;
			молча = true;
			try
			{
				picker.Value = дата == DateTime.MinValue ? DateTime.Today : дата;
			}
			finally
			{
				молча = false;
			}
		}
	}
}
