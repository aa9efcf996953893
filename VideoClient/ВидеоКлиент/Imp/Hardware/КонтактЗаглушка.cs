/*
 * Holds a contact's number, name and host as a light record, builds its МаркерИсточника from them
 * with category Contact, and shows a default caption when no name is set.
 */
using System.ComponentModel;
using Domination.Net;
using vi;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// What a storage index keeps of a contact of the server's COM port: its number and name.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class КонтактЗаглушка : IЗаглушка
	{
		protected int порядковыйНомер;
		protected string имя;

		/// <summary>
		/// The parameterless form passes an empty PathString as the host and uses number 0.
		/// </summary>
		public КонтактЗаглушка()
			: this(new PathString(string.Empty), 0)
		{
		}

		public КонтактЗаглушка(Host host, int порядковыйНомер)
		{
			Host = host;
			this.порядковыйНомер = порядковыйНомер;
		}

		public ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Contact; }
		}

		[ReadOnly(true), System.ComponentModel.DisplayName("Название"), Description("Название контакта"), Category("Общие")]
		public string Имя
		{
			get { return имя; }
			set { имя = value; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
			set { порядковыйНомер = value; }
		}

		public Host Host { get; set; }

		public МаркерИсточника Маркер
		{
			get { return new МаркерИсточника(Host, порядковыйНомер, Категория); }
		}

		public override string ToString()
		{
			// Without a name, number 0 shows as "Контакт 1", the same fallback Контакт uses.
			return имя ?? Контакт.ИМЯ + " " + (порядковыйНомер + 1);
		}
	}
}
