/*
 * Holds plain, settable data that a storage index keeps for a loop. The marker is rebuilt from
 * these fields on each read, with the Shlafe category and the extended address, matching the shape
 * that Шлейф.Маркер builds. With no name, the fallback text is the same as the loop's own.
 */
using System.ComponentModel;
using Domination.Net;
using vi;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// What a storage index keeps of a ВЭРС loop: the panel's address, the loop's number and name.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class ШлейфЗаглушка : IЗаглушка, IРасширеннаяЗаглушка
	{
		protected int адрес;
		protected int порядковыйНомер;
		protected string имя;

		/// <summary>
		/// Chains to the main constructor with address and number 0.
		/// </summary>
		public ШлейфЗаглушка()
			: this(new PathString(string.Empty), 0, 0)
		{
		}

		public ШлейфЗаглушка(Host host, int адрес, int порядковыйНомер)
		{
			Host = host;
			this.адрес = адрес;
			this.порядковыйНомер = порядковыйНомер;
		}

		public ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Shlafe; }
		}

		[ReadOnly(true), System.ComponentModel.DisplayName("Название"), Description("Название устройства"), Category("Общие")]
		public string Имя
		{
			get { return имя; }
			set { имя = value; }
		}

		public int Адрес
		{
			get { return адрес; }
			set { адрес = value; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
			set { порядковыйНомер = value; }
		}

		public Host Host { get; set; }

		public МаркерИсточника Маркер
		{
			// Built like Шлейф.Маркер, so a stub and a loop with the same host, address and number
			// give markers with the same fields.
			get { return new РасширенныйМаркерИсточника(Host, порядковыйНомер, Категория, адрес); }
		}

		public override string ToString()
		{
			// Without a name, numbers count from 1: number 0 gives "Шлейф 1".
			return имя ?? "Шлейф " + (порядковыйНомер + 1);
		}
	}
}
