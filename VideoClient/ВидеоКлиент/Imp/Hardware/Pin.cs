/*
 * Abstract base for a contact on an Adam. It keeps a boolean state and a flag that stays set until
 * the first reading. Each reading goes through the subclass's определитьСостояние, with inversion
 * applied when the Pins owner asks for it. After the first reading, every change raises the alarm
 * helpers and checks local events, while the first reading only sets the state. The caption and
 * the on/off messages are stored as settings whose keys start with the pin's "[n]." prefix. Rights
 * and access checks are forwarded to the owning Pins.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;
using Domination.Net;
using ВидеоКлиент.utils.Convertors;
using HWControllers;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// Контакт. Может быть подписан на события, например, на какие-нибудь процедуры тревоги
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	// в PropertyGrid'е не раскрывать пины для редактирования
	public abstract class Pin : BindableToPresenterPinBase, IPin, IЛюбойКонтакт, IОбъектСОповещением, IИсточникСигнала, IComparable, IОбъектСМаркером, IОбъектСУровенемТревоги, IОбъектВДереве, IОбъектСУровнемДоступа, IРасширенныйИсточникСигнала, IDisposable, IОбъектСИменем, IУтаскиваемыйВСобытияОбъект, IУтаскиваемыйОбъект, IBindableToPresenterPin, IУтаскиваемыйВВидОбъект
	{
		/// <summary>
		/// The Pins owner supplies the address, the inversion flag and all rights checks.
		/// </summary>
		protected Pins pins;

		public int Адрес
		{
			get { return pins.Адам.Адрес; }
		}

		public Pins Pins
		{
			get { return pins; }
		}
		IPins IPin.Pins
		{
			get { return pins; }
		}

		protected PinВПлеере pinВПлеере;

		/// <summary>
		/// The flag starts true and is cleared only by the first изменитьСостояние(TAdam, int)
		/// reading.
		/// </summary>
		protected bool состояниеНеОпределено = true;
		public bool СостояниеНеОпределено
		{
			get { return состояниеНеОпределено; }
		}


		protected bool состояние;
		public bool Состояние
		{
			get { return состояние; }
		}

		/// <summary>
		/// The subclass reads its own raw value from the adam. Callers apply the inversion
		/// afterwards.
		/// </summary>
		public abstract bool определитьСостояние(TAdam adam);

		public abstract PinЗаглушка создатьЗаглушку();

		private string сигнал = "";
		private vi.ТипСобытияEnum уровеньТревоги = vi.ТипСобытияEnum.Отключено;

		private bool disposed;

		public event ТревогаHandler Тревога;
		public event ТревогаHandler ТревогаДляActiveX;

		#region локСобытия

		/// <summary>
		/// This lock guards локСобытия when events are added or cleared.
		/// </summary>
		private NamedObject локСобытия_SyncRoot = new NamedObject("Pin.локСобытия_SyncRoot");
		private ArrayList локСобытия = new ArrayList();

		#endregion

		public Pin(Pins pins, int порядковыйНомер):base(pins, порядковыйНомер)
		{
			this.pins = pins;

			// pins.Адам.ОбъектВПлеере must be an АдамВПлеере, or the cast throws.
			pinВПлеере = new PinВПлеере(this, (АдамВПлеере)pins.Адам.ОбъектВПлеере);

			decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators((IЛюбойКонтакт)this);
		}

		////////////// ОбъектВДереве ///////////////
		#region ОбъектВДереве

		public void добавитьСебяВДерево()
		{
			// The alarm signal is configured only when nothing is subscribed to
			// ОповещениеОТревогахИзменено and a display control exists.
			ВидеоКлиент.utils.ОбъектВДеревеHelper.добавитьСебяВДерево(pins, this);

			if (this.ОповещениеОТревогахИзменено == null && this.управлениеОтображением != null)
				this.управлениеОтображением.управление.настроитьСигналTревоги(this);
		}

		public void убратьСебяИзДерева()
		{
			ВидеоКлиент.utils.ОбъектВДеревеHelper.убратьСебяИзДерева(this);

			//Как узнать точно, где объект был событийным?
			//делать бы NULL только у датчиков, ну да фиг с ним, другие объекты не создаются из настроек IODEvice, у которого удаляют контакты
			this.ОповещениеОТревогахИзменено = null;
			// Both events are cleared, so a pin taken out of the tree raises nothing.
			this.Тревога = null;
		}

		#endregion

		string IОбъектСОповещением.Сообщение
		{
			// A true state selects the closing message (Сообщение1) and false selects the opening
			// message (Сообщение2).
			get { return состояние ? Сообщение1 : Сообщение2;}
		}

		/// <summary>
		/// Инверсировать состояние пина, если в настройках пина есть 'reverse'. Ничего страшного, если будет
		/// недовызвано, так как престо перестанет мигать последний бит состояния, кот. ещё не поменялся
		/// </summary>
		public void изменитьИнверсию(TAdam adam)
		{
			// Before the first reading there is nothing to invert. After it, a change here only
			// refreshes and raises no alarm or OnStateChanged.
			if (СостояниеНеОпределено)
			{
				return;
			}

			bool newState = this.определитьСостояние(adam);

			if (pins.Инверсия)
			{
				newState = !newState;
			}

			if (Состояние == newState)
			{
				return;
			}

			состояние = newState;
			Refresh();
		}



		/// <summary>
		/// When the state is unchanged nothing happens. Otherwise the order is: store the new
		/// state, OnStateChanged, alarm handlers, local events, Refresh.
		/// </summary>
		public void изменитьСостояние(bool новоеСостояние, DateTime time, int stateHash)
		{
			if (Состояние == новоеСостояние)
			{
				return;
			}

			состояние = новоеСостояние;
			OnStateChanged();

			// ставим тревоги
			ВидеоКлиент.utils.ОбъектСТревогойHelper.OnТревога(this, Тревога, ТревогаДляActiveX, time);
			// Since the state has just flipped, the previous state passed along is the negation of
			// the new one.
			ВидеоКлиент.utils.ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляКонтакта(this.Маркер, this.состояние, !this.состояние), this.локСобытия, this.локСобытия_SyncRoot);

			Refresh();
		}

		public void изменитьСостояние(TAdam adam, int stateHash)
		{
			bool newState = this.определитьСостояние(adam);

			if(pins.Инверсия)
			{
				newState = !newState;
			}

			// The first reading sets the state silently. For example, a first read of true stores
			// true, clears the flag and only refreshes. A later false then goes through the full
			// change path.
			if (состояниеНеОпределено)
			{
				состояние = newState;
				состояниеНеОпределено = false;
				Refresh();
				return;
			}

			// Later changes are stamped with the local time of the call.
			this.изменитьСостояние(newState, DateTime.Now, stateHash);
		}

		public override vi.МаркерИсточника Маркер
		{
			// The extended marker also carries the Adam's address.
			get { return new vi.РасширенныйМаркерИсточника((Domination.Net.Host)Host, порядковыйНомер, Категория, pins.Адам.Адрес); }
		}

		//////////////////////////
		////
		//// ИОбъектВДереве
		////

		private Decorators decorators;
		Decorators IОбъектВДереве.Декораторы
		{
			get { return decorators; }
		}

		/// <summary>
		/// в какую папку класть этот объект
		/// </summary>
		public int Отображение
		{
			get
			{
				// The display folder is chosen by state: undefined, open (false) or closed (true).
				if (состояниеНеОпределено) return 18;
				if (!состояние) return 13;
				return 14;
			}
		}

		/// <summary>
		/// команды, которые видны в контекстном меню
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}


		/// визуалка
		private
			ВидеоКлиент.Imp.УправлениеОтображением _управлениеОтображением;


		public ВидеоКлиент.Imp.УправлениеОтображением управлениеОтображением
		{
			get
			{
				return this._управлениеОтображением;
			}
			set
			{
				this._управлениеОтображением = value;
			}
		}

		/// <summary>
		/// обновить визуалку для этого объекта
		/// </summary>
		public override void Refresh()
		{
			if(управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		/////////////////////////////////
		//// ОбъектВПлеере ///////////////
		/////////////////////////////////
		#region ОбъектВПлеере

		public IОбъектВДереве ОбъектВПлеере
		{
			get { return pinВПлеере; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get
			{
				return this;
			}
		}

		#endregion

		/// <summary>
		/// Разрушить все (!) контакты - убрать события альбомов и т.п.
		/// </summary>
		public override void Dispose()
		{
			// The flag makes Dispose run its body once. Repeat calls return at once.
			if (disposed) return;

			disposed = true;

			OnDisposed();

			this.ОповещениеОТревогахИзменено = null;
			this.Тревога = null;

			if (управлениеОтображением != null)
			{
				управлениеОтображением = null;
			}
		}

		#region НазваниеШлейфа

		protected override string строкаНастройки
		{
			// Setting keys are prefixed by the ordinal. For example, pin 3 uses "[3].caption".
			get { return "[" + порядковыйНомер + "]."; }
		}

		/// <summary>
		/// Название шлейфа
		/// </summary>
		/// 
		private const string НазваниеСтрокаНастройки = "caption";
		[Description("Название шлейфа"), Category("Общие"), DisplayName("Название"), БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public string Название
		{
			get
			{
				// When no caption setting is stored, the subclass's defaultName is shown.
				return GetTitle1251(НазваниеСтрокаНастройки) ?? defaultName;
			}
			set
			{
				SetTitle1251(value);
			}
		}

		protected abstract string defaultName { get; }

		string IBindableToPresenterPin.Title
		{
			get { return Название; }
		}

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
			get { return pins.МожемНастраивать; }
		}
		public bool МожемВоспроизводить
		{
			get { return pins.МожемВоспроизводить; }
		}
		public bool МожемУправлять
		{
			get { return pins.МожемУправлять; }
		}

		public override string ToString()
		{
			return Название;
		}

		#endregion

		#region НастройкиHelper

		public override bool опознатьНастройку(string настройка, string value)
		{
			// The prefix is stripped and the rest is matched. For example, "[3].caption" or the
			// Title1251 key raises a title change and refreshes, "[3].msg_on" only refreshes, and
			// anything else returns false.
			if (!настройка.StartsWith(строкаНастройки))
				return false;

			настройка = настройка.Substring(строкаНастройки.Length);

			if (настройка == НазваниеСтрокаНастройки || настройка == Title1251)
			{
				this.OnTitleChanged();
				this.Refresh();
				return true;
			}
			else if (настройка == "msg_on" || настройка == "msg_off")
			{
				this.Refresh();
				return true;
			}

			return false;
		}

		#endregion

		#region IIOPIN Members

		/// <summary>
		/// Сигнал, играющийся при срабатывании на контакте. Не работает пока.
		/// </summary>
		[Browsable(false)]
		public string СигналTревоги
		{
			get
			{
				// The value is fixed at "" and writes are discarded. The same holds for
				// УровеньТревоги, which stays at Отключено.
				return this.сигнал;
			}
			set
			{
			}
		}

		/// <summary>
		/// Уровень тревоги контакта
		/// </summary>
		[Browsable(false)]
		public vi.ТипСобытияEnum УровеньТревоги
		{
			get
			{
				return this.уровеньТревоги;
			}
			set
			{
			}
		}

		#region IРасширенныйИсточникСигнала - на сообщение

		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;

		[Description("Сообщение при размыкании контакта"), Category("Оповещение"), DisplayName("Размыкание"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение2
		{
			get
			{
				// When no message is stored, the default is built from the pin's name and the
				// Adam's ToString.
				return получитьНастройку("msg_off", Сообщение2Default(this.ToString(), pins.Адам.ToString()));
			}
			set
			{
				// The value is converted by StringValueHelper before it is stored.
				изменитьНастройку("msg_off", StringValueHelper.преобразоватьНастройкуДляОтправки(value));
			}
		}

		public static String Сообщение2Default(string контакт, string адам)
		{
			return "Размыкание на \"" + контакт + "\" на устройстве \"" + адам + "\"";
		}

		[Description("Сообщение при замыкании контакта"), Category("Оповещение"), DisplayName("Замыкание"), СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение1
		{
			get
			{
				return получитьНастройку("msg_on", Сообщение1Default(this.ToString(), pins.Адам.ToString()));
			}
			set
			{
				изменитьНастройку("msg_on", StringValueHelper.преобразоватьНастройкуДляОтправки(value));
			}
		}

		public static String Сообщение1Default(string контакт, string адам)
		{
			return "Замыкание на \"" + контакт + "\" на устройстве \"" + адам + "\"";
		}

		#endregion

		event IОбъектСОповещениемHandler IОбъектСОповещением.ЗвукТревогиИзменён
		{
			// Both accessors discard the handler, so this event is never raised.
			add { }
			remove { }
		}

		/// <summary>
		/// Очистить список локальных событий
		/// </summary>
		void IОбъектСОповещением.очиститьСписокЛокСобытий()
		{
			// The lock is taken through TimedLock on the same root that protects additions.
			using (vi.TimedLock.Lock(this.локСобытия_SyncRoot))
			{
				this.локСобытия.Clear();
			}
		}

		/// <summary>
		/// Добавить локальное событие в список
		/// </summary>
		/// <param name="localEvent"></param>
		void IОбъектСОповещением.добавитьЛокСобытие(ВидеоКлиент.Imp.События.LocalEvent localEvent)
		{
			using (vi.TimedLock.Lock(this.локСобытия_SyncRoot))
			{
				this.локСобытия.Add(localEvent);
			}
		}
		#endregion

		public override string Title
		{
			get
			{
				return this.Название;
			}
			set
			{
				this.Название = value;
			}
		}


		public override bool? State
		{
			get
			{
				// The value is null until the first reading defines the state.
				return СостояниеНеОпределено ? null : (bool?)Состояние;
			}
		}
	}
}
