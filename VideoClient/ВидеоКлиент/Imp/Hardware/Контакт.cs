/*
 * Models one contact of a server's contact group. Its closed or open state is one bit of a byte
 * the server reports, its caption and alarm messages are kept as settings, and its rights come
 * from the group. A change after the first known state raises Тревога, checks the local events and
 * refreshes the tree node. опознатьНастройку reacts to setting updates that carry this contact's
 * prefix. A КонтактВПлеере is built for the archive view, and Dispose detaches the handlers once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// A contact of the server's own COM port ("hw.contacts.[номер]."). Its state is bit номер of
	/// the contacts byte the server reports; a closed contact raises the alarm with msg_on, an open
	/// one with msg_off.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class Контакт : BindableToPresenterPinBase, IКонтакт, IОбъектВДереве, IОбъектСУровнемДоступа, IОбъектСИменем, IУтаскиваемыйВСобытияОбъект, IУтаскиваемыйОбъект, IУтаскиваемыйВВидОбъект
	{
		public const string ИМЯ = "Контакт";
		private const string НазваниеСтрокаНастройки = "caption";

		private readonly ГруппаКонтактов группаКонтактов;
		private readonly КонтактВПлеере контактВПлеере;
		private readonly Decorators decorators;
		/// <summary>
		/// Guards локСобытия, which проверитьЛокальныеСобытия reads and the two IОбъектСОповещением
		/// methods change under TimedLock.
		/// </summary>
		private readonly NamedObject локСобытия_SyncRoot = new NamedObject("Контакт.локСобытия_SyncRoot");
		private readonly ArrayList локСобытия = new ArrayList();
		private УправлениеОтображением _управлениеОтображением;
		private bool состояние;
		/// <summary>
		/// Starts true, so the first reported state is taken without an alarm; a null report sets
		/// it back to true.
		/// </summary>
		private bool состояниеНеОпределено = true;
		private bool disposed;

		public event ТревогаHandler Тревога;
		public event ТревогаHandler ТревогаДляActiveX;
		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;

		/// <summary>
		/// The sound-change event accepts handlers and drops them, so it never fires.
		/// </summary>
		event IОбъектСОповещениемHandler IОбъектСОповещением.ЗвукТревогиИзменён
		{
			add { }
			remove { }
		}

		public Контакт(ГруппаКонтактов группаКонтактов, int порядковыйНомер)
			: base(группаКонтактов, порядковыйНомер)
		{
			this.группаКонтактов = группаКонтактов;
			контактВПлеере = new КонтактВПлеере(this);
			decorators = DecoratorsFactory.createDecorators(this);
		}

		protected override string строкаНастройки
		{
			// Setting keys for this contact start with "[номер]."; contact 2 uses the prefix
			// "[2].", which опознатьНастройку strips.
			get { return "[" + порядковыйНомер + "]."; }
		}

		public ГруппаКонтактов ГруппаКонтактов
		{
			get { return группаКонтактов; }
		}

		public IIODevices IODevices
		{
			get { return группаКонтактов.IODevices; }
		}

		public new Сервер Сервер
		{
			get { return группаКонтактов.Сервер; }
		}

		IСервер IИсточникСигнала.Сервер
		{
			get { return группаКонтактов.Сервер; }
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Contact; }
		}

		public override МаркерИсточника Маркер
		{
			get { return new МаркерИсточника(Host, порядковыйНомер, Категория); }
		}

		/// <summary>
		/// A contact of the server's mask takes part in the events.
		/// </summary>
		public bool isActiv
		{
			get { return true; }
		}

		#region состояние

		[Description("Состояние контакта"), Category("Общие"), System.ComponentModel.DisplayName("Состояние"), TypeConverter(typeof(ЗамыканиеConvertor))]
		public bool Состояние
		{
			get { return состояние; }
		}

		public override bool? State
		{
			get { return состояниеНеОпределено ? null : (bool?)состояние; }
		}

		/// <summary>
		/// The server's contacts byte: bit номер is this contact; null means the state is not known
		/// (it becomes undefined). The first known state is taken silently.
		/// </summary>
		public void изменитьСостояние(byte? state, DateTime time)
		{
			if (!state.HasValue)
			{
				состояниеНеОпределено = true;
				Refresh();
				return;
			}
			// For contact 3 the mask is 1 << 3 = 8. A byte of 0x08 sets the bit, so the contact
			// reads closed; a byte of 0x00 reads open.
			bool новоеСостояние = (state.Value & (1 << порядковыйНомер)) != 0;
			// The first known value sets the state and calls OnStateChanged, but it raises no
			// alarm and checks no local events.
			if (состояниеНеОпределено)
			{
				состояние = новоеСостояние;
				состояниеНеОпределено = false;
				OnStateChanged();
				Refresh();
				return;
			}
			изменитьСостояние(новоеСостояние, time, state.Value);
		}

		public void изменитьСостояние(bool новоеСостояние, DateTime time, int stateHash)
		{
			// A known state that has not changed does nothing, so repeated reports of the same
			// byte raise no repeated alarm.
			if (!состояниеНеОпределено && состояние == новоеСостояние)
				return;
			состояние = новоеСостояние;
			состояниеНеОпределено = false;
			OnStateChanged();
			ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, time);
			// The state is stored first, so the alarm and the local events see the new value;
			// Сообщение picks msg_on or msg_off from it. The node refresh comes last.
			ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляКонтакта(Маркер, состояние, !состояние), локСобытия, локСобытия_SyncRoot);
			Refresh();
		}

		#endregion

		#region название и сообщения

		[Description("Название контакта"), Category("Общие"), System.ComponentModel.DisplayName("Название"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Название
		{
			// The caption is read from the "caption" setting. When that setting is absent, it
			// falls back to ИМЯ and a 1-based number, so contact 0 shows "Контакт 1".
			get { return GetTitle1251(НазваниеСтрокаНастройки) ?? ИМЯ + " " + (порядковыйНомер + 1); }
			set { SetTitle1251(value); }
		}

		public override string Title
		{
			get { return Название; }
			set { Название = value; }
		}

		public override string ToString()
		{
			return Название;
		}

		string IОбъектСОповещением.Сообщение
		{
			// Closed (true) selects Сообщение1 (msg_on); open selects Сообщение2 (msg_off).
			get { return состояние ? Сообщение1 : Сообщение2; }
		}

		[Description("Сообщение при замыкании контакта"), Category("Оповещение"), System.ComponentModel.DisplayName("Замыкание"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение1
		{
			// The default text embeds ToString, which is the caption.
			get { return получитьНастройку("msg_on", "Замыкание на \"" + this + "\""); }
			// Values pass through преобразоватьНастройкуДляОтправки before they are stored as
			// settings.
			set { изменитьНастройку("msg_on", StringValueHelper.преобразоватьНастройкуДляОтправки(value)); }
		}

		[Description("Сообщение при размыкании контакта"), Category("Оповещение"), System.ComponentModel.DisplayName("Размыкание"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение2
		{
			get { return получитьНастройку("msg_off", "Размыкание на \"" + this + "\""); }
			set { изменитьНастройку("msg_off", StringValueHelper.преобразоватьНастройкуДляОтправки(value)); }
		}

		/// <summary>
		/// СигналTревоги and УровеньТревоги are fixed: their setters ignore values, and the level
		/// is always ТревогаВСистеме.
		/// </summary>
		[Browsable(false)]
		public string СигналTревоги
		{
			get { return ""; }
			set { }
		}

		[Browsable(false)]
		public ТипСобытияEnum УровеньТревоги
		{
			get { return ТипСобытияEnum.ТревогаВСистеме; }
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
			// Keys for other objects return false. For contact 1, the key "[1].caption" leaves
			// "caption" after the prefix is stripped.
			if (!настройка.StartsWith(строкаНастройки))
				return false;
			настройка = настройка.Substring(строкаНастройки.Length);
			// Either the "caption" key or the key named by Title1251 counts as a title change.
			if (настройка == НазваниеСтрокаНастройки || настройка == Title1251)
			{
				OnTitleChanged();
				Refresh();
				return true;
			}
			// A change to either message notifies the ОповещениеОТревогахИзменено listeners before
			// the node refreshes.
			if (настройка == "msg_on" || настройка == "msg_off")
			{
				if (ОповещениеОТревогахИзменено != null)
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
			// Every rights member is taken from the contact group.
			get { return группаКонтактов.Уровень_доступа; }
		}

		public IДоступ Права
		{
			get { return группаКонтактов.Права; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return группаКонтактов.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return группаКонтактов.МожемПодключиться; }
		}

		public bool МожемНастраивать
		{
			get { return группаКонтактов.МожемНастраивать; }
		}

		public bool МожемВоспроизводить
		{
			get { return группаКонтактов.МожемВоспроизводить; }
		}

		public bool МожемУправлять
		{
			get { return группаКонтактов.МожемУправлять; }
		}

		#endregion

		#region дерево

		Decorators IОбъектВДереве.Декораторы
		{
			get { return decorators; }
		}

		public int Отображение
		{
			get
			{
				// The icon index is one of three values: state unknown, closed, or open.
				if (состояниеНеОпределено) return 18;
				return состояние ? 14 : 13;
			}
		}

		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}

		public УправлениеОтображением управлениеОтображением
		{
			get { return _управлениеОтображением; }
			set { _управлениеОтображением = value; }
		}

		public override void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		public IОбъектВДереве ОбъектВПлеере
		{
			get { return контактВПлеере; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			// The node is added under the group's IODevices. The alarm signal is set up through
			// the display manager only when nothing is subscribed to ОповещениеОТревогахИзменено
			// and a display manager is present.
			ОбъектВДеревеHelper.добавитьСебяВДерево(группаКонтактов.IODevices, this);
			if (ОповещениеОТревогахИзменено == null && управлениеОтображением != null)
				управлениеОтображением.управление.настроитьСигналTревоги(this);
		}

		public void убратьСебяИзДерева()
		{
			// Removal from the tree drops the Тревога and notice subscribers, but
			// ТревогаДляActiveX and the display manager stay set; Dispose clears those as well.
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
			ОповещениеОТревогахИзменено = null;
			Тревога = null;
		}

		#endregion

		public override void Dispose()
		{
			// The disposed flag makes a second Dispose return at once. OnDisposed runs before the
			// handlers are cleared.
			if (disposed)
				return;
			disposed = true;
			OnDisposed();
			ОповещениеОТревогахИзменено = null;
			Тревога = null;
			ТревогаДляActiveX = null;
			управлениеОтображением = null;
		}
	}
}
