/*
 * Keeps one state bit per pin, starting false, and on each real change raises the alarm events and
 * then checks its registered local events against the new state. Identity comes from the group and
 * module: the marker carries the module's address as well as the pin's index, and rights are the
 * group's, with configuring and control always refused. Alarm texts are built from the pin and
 * module names, while the alarm signal and level are fixed and ignore writes.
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
	/// An input or output of an ADAM module that the server's settings do not hold (НовыйАдам):
	/// named by its number, with the rights of its group; its archive view follows the recorded
	/// state.
	/// </summary>
	public class НовыйPin : IPin
	{
		private readonly НовыеPins pins;
		private readonly int порядковыйНомер;
		/// <summary>
		/// Guards локСобытия: both list methods here take it through TimedLock, and it is passed
		/// along with the list when local events are checked.
		/// </summary>
		private readonly NamedObject локСобытия_SyncRoot = new NamedObject("НовыйPin.локСобытия_SyncRoot");
		private readonly ArrayList локСобытия = new ArrayList();
		private PinВПлеере pinВПлеере;
		private Decorators decorators;
		private bool состояние;

		public event ТревогаHandler Тревога;
		public event ТревогаHandler ТревогаДляActiveX;
		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;
		public event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

		public НовыйPin(НовыеPins pins, int порядковыйНомер)
		{
			this.pins = pins;
			this.порядковыйНомер = порядковыйНомер;
		}

		public IPins Pins
		{
			get { return pins; }
		}

		public int Адрес
		{
			get { return pins.Адам.Адрес; }
		}

		public int ПорядковыйНомер
		{
			get { return порядковыйНомер; }
		}

		public Domination.Net.Host Host
		{
			get { return pins.Host; }
		}

		public ТипИсточникаEnum Категория
		{
			get { return pins.Выходы ? ТипИсточникаEnum.OutPin : ТипИсточникаEnum.InPin; }
		}

		public IСервер Сервер
		{
			get { return pins.Сервер; }
		}

		public МаркерИсточника Маркер
		{
			// The pin's number is only its index in the group, so the marker also carries the
			// module's address.
			get { return new РасширенныйМаркерИсточника(Host, порядковыйНомер, Категория, Адрес); }
		}

		/// <summary>
		/// Anything that is not a signal source sorts as -1; otherwise only the numbers are
		/// compared, so pin 2 against pin 5 is negative whatever their modules.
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
			// A repeat of the held state is ignored; since the state starts false, a first true
			// raises an alarm and a first false does nothing.
			if (состояние == новоеСостояние)
				return;
			состояние = новоеСостояние;
			// The alarm goes first; then local events are checked with the marker, the new state
			// and the previous one, which after a change is always its negation.
			ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, time);
			ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляКонтакта(Маркер, состояние, !состояние), локСобытия, локСобытия_SyncRoot);
		}

		public string Сообщение1
		{
			// Default text built from the pin's and the module's names.
			get { return Pin.Сообщение1Default(ToString(), pins.Адам.ToString()); }
		}

		public string Сообщение2
		{
			get { return Pin.Сообщение2Default(ToString(), pins.Адам.ToString()); }
		}

		public string Сообщение
		{
			get { return состояние ? Сообщение1 : Сообщение2; }
		}

		public string СигналTревоги
		{
			// Fixed: no signal, and writes are dropped.
			get { return ""; }
			set { }
		}

		public ТипСобытияEnum УровеньТревоги
		{
			// The level is fixed, and writes are dropped.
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

		#region права: те же, что у группы

		public int Уровень_доступа
		{
			get { return pins.Уровень_доступа; }
		}

		public IДоступ Права
		{
			get { return pins.Права; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return pins.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return pins.МожемПодключиться; }
		}

		public bool МожемНастраивать
		{
			get { return false; }
		}

		public bool МожемВоспроизводить
		{
			get { return pins.МожемВоспроизводить; }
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
			get { return состояние ? 14 : 13; }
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

		/// <summary>
		/// The archive view of the pin, made when first asked for.
		/// </summary>
		public IОбъектВДереве ОбъектВПлеере
		{
			// Made once on first request and attached to the module's archive view, which must be
			// an АдамВПлеере.
			get { return pinВПлеере ?? (pinВПлеере = new PinВПлеере(this, (АдамВПлеере)pins.Адам.ОбъектВПлеере)); }
		}

		public IОбъектВДереве ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			// The group is the parent in the tree.
			ОбъектВДеревеHelper.добавитьСебяВДерево(pins, this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		#endregion

		public PinЗаглушка создатьЗаглушку()
		{
			// The stub type follows the group's direction and keeps the module address, the pin
			// index and the current name.
			if (pins.Выходы)
				return new OutPinЗаглушка(Host, Адрес, порядковыйНомер) { Имя = ToString() };
			return new InPinЗаглушка(Host, Адрес, порядковыйНомер) { Имя = ToString() };
		}

		public override string ToString()
		{
			// Shown one-based: the pin at index 0 is named with 1.
			return (pins.Выходы ? OutPin.ИМЯ : InPin.ИМЯ) + " " + (порядковыйНомер + 1);
		}

		public void Dispose()
		{
			Тревога = null;
			ТревогаДляActiveX = null;
			ОповещениеОТревогахИзменено = null;
			ЗвукТревогиИзменён = null;
			// Clears the handlers and the display link; the archive view object is left as it is.
			управлениеОтображением = null;
		}
	}
}
