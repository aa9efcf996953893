using System.Collections;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// An ADAM module found in an archive's records. The settings hold none of its pins, so its
	/// pin groups are empty; its archive view follows the module's recorded state.
	/// </summary>
	public class НовыйАдам : НовыйКонтролёр, IАдам
	{
		private readonly АдамВПлеере адамВПлеере;

		public НовыйАдам(IIODevices ioDevices, int адрес)
			: base(ioDevices, адрес)
		{
			адамВПлеере = new АдамВПлеере(this);
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Adam; }
		}

		public IPins InPins
		{
			get { return null; }
		}

		public IPins OutPins
		{
			get { return null; }
		}

		public override IОбъектВДереве ОбъектВПлеере
		{
			get { return адамВПлеере; }
		}

		public override IEnumerator GetEnumerator()
		{
			return new ArrayList().GetEnumerator();
		}

		public override КонтролёрЗаглушка создатьЗаглушку()
		{
			return new АдамЗаглушка(Host, порядковыйНомер) { Имя = ToString() };
		}

		public override string ToString()
		{
			return Имя ?? Адам.ИМЯ + " " + порядковыйНомер;
		}
	}
}
