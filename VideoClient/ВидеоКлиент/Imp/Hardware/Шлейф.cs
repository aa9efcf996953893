/*
 * Models one loop of a group. It reads its settings through the ПередатчикКомманды base under the
 * key prefix from строкаНастройки, and опознатьНастройку strips that prefix before matching the
 * caption, title and msg keys. State comes in through изменитьСостояние: the first value is only
 * recorded, and each later difference raises the alarm events and checks local events. That check
 * gets flags for duty on, duty off and entering alarm. Rights, server and address come from the
 * group. The archive view and decorators are built once in the constructor. Arm and disarm menu
 * commands call the panel's дежурствоШлейф.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using HWControllers;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// A loop of a ВЭРС alarm panel ("[номер]." inside its group's settings). Its number is global
	/// across the panel's groups (group * 8 + slot); its state comes from the panel's loop array.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class Шлейф : ПередатчикКомманды, IШлейф, IОбъектВДереве, IОбъектСУровнемДоступа, IОбъектСИменем, IУтаскиваемыйВСобытияОбъект, IУтаскиваемыйОбъект
	{
		/// <summary>
		/// Key suffix of the name; the full key adds the prefix, e.g. "[3].caption" for loop 3.
		/// </summary>
		private const string НазваниеСтрокаНастройки = "caption";

		private readonly ГруппаШлейфов группаШлейфов;
		private readonly ШлейфВПлеере шлейфВПлеере;
		private readonly Decorators decorators;
		private readonly NamedObject локСобытия_SyncRoot = new NamedObject("Шлейф.локСобытия_SyncRoot");
		private readonly ArrayList локСобытия = new ArrayList();
		private УправлениеОтображением _управлениеОтображением;
		/// <summary>
		/// Starts as Empty, but the flag below, not this value, marks that no state has been
		/// received yet.
		/// </summary>
		private SVersShlafe состояние = SVersShlafe.Empty;
		private bool состояниеНеОпределено = true;
		private bool disposed;

		public event ТревогаHandler Тревога;
		public event ТревогаHandler ТревогаДляActiveX;
		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;

		/// <summary>
		/// Explicit interface event with empty add and remove: subscriptions are dropped and this
		/// event never fires.
		/// </summary>
		event IОбъектСОповещениемHandler IОбъектСОповещением.ЗвукТревогиИзменён
		{
			add { }
			remove { }
		}

		public Шлейф(ГруппаШлейфов группаШлейфов, int порядковыйНомер)
			: base(группаШлейфов, порядковыйНомер)
		{
			this.группаШлейфов = группаШлейфов;
			шлейфВПлеере = new ШлейфВПлеере(this);
			// Decorators are made eagerly here, unlike the lazy ones in НовыйКонтролёр.
			decorators = DecoratorsFactory.createDecorators(this);
		}

		protected override string строкаНастройки
		{
			// E.g. number 3 gives "[3].", which every setting key of this loop starts with.
			get { return "[" + порядковыйНомер + "]."; }
		}

		public ГруппаШлейфов ГруппаШлейфов
		{
			get { return группаШлейфов; }
		}

		IГруппаШлейфов IШлейф.ГруппаШлейфов
		{
			get { return группаШлейфов; }
		}

		public IIODevices IODevices
		{
			get { return группаШлейфов.Вэрс.ГруппаКонтроллёров.IODevices; }
		}

		public int Адрес
		{
			get { return группаШлейфов.Адрес; }
		}

		/// <summary>
		/// `new` hides the base's Сервер; this and the interface version below both return the
		/// group's server.
		/// </summary>
		public new Сервер Сервер
		{
			get { return группаШлейфов.Сервер; }
		}

		IСервер IИсточникСигнала.Сервер
		{
			get { return группаШлейфов.Сервер; }
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Shlafe; }
		}

		public override МаркерИсточника Маркер
		{
			// The extended marker adds the group's Адрес to host, number and category.
			get { return new РасширенныйМаркерИсточника(Host, порядковыйНомер, Категория, Адрес); }
		}

		/// <summary>
		/// The panel does not answer: the loop's state is not known.
		/// </summary>
		public bool isLost
		{
			get { return группаШлейфов.Вэрс.IsLost; }
		}

		public SVersShlafe Состояние
		{
			get { return состояние; }
		}

		public bool СостояниеНеОпределено
		{
			get { return состояниеНеОпределено; }
		}

		/// <summary>
		/// Takes the loop's entry of the panel's state. The first state is taken silently; a later
		/// change raises the alarm and checks the local events.
		/// </summary>
		public void изменитьСостояние(SVersShlafe новоеСостояние)
		{
			// After the first state, a value equal by CompareTo is ignored. The first call always
			// goes on, even if it equals Empty.
			if (!состояниеНеОпределено && состояние.CompareTo(новоеСостояние) == 0)
				return;
			// The old state and the first-call flag are taken before overwriting, because the
			// event flags below need both.
			SVersShlafe прежнее = состояние;
			bool первое = состояниеНеОпределено;
			состояние = новоеСостояние;
			состояниеНеОпределено = false;
			if (!первое)
			{
				// Uses the current local time, not a time from the caller.
				ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, DateTime.Now);
				// Flags are duty armed, duty disarmed, alarm entered. E.g. old {vsNormal, off
				// duty} and new {vsAlarm, on duty} give (true, false, true).
				ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляШлейфа(Маркер,
					!прежнее.isDuty && новоеСостояние.isDuty, прежнее.isDuty && !новоеСостояние.isDuty,
					новоеСостояние.state == EVersState.vsAlarm && прежнее.state != EVersState.vsAlarm), локСобытия, локСобытия_SyncRoot);
			}
			// Runs on the first state too, so the icon leaves the unknown image 18.
			Refresh();
		}

		#region название и сообщения

		[Description("Название шлейфа"), Category("Общие"), System.ComponentModel.DisplayName("Название"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Название
		{
			// With no stored title, the name counts from 1: loop 0 gives "Шлейф 1".
			get { return GetTitle1251(НазваниеСтрокаНастройки) ?? "Шлейф " + (порядковыйНомер + 1); }
			set { SetTitle1251(value); }
		}

		public override string ToString()
		{
			return Название;
		}

		[Description("Сообщение при тревоге на шлейфе"), Category("Оповещение"), System.ComponentModel.DisplayName("Сообщение"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение
		{
			// The text built from the loop's and the panel's names is the second argument to
			// получитьНастройку.
			get { return получитьНастройку("msg", "Тревога на шлейфе \"" + this + "\" устройства \"" + группаШлейфов.Вэрс + "\""); }
			set { изменитьНастройку("msg", StringValueHelper.преобразоватьНастройкуДляОтправки(value)); }
		}

		[Browsable(false)]
		public string СигналTревоги
		{
			get { return ""; }
			set { }
		}

		[Browsable(false)]
		public ТипСобытияEnum УровеньТревоги
		{
			// Only vsNormal counts as an ordinary event; every other state is an alarm.
			get { return состояние.state == EVersState.vsNormal ? ТипСобытияEnum.СобытиеВСистеме : ТипСобытияEnum.ТревогаВСистеме; }
			set { }
		}

		void IОбъектСОповещением.очиститьСписокЛокСобытий()
		{
			using (TimedLock.Lock(локСобытия_SyncRoot))
				локСобытия.Clear();
		}

		void IОбъектСОповещением.добавитьЛокСобытие(LocalEvent localEvent)
		{
			using (TimedLock.Lock(локСобытия_SyncRoot))
				локСобытия.Add(localEvent);
		}

		public override bool опознатьНастройку(string настройка, string value)
		{
			// The closing bracket keeps prefixes apart: "[12].msg" does not start with "[1].".
			if (!настройка.StartsWith(строкаНастройки))
				return false;
			настройка = настройка.Substring(строкаНастройки.Length);
			// All three keys refresh the tree node, but only msg notifies
			// ОповещениеОТревогахИзменено subscribers.
			if (настройка == НазваниеСтрокаНастройки || настройка == Title1251 || настройка == "msg")
			{
				if (ОповещениеОТревогахИзменено != null && настройка == "msg")
					ОповещениеОТревогахИзменено(this);
				Refresh();
				return true;
			}
			return false;
		}

		#endregion

		#region права

		public int Уровень_доступа
		{
			get { return группаШлейфов.Уровень_доступа; }
		}

		public IДоступ Права
		{
			get { return группаШлейфов.Права; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return группаШлейфов.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return группаШлейфов.МожемПодключиться; }
		}

		public bool МожемНастраивать
		{
			get { return группаШлейфов.МожемНастраивать; }
		}

		public bool МожемВоспроизводить
		{
			get { return группаШлейфов.МожемВоспроизводить; }
		}

		public bool МожемУправлять
		{
			get { return группаШлейфов.МожемУправлять; }
		}

		#endregion

		#region дерево

		Decorators IОбъектВДереве.Декораторы
		{
			get { return decorators; }
		}

		/// <summary>
		/// Icon: unknown, normal (on or off duty), alarm.
		/// </summary>
		public int Отображение
		{
			get
			{
				// A lost panel wins over a known state: unknown or lost gives 18, vsNormal 13,
				// anything else 14.
				if (состояниеНеОпределено || isLost) return 18;
				if (состояние.state == EVersState.vsNormal) return 13;
				return 14;
			}
		}

		/// <summary>
		/// Arm or disarm this loop (the panel's command 22).
		/// </summary>
		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			var результат = new List<КоммандаКонтекстногоМеню>();
			// Without control rights the list is empty.
			if (МожемУправлять)
			{
				// Each lambda captures this loop's number. The fourth argument is the command's
				// menu position from ПостановкаEnum.
				результат.Add(new КоммандаКонтекстногоМенюШлейфаИГрупп(Вэрс.ПОСТАВИТЬ, (s, e) => группаШлейфов.Вэрс.дежурствоШлейф(порядковыйНомер, true), (int)ПостановкаEnum.ПоставитьШлейфНаДежурство, порядковыйНомер));
				результат.Add(new КоммандаКонтекстногоМенюШлейфаИГрупп(Вэрс.СНЯТЬ, (s, e) => группаШлейфов.Вэрс.дежурствоШлейф(порядковыйНомер, false), (int)ПостановкаEnum.СнятьШлейфСДежурства, порядковыйНомер));
			}
			return результат;
		}

		public УправлениеОтображением управлениеОтображением
		{
			get { return _управлениеОтображением; }
			set { _управлениеОтображением = value; }
		}

		public void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		public IОбъектВДереве ОбъектВПлеере
		{
			get { return шлейфВПлеере; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			ОбъектВДеревеHelper.добавитьСебяВДерево(группаШлейфов, this);
			// Sets up the alarm signal only when no handler is attached yet and a display link
			// exists.
			if (ОповещениеОТревогахИзменено == null && управлениеОтображением != null)
				управлениеОтображением.управление.настроитьСигналTревоги(this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
			// Leaving the tree drops these two events but keeps ТревогаДляActiveX subscribers.
			ОповещениеОТревогахИзменено = null;
			Тревога = null;
		}

		#endregion

		public ШлейфЗаглушка создатьЗаглушку()
		{
			// The stub copies host, the group's address, the number and the current name.
			return new ШлейфЗаглушка(Host, Адрес, порядковыйНомер) { Имя = ToString() };
		}

		public void Dispose()
		{
			// The flag makes a second Dispose call do nothing.
			if (disposed)
				return;
			disposed = true;
			ОповещениеОТревогахИзменено = null;
			Тревога = null;
			ТревогаДляActiveX = null;
			управлениеОтображением = null;
		}
	}
}
