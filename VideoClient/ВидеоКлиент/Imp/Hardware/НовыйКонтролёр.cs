/*
 * Abstract base for controllers that have no settings of their own. Subclasses supply the
 * category, the stub, the enumerator and the archive view. This base takes the host, server,
 * controller group and its connect and playback rights from the I/O devices. On-state, lost flag
 * and configure and control rights are constants, not read from a device. Decorators are built on
 * first read. Refresh reaches the display only after управлениеОтображением is set, and the
 * virtual Dispose drops that link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// A controller that the server's settings do not hold: found in an archive's records (the
	/// player's controller list) or in a storage index. It has no settings of its own; its rights
	/// are those of its I/O devices, and its archive view goes when the view closes.
	/// </summary>
	public abstract class НовыйКонтролёр : IКонтроллёр, IОбъектВДереве, IОбъектСУровнемДоступа
	{
		protected readonly IIODevices ioDevices;
		protected readonly int порядковыйНомер;
		private Decorators decorators;

		protected НовыйКонтролёр(IIODevices ioDevices, int адрес)
		{
			this.ioDevices = ioDevices;
			// The address is stored as the sequence number, so Адрес and ПорядковыйНомер always
			// return the same value.
			порядковыйНомер = адрес;
		}

		public string Имя { get; set; }

		public int Адрес
		{
			get { return порядковыйНомер; }
		}

		public IГруппаКонтроллёров ГруппаКонтроллёров
		{
			// The group is the I/O devices' controller list, not one passed in.
			get { return ioDevices.Контроллёры; }
		}

		public bool IsLost
		{
			get { return false; }
		}

		public bool УдалятьУстройстваПриЗакрытииВида
		{
			get { return true; }
		}

		/// <summary>
		/// Always Вкл, and IsLost is always false.
		/// </summary>
		public ВклВыклType Состояние
		{
			get { return ВклВыклType.Вкл; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
		}

		public Domination.Net.Host Host
		{
			get { return ioDevices.Host; }
		}

		public abstract ТипИсточникаEnum Категория { get; }

		public IСервер Сервер
		{
			get { return ioDevices.Сервер; }
		}

		public МаркерИсточника Маркер
		{
			get { return new МаркерИсточника(Host, порядковыйНомер, Категория); }
		}

		/// <summary>
		/// Compares numbers only; anything that is not an IИсточникSignала sorts after this
		/// controller.
		/// </summary>
		public int CompareTo(object obj)
		{
			var другой = obj as IИсточникСигнала;
			if (другой == null)
				return -1;
			return порядковыйНомер.CompareTo(другой.ПорядковыйНомер);
		}

		public abstract КонтролёрЗаглушка создатьЗаглушку();

		public abstract IEnumerator GetEnumerator();

		#region права: те же, что у устройств ввода-вывода

		public int Уровень_доступа
		{
			get { return ioDevices.Уровень_доступа; }
		}

		public IДоступ Права
		{
			get { return ioDevices.Права; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return ioDevices.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return ioDevices.МожемПодключиться; }
		}

		public bool МожемНастраивать
		{
			get { return false; }
		}

		public bool МожемВоспроизводить
		{
			get { return ioDevices.МожемВоспроизводить; }
		}

		public bool МожемУправлять
		{
			get { return false; }
		}

		#endregion

		#region дерево

		public Decorators Декораторы
		{
			get { return decorators ?? (decorators = DecoratorsFactory.createDecorators(this)); }
		}

		public virtual int Отображение
		{
			// The default image is 12; НовыйВэрс overrides it with 20.
			get { return 12; }
		}

		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}

		public УправлениеОтображением управлениеОтображением { get; set; }

		public void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		public abstract IОбъектВДереве ОбъектВПлеере { get; }

		public IОбъектВДереве ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			ОбъектВДеревеHelper.добавитьСебяВДерево(ioDevices, this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		#endregion

		/// <summary>
		/// Virtual so subclasses can add their own cleanup; the base only drops the display link.
		/// </summary>
		public virtual void Dispose()
		{
			управлениеОтображением = null;
		}
	}
}
