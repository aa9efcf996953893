using System.Collections;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// An ADAM module found in an archive's records. The settings hold none of its pins, so its
	/// inputs and outputs are the module's full sets, by number; its archive view follows the
	/// module's recorded state.
	/// </summary>
	public class НовыйАдам : НовыйКонтролёр, IАдам
	{
		private readonly АдамВПлеере адамВПлеере;
		private readonly НовыеPins inPins;
		private readonly НовыеPins outPins;

		public НовыйАдам(IIODevices ioDevices, int адрес)
			: base(ioDevices, адрес)
		{
			адамВПлеере = new АдамВПлеере(this);
			inPins = new НовыеPins(this, false);
			outPins = new НовыеPins(this, true);
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Adam; }
		}

		public IPins InPins
		{
			get { return inPins; }
		}

		public IPins OutPins
		{
			get { return outPins; }
		}

		public override IОбъектВДереве ОбъектВПлеере
		{
			get { return адамВПлеере; }
		}

		public override IEnumerator GetEnumerator()
		{
			return new ArrayList { inPins, outPins }.GetEnumerator();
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
