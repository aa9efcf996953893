using System;
using System.Collections;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// Контейнер контроллеров, подключенных к COM-порту.
	/// </summary>
	public class ГруппаКонтроллёров : ПередатчикКомманды, IГруппаКонтроллёров
	{
		/// <summary>
		/// Базовая строка настройки, до информации о конкретном контроллере.
		/// </summary>
		public const string базоваяCтрокаНастройки = "com1.";

		/// <summary>
		/// IODevices, в который входят устройства, подключенные к данному компьютеру.
		/// </summary>
		private IODevices ioDevices;

		private const string ДЛЯ_РАБОТЫ_ПРИБОРА = "Для работы прибора";

		public IIODevices IODevices
		{
			get { return ioDevices; }
		}

		private NamedObject контроллёры_SyncRoot = new NamedObject("ГруппаКонтроллёров.контроллёры_SyncRoot");
		private Hashtable контроллёры = new Hashtable();//пустой Hashtable, для начала работы.

		private int MAX_ADDR = 255;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="ioDevices">IODevices для данной группы контроллеров.</param>
		public ГруппаКонтроллёров(IODevices ioDevices) : base(ioDevices, 0)
		{
			this.ioDevices = ioDevices;
		}

		#region ПередатчикКомманды Implementation

		/// <summary>
		/// Базовая строка настройки группы контроллеров.
		/// </summary>
		protected override string строкаНастройки { get { return базоваяCтрокаНастройки; } }

		/// <summary>
		/// Анализирует название настройки и передаёт дальнейший анализ одному из контроллёров.
		/// </summary>
		/// <param name="настройка">Название настройки с учётом настроек группы контроллеров.</param>
		/// <param name="value">Значение настройки.</param>
		/// <returns>Всегда false.</returns>
		public override bool опознатьНастройку(string настройка, string value)
		{
			// Strips the group prefix, e.g. "com1.[00].type" becomes "[00].type", then the address
			// "00" gives 0.
			настройка = настройка.Substring(строкаНастройки.Length);
			//убираем у номера скобки "[" и "]" и извлекаем порядковый номер контроллёра.
			//Например, в из "[00].type" получаем "00" и конвертируем в int.
			int точка = настройка.IndexOf('.');
			if (точка < 0)
				return false;
			string адрес = настройка.Substring(0, точка).Replace("[", "").Replace("]", "");
			int порядковыйНомер;// порядковый номер контроллёра.
			try
			{
				// A name without '.' returns false before this point; an unparsable address
				// is ignored by returning false.
				порядковыйНомер = int.Parse(адрес);
			}
			catch
			{
				return false;
			}

			//обработка получившегося полного названия настройки дальше - внутри каждого контроллёра.
			if (this[порядковыйНомер] != null)
				this[порядковыйНомер].опознатьНастройку(настройка, value);
			else if (настройка.EndsWith(".type"))
			{
				Контроллёр контроллер = добавитьКонтроллёр(порядковыйНомер, value);
				if (контроллер != null)
					контроллер.добавитьСебяВДерево();
			}

			//таких настроек здесь нет, поэтому - будет возращёно false.
			return false;
		}

		/// <summary>
		///  Поиск контроллёров в БД инициализации, по включенным семейтвам контроллёров - Вэрс и Адам.
		/// </summary>
		public void найтиКонтроллёры()
		{
			// Addresses 0 through MAX_ADDR inclusive, 256 in all; only those whose enabled setting
			// is exactly "1" are created.
			for (int i = 0; i <= MAX_ADDR; ++i)
			{
				//включен ли контроллёр
				if (получитьНастройку("[" + i + "].enabled") == "1")
				{
					//добавляем контроллёр соответствующего типа
					добавитьКонтроллёр(i, получитьНастройку("[" + i + "].type"));
				}
			}
		}

		#endregion

		/// <summary>
		/// Создать контроллёр.
		/// </summary>
		/// <param name="адрес">Порядковый номер создаваемого контролёра.</param>
		/// <param name="тип">Тип источника: Вэрс или Адам.</param>
		public void создатьКонтроллёр(int адрес, ТипИсточникаEnum тип)
		{
			// Any type other than Вэрс is stored as Адам.
			изменитьНастройку("[" + адрес + "].type", (тип == ТипИсточникаEnum.Вэрс ? (int)ТипКонтроллёра.Вэрс : (int)ТипКонтроллёра.Адам));
			изменитьНастройку("[" + адрес + "].enabled", true);
		}

		public void удалить(Контроллёр контроллёр)
		{
			// Removed under the lock, but tree removal and disposal are outside it.
			using (TimedLock.Lock(SyncRoot))
			{
				контроллёры.Remove(контроллёр.ПорядковыйНомер);
			}
			контроллёр.убратьСебяИзДерева();
			контроллёр.Dispose();
		}

		/// <summary>
		/// The type setting holds the controller type number as text; any other text gives null and
		/// nothing is registered.
		/// </summary>
		private Контроллёр добавитьКонтроллёр(int адрес, string type)
		{
			Контроллёр контроллер = null;

			if (type == ((int)ТипКонтроллёра.Адам).ToString())
			{
				контроллер = new Адам(this, адрес, ioDevices);
                this.Сервер.проверитьBaudrate(контроллер.Маркер, ДЛЯ_РАБОТЫ_ПРИБОРА);
			}
			else if (type == ((int)ТипКонтроллёра.Вэрс).ToString())
			{
				контроллер = new Вэрс(this, адрес, ioDevices);
                // Вэрс requires 19200 baud; Адам's required rate comes from its own check
                // overload.
                this.Сервер.проверитьBaudrate(19200, контроллер.Маркер, ДЛЯ_РАБОТЫ_ПРИБОРА);
			}

			if (контроллер == null)
				return null;
			
			using (TimedLock.Lock(SyncRoot))
			{
				// Hashtable.Add throws on a repeated address, so an address is created only once.
				контроллёры.Add(адрес, контроллер);
			}
			return контроллер;
		}

		#region IОбъектСУровнемДоступа Implementation

		public int Уровень_доступа { get { return Сервер.Уровень_доступа; } }

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return ioDevices.ПолитикаБезопасности; } }

		public Boolean МожемПодключиться { get { return ioDevices.МожемПодключиться; } }

		public Boolean МожемНастраивать { get { return ioDevices.МожемНастраивать; } }

		public Boolean МожемВоспроизводить { get { return ioDevices.МожемВоспроизводить; } }

		public Boolean МожемУправлять { get { return ioDevices.МожемУправлять; } }

		#endregion

		public void добавитьКонтроллёрВДерево(Контроллёр контроллёр)
		{
			if (ioDevices.управлениеОтображением == null)
				return;

			IФабрикаОтображений фабрика = ioDevices.управлениеОтображением.фабрикаОтображений;
			фабрика.создатьОтображение(контроллёр);
			фабрика.добавитьОбъектВДерево(ioDevices, контроллёр);
		}

		public Сервер Сервер { get { return ioDevices.Сервер; } }
		
		public Контроллёр this[int адрес]
		{
			get
			{
				return (Контроллёр)контроллёры[адрес];
			}
		}
		IКонтроллёр IГруппаКонтроллёров.this[int адрес]
		{
			get
			{
				return (IКонтроллёр)контроллёры[адрес];
			}
		}

		#region ICollection Implementation

		public bool IsSynchronized
		{
			get { return контроллёры.IsSynchronized; }
		}

		public int Count
		{
			get { return контроллёры.Count; }
		}

        public void CopyTo(System.Array array, int index)
        {
            контроллёры.Values.CopyTo(array, index);
        }

		object System.Collections.ICollection.SyncRoot
		{
			get { return SyncRoot; }
		}

        public NamedObject SyncRoot
        {
            get { return контроллёры_SyncRoot; }
        }

		#endregion

		#region IEnumerable Implementation

        /// <summary>
        /// Enumerates a live Hashtable view; changing the group meanwhile makes enumeration throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return контроллёры.Values.GetEnumerator();
        }
		#endregion

		#region IDisposable Implementation
		/// <summary>
		/// Удалить контроллеры из списка.
		/// </summary>
		public void Dispose()
		{
			// Each controller is disposed before the table is cleared; the enumeration itself does
			// not remove items.
			foreach (Контроллёр el in this)
			{
				el.Dispose();
			}
			контроллёры.Clear();
		}
		#endregion
	}
}
