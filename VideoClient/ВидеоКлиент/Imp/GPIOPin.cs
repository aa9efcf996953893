/*
 * Shared base for a camera's GPIO contacts. It keeps the last known state as a nullable bool, with
 * null meaning unknown, and updates it from a bit mask. On a change it raises the state
 * notification, checks the registered local events and refreshes the display. It also provides
 * titles and open/close messages backed by the pin's settings, a picture index for the state, tree
 * placement through helpers, and equality by ordinal number within one concrete type. The
 * player-tree view is created once in the constructor through the subclass factory.
 */
using System;
using System.Collections;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using MyMenu;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using vi;
using ВидеоКлиент.Imp.Hardware;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public abstract class GPIOPin : BindableToPresenterPinBase, IGPIOPin
	{
		private readonly NamedObject localEvents_SyncRoot = new NamedObject("GPIOPin.localEvents_SyncRoot");
		/// <summary>
		/// Local events for this pin, edited under TimedLock on localEvents_SyncRoot and handed to
		/// the alarm helper together with that lock object on each state change.
		/// </summary>
		private readonly ArrayList localEvents = new ArrayList();
		private readonly GPIOPinPlayerView gpioPinPlayerView;
		/// <summary>
		/// Null until the first mask arrives and again after ResetState.
		/// </summary>
		private bool? state;
		private bool disposed;

		protected GPIOPin(IPCameraGPIO gpio, int index)
			: base(gpio, index)
		{
			GPIO = gpio;
			gpioPinPlayerView = new_GPIOPinPlayerView();
			Декораторы = Decorators.Empty;
		}

		protected abstract string DefaultName { get; }

		protected abstract GPIOPinPlayerView new_GPIOPinPlayerView();

		public IPCameraGPIO GPIO { get; private set; }

		IIPCameraGPIO IGPIOPin.GPIO
		{
			get
			{
				return GPIO;
			}
		}

		int IGPIOPin.Index
		{
			get
			{
				return ПорядковыйНомер;
			}
		}

		public void ProcessStateChanged(int stateMask)
		{
			// A mask of -1 means the state is unknown, so the pin is reset instead of decoding
			// bits.
			if (stateMask == -1)
			{
				ResetState();
				return;
			}
			// Bit ПорядковыйНомер of the mask is this pin's state, so mask 5 (binary 101) gives
			// true for pins 0 and 2 and false for pin 1.
			var newState = (stateMask & (1 << ПорядковыйНомер)) != 0;
			// The comparison runs before storing, so going from unknown to a value also counts as
			// a change.
			bool changed = State != newState;
			state = newState;
			if (changed)
			{
				OnStateChanged();
				// The event arguments carry the new state and its opposite as the previous one.
				ОбъектСТревогойHelper.проверитьЛокальныеСобытия(this, new АргументыСобытияДляКонтакта(Маркер, newState, !newState), localEvents, localEvents_SyncRoot);
				Refresh();
			}
		}

		[DisplayName("Состояние")]
		[Category("Общие")]
		[TypeConverter(typeof(ВклВыклBoolConverter))]
		public override bool? State
		{
			get { return state; }
		}

		[DisplayName("Название")]
		[Category("Общие")]
		public override string Title
		{
			// With no caption, pin index 0 is shown as DefaultName followed by " 1".
			get { return GetTitle1251("caption") ?? DefaultName + " " + (ПорядковыйНомер + 1); }
			set { SetTitle1251(value); }
		}

		public override string ToString()
		{
			return Title;
		}

		public void ResetState()
		{
			state = null;
			Refresh();
		}

		public override bool опознатьНастройку(string настройка, string value)
		{
			// Keys outside this pin's prefix are not claimed and return false.
			if (!настройка.StartsWith(строкаНастройки))
				return false;
			настройка = настройка.Substring(строкаНастройки.Length);
			// A caption key or one equal to Title1251 raises the title notification, and any
			// claimed key refreshes the display.
			if (настройка == "caption" || настройка == Title1251)
				OnTitleChanged();
			Refresh();
			return true;
		}


		#region IGPIOPin

		public int Отображение
		{
			get
			{
				// Unknown shows the error picture, open (false) green and closed (true) red.
				if (State == null)
					return (int)PictureIndex.Error;
				if (!State.Value)
					return (int)PictureIndex.Greens;
				return (int)PictureIndex.Reds;
			}
		}

		public Decorators Декораторы { get; private set; }
		public virtual IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}

		public УправлениеОтображением управлениеОтображением { get; set; }
		public override void Refresh()
		{
			// Refresh does nothing until управлениеОтображением is assigned.
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		#region ОбъектВДереве

		public IОбъектВДереве ОбъектВПлеере
		{
			get { return gpioPinPlayerView; }
		}

		public IОбъектВДереве ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			// The pin is added to the tree only when the camera can connect.
			if (GPIO.Camera.МожемПодключиться)
				ОбъектВДеревеHelper.добавитьСебяВДерево(GPIO.Camera, this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		#endregion

		#endregion

		protected bool Equals(GPIOPin other)
		{
			return ПорядковыйНомер == other.ПорядковыйНомер;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Pins of different concrete types never compare equal, so an input and an output with
			// the same index differ, and the hash also mixes in the type.
			if (obj.GetType() != GetType())
				return false;
			return Equals((GPIOPin)obj);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode() ^ ПорядковыйНомер;
		}


		#region IОбъектСМаркером

		public override МаркерИсточника Маркер
		{
			// A new marker is built on every read from the host, the pin index, the category and
			// the camera's ordinal number.
			get { return new РасширенныйМаркерИсточника((Domination.Net.Host)Host, ПорядковыйНомер, Категория, GPIO.Camera.ПорядковыйНомер); }
		}

		#endregion

		#region IОбъектСУровнемТревоги

		public ТипСобытияEnum УровеньТревоги { get; set; }

		public event ТревогаHandler Тревога;

		public event ТревогаHandler ТревогаДляActiveX;

		public string Сообщение
		{
			get
			{
				// Unknown and open states both use the open message.
				if (State != true)
					return Сообщение2;
				return Сообщение1;
			}
		}

		public string СигналTревоги { get; set; }

		public event IОбъектСОповещениемHandler ОповещениеОТревогахИзменено;
		public event IОбъектСОповещениемHandler ЗвукТревогиИзменён;

		#endregion

		#region локальные события

		public void очиститьСписокЛокСобытий()
		{
			using (var @lock = TimedLock.Lock(localEvents_SyncRoot))
				localEvents.Clear();
		}

		public void добавитьЛокСобытие(LocalEvent localEvent)
		{
			using (var @lock = TimedLock.Lock(localEvents_SyncRoot))
				localEvents.Add(localEvent);
		}

		#endregion

		#region Оповещения

		[Description("Сообщение при размыкании контакта")]
		[Category("Оповещение")]
		[DisplayName("Размыкание")]
		[СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение2
		{
			// The default text is built from the current title and camera text and passed in case
			// msg_off is not set.
			get { return получитьНастройку("msg_off", Сообщение2Default(ToString(), GPIO.Camera.ToString())); }
			set { изменитьНастройку("msg_off", StringValueHelper.преобразоватьНастройкуДляОтправки(value)); }
		}

		public static string Сообщение2Default(string контакт, string камера)
		{
			return "Размыкание контакта \"" + контакт + "\" на камере \"" + камера + "\"";
		}

		[Description("Сообщение при замыкании контакта")]
		[Category("Оповещение")]
		[DisplayName("Замыкание")]
		[СвойствоВидимоПриНехваткеПравНастройки]
		public string Сообщение1
		{
			get { return получитьНастройку("msg_on", Сообщение1Default(ToString(), GPIO.Camera.ToString())); }
			set { изменитьНастройку("msg_on", StringValueHelper.преобразоватьНастройкуДляОтправки(value)); }
		}

		public static string Сообщение1Default(string контакт, string камера)
		{
			return "Замыкание контакта \"" + контакт + "\" на камере \"" + камера + "\"";
		}

		#endregion

		public override void Dispose()
		{
			// Repeated calls are ignored, so OnDisposed runs only once.
			if (disposed)
				return;
			disposed = true;
			OnDisposed();
		}
	}
}
