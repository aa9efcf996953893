/*
 * Stands for a contact with a fixed number and an optional name, and takes its host, server and
 * most rights from the I/O devices it was built with. Its closed or open state changes only
 * through изменитьСостояние. On a real change, that method raises the alarm events and checks the
 * stored local events. The local event list has its own lock object, which the checking helper
 * also receives. Decorators and the archive view are built on first read. Refresh reaches the
 * display only after управлениеОтображением is set, and Dispose drops every subscriber and the
 * display link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// A contact that the server's settings do not hold: found in an archive's records or in a
	/// storage index. It has no settings of its own; its rights are those of its I/O devices.
	/// </summary>
	public class НовыйКонтакт : IКонтакт, IОбъектВДереве, IОбъектСУровнемДоступа, IDisposable
	{
		private readonly IIODevices ioDevices;
		private readonly int порядковыйНомер;
		/// <summary>
		/// The same object is passed to ОбъектСТревогойHelper.проверитьЛокальныеСобытия, so adding,
		/// clearing and checking the list all go through one lock.
		/// </summary>
		private readonly NamedObject локСобытия_SyncRoot = new NamedObject("НовыйКонтакт.локСобытия_SyncRoot");
		private readonly ArrayList локСобытия = new ArrayList();
		private IОбъектВДереве объектВПлеере;
		private Decorators decorators;
		/// <summary>
		/// Starts false (open), so the first call with true already counts as a change; there is no
		/// "not yet known" flag as in Шлейф.
		/// </summary>
		private bool состояние;

		public event ТревогаHandler Тревога;
		public event ТревогаHandler ТревогаДляActiveX;
		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;
		public event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

		public НовыйКонтакт(IIODevices ioDevices, int порядковыйНомер)
		{
			this.ioDevices = ioDevices;
			this.порядковыйНомер = порядковыйНомер;
		}

		public string Имя { get; set; }

		public IIODevices IODevices
		{
			get { return ioDevices; }
		}

		public bool isActiv
		{
			get { return false; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
		}

		public Domination.Net.Host Host
		{
			get { return ioDevices.Host; }
		}

		public ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Contact; }
		}

		public IСервер Сервер
		{
			get { return ioDevices.Сервер; }
		}

		public МаркерИсточника Маркер
		{
			// A new marker is built on every read from the host, the number and the category.
			get { return new МаркерИсточника(Host, порядковыйНомер, Категория); }
		}

		/// <summary>
		/// Orders by number only, so host and category are ignored: contact 3 on two hosts compares
		/// equal. Anything that is not an IИсточникСигнала makes this contact sort first.
		/// </summary>
		public int CompareTo(object obj)
		{
			var другой = obj as IИсточникСигнала;
			if (другой == null)
				return -1;
			return порядковыйНомер.CompareTo(другой.ПорядковыйНомер);
		}

		public bool Состояние
		{
			get { return состояние; }
		}

		public void изменитьСостояние(bool новоеСостояние, DateTime time, int stateHash)
		{
			// Passing the current state again does nothing: no alarm and no local event check.
			if (состояние == новоеСостояние)
				return;
			состояние = новоеСостояние;
			// The alarm time is the caller's time; stateHash is not used in this method.
			ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, time);
			// The arguments carry the new state and its negation, e.g. open to closed gives
			// (Маркер, true, false).
			ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляКонтакта(Маркер, состояние, !состояние), локСобытия, локСобытия_SyncRoot);
		}

		public string Сообщение1
		{
			get { return "Замыкание на \"" + this + "\""; }
		}

		public string Сообщение2
		{
			get { return "Размыкание на \"" + this + "\""; }
		}

		public string Сообщение
		{
			get { return состояние ? Сообщение1 : Сообщение2; }
		}

		/// <summary>
		/// The setters here and on УровеньТревоги discard the value, so the signal stays empty and
		/// the level stays ТревогаВСистеме.
		/// </summary>
		public string СигналTревоги
		{
			get { return ""; }
			set { }
		}

		public ТипСобытияEnum УровеньТревоги
		{
			get { return ТипСобытияEnum.ТревогаВСистеме; }
			set { }
		}

		public void очиститьСписокЛокСобытий()
		{
			using (TimedLock.Lock(локСобытия_SyncRoot))
				локСобытия.Clear();
		}

		public void добавитьЛокСобытие(LocalEvent локСобытие)
		{
			using (TimedLock.Lock(локСобытия_SyncRoot))
				локСобытия.Add(локСобытие);
		}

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

		/// <summary>
		/// Configuring and controlling are always refused; connecting and playback follow the I/O
		/// devices.
		/// </summary>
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

		public int Отображение
		{
			// Image index 14 while closed, 13 while open.
			get { return состояние ? 14 : 13; }
		}

		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			// A new empty list on each call, so this contact has no context menu commands.
			return new List<КоммандаКонтекстногоМеню>();
		}

		public УправлениеОтображением управлениеОтображением { get; set; }

		public void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		/// <summary>
		/// The archive view of the contact, made when first asked for.
		/// </summary>
		public IОбъектВДереве ОбъектВПлеере
		{
			get { return объектВПлеере ?? (объектВПлеере = new КонтактВПлеере(this)); }
		}

		public IОбъектВДереве ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			// The contact is placed in the tree under its I/O devices node.
			ОбъектВДеревеHelper.добавитьСебяВДерево(ioDevices, this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		#endregion

		public override string ToString()
		{
			// `??` binds looser than `+`, so without a name the number is shown counted from 1;
			// number 0 gives ИМЯ followed by " 1".
			return Имя ?? Контакт.ИМЯ + " " + (порядковыйНомер + 1);
		}

		/// <summary>
		/// Clears subscribers and the display link only; the state and the local event list are
		/// kept.
		/// </summary>
		public void Dispose()
		{
			Тревога = null;
			ТревогаДляActiveX = null;
			ОповещениеОТревогахИзменено = null;
			ЗвукТревогиИзменён = null;
			управлениеОтображением = null;
		}
	}
}
