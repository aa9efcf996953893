using System.Collections;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// A ВЭРС panel found in an archive's records. The settings hold none of its loops, so it has
	/// no loop groups; its archive view follows the panel's recorded state.
	/// </summary>
	public class НовыйВэрс : НовыйКонтролёр, IВэрс
	{
		private readonly ВэрсВПлеере вэрсВПлеере;
		private readonly IГруппаШлейфов[] группаШлейфов = new IГруппаШлейфов[0];

		public НовыйВэрс(IIODevices ioDevices, int адрес)
			: base(ioDevices, адрес)
		{
			вэрсВПлеере = new ВэрсВПлеере(this);
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Vers; }
		}

		public override int Отображение
		{
			get { return 20; }
		}

		public IШлейф this[int index]
		{
			get { return null; }
		}

		public IГруппаШлейфов[] ГруппаШлейфов
		{
			get { return группаШлейфов; }
		}

		public override IОбъектВДереве ОбъектВПлеере
		{
			get { return вэрсВПлеере; }
		}

		public override IEnumerator GetEnumerator()
		{
			return группаШлейфов.GetEnumerator();
		}

		public override КонтролёрЗаглушка создатьЗаглушку()
		{
			return new ВэрсЗаглушка(Host, порядковыйНомер) { Имя = ToString() };
		}

		public override string ToString()
		{
			return Имя ?? Вэрс.ИМЯ + " " + порядковыйНомер;
		}
	}
}
