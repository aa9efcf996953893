using System.ComponentModel;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// What a storage index keeps of a group of ВЭРС loops: the panel's address, the group's number
	/// and its caption.
	/// </summary>
	public class ГруппаШлейфовЗаглушка : IЗаглушка, IРасширеннаяЗаглушка
	{
		private int адрес;
		private int порядковыйНомер;
		private string имя;

		public ГруппаШлейфовЗаглушка(Host host, int адрес, int порядковыйНомер)
		{
			Host = host;
			this.адрес = адрес;
			this.порядковыйНомер = порядковыйНомер;
		}

		[ReadOnly(true), System.ComponentModel.DisplayName("Название"), Category("Общие")]
		public string Имя
		{
			get { return имя; }
			set { имя = value; }
		}

		public int Адрес
		{
			get { return адрес; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
			set { порядковыйНомер = value; }
		}

		public Host Host { get; set; }

		public МаркерИсточника Маркер
		{
			get { return new РасширенныйМаркерИсточника(Host, порядковыйНомер, ТипИсточникаEnum.ShlafesGroup, адрес); }
		}

		public override string ToString()
		{
			return имя ?? ГруппаШлейфов.ИМЯ + " " + (порядковыйНомер + 1);
		}
	}
}
