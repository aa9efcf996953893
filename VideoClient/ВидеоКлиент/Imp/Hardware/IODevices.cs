/*
 * Two wrappers around a group of I/O devices. IODevicesВПлеере wraps an IIODevices for the player.
 * It forwards rights, host, marker and ordering to the wrapped object. It keeps its own composite
 * filter, which it pushes down to its contacts and controllers and recomputes from them when one
 * of them reports a change. While it is connected, it follows the player's controller list:
 * controllers that appear are bound to existing objects by address or created as new Vers/Adam
 * objects, and controllers that disappear are removed. IODevicesВХранилище is the stored-side
 * root. It builds its own contact and controller groups and then its player twin, passing itself
 * in as the wrapped IIODevices, and answers rights queries with fixed permissive values.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Domination.Net;
using HWControllers;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp.Hardware
{
	#region IODevicesВПлеере

	/// <summary>
	/// Most members forward to the wrapped ioDevices. Only the filter, the two groups, the
	/// decorators and the connection flag are held here.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))] // в PropertyGrid'е не раскрывать пины для редактирования
	public class IODevicesВПлеере : IIODevices, IИсточникСигнала, IComparable, IОбъектСМаркером, IОбъектСУровнемДоступа, IОбъектВДереве, IОбъектСПравамиНаАрхив, IEnumerable, IОбъектСоСложнымФильтром, IОбъектСФильтром, IDisposable
	{
		/// <summary>
		/// The constructor dereferences this at once, so it must not be null.
		/// </summary>
		private IIODevices ioDevices;
		private IСервер    серверПлеера;
		private readonly NamedObject syncRoot = new NamedObject("IODevicesВПлеере.SyncRoot");

		public NamedObject SyncRoot
		{
			get { return syncRoot; }
		}

		private ГруппаКонтактовВПлеере контакты;
		private ГруппаКонтролёровВПлеере контролёры;

		public IODevicesВПлеере(IIODevices ioDevices, IСервер серверПлеера)
		{
			this.ioDevices   = ioDevices;
			this.серверПлеера = серверПлеера;

			// Both groups are built from the wrapped object's groups before the decorators are
			// created from this.
			контакты = new ГруппаКонтактовВПлеере(this, ioDevices.Контакты);

			контролёры = new ГруппаКонтролёровВПлеере(this, ioDevices.Контроллёры);

			decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators(this);
		}

		public int Уровень_доступа
		{
			get { return ioDevices.Уровень_доступа; }
		}

		/// <summary>
		/// Права для работы с коммутатором (просмотр видеопотока)
		/// </summary>
		[Description("Права доступа"), Category("Безопасность"), DisplayName("Права"), БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public IДоступ Права
		{
			get { return ioDevices.Права.ПраваВПлеере; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return ioDevices.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return МожемВоспроизводить; }
		}

		public bool МожемНастраивать
		{
			get { return ioDevices.МожемНастраивать; }
		}
		public bool МожемВоспроизводить
		{
			// Both the player server and the wrapped object must allow playback. МожемПодключиться
			// returns this value, so without it the filter cannot be changed and the context menu
			// stays empty.
			get { return ((IОбъектСУровнемДоступа)Сервер).МожемВоспроизводить && ioDevices.МожемВоспроизводить; }
		}
		public bool МожемУправлять
		{
			get { return ioDevices.МожемУправлять; }
		}

		ПраваНаПросмотрАрхива IОбъектСПравамиНаАрхив.Воспроизведение_Архива
		{
			get { return ioDevices.Воспроизведение_Архива; }
			set { ioDevices.Воспроизведение_Архива = value; }
		}

		public IIODevices IODevices
		{
			get { return ioDevices; }
		}

		public Domination.Net.Host Host
		{
			get { return ioDevices.Host; }
		}

		/// <summary>
		/// Only _setФильтр writes this field. The Фильтр setter and SlaveChanged both go through
		/// it.
		/// </summary>
		private ФильтрСложныйEnum фильтр;
		[DisplayName("Фильтр"), Category("Общие"), TypeConverter(typeof(ФильтрСложныйConvertor)), СвойствоАрхиваИПроекта]
		public ФильтрСложныйEnum Фильтр
		{
			get { return фильтр; }
			set
			{
				// поменяли фильтр или не можем менять - выходим
				if (фильтр == value || !МожемПодключиться) return;

				// The field is updated before the children are touched, so the unchanged-value
				// check at the top rejects a reentrant set of the same value.
				_setФильтр(value);

				if (value != ФильтрСложныйEnum.Выбранные)
				{
					// The flag makes SlaveChanged return at once while the loops run, so each
					// child's change doesn't recompute the composite filter from a half-updated
					// set of children.
					игнорироватьSlaveChanged = true;

					// ставим контактам и контроллёрам выбранное нами значение
					// если контакт или контроллёр имеют фильтр, не соответствующий тому значению, на которое мы меняемся -
					// ничего страшного - _setФильтр() изменит наше состояние в "Выбранные" и установит верный фильтр
					// на контакты и контроллёры ещё раз
					foreach (КонтактВПлеере контакт in контакты)
					{
						// The cast keeps the numeric value, so Всё and Ничего must have the same
						// numbers in the simple and composite enums.
						контакт.Фильтр = (ФильтрПростойEnum) value;
					}

					foreach (КонтроллерВПлеере контроллер in контролёры)
					{
						контроллер.Фильтр = value;
					}

					игнорироватьSlaveChanged = false;
				}

				// выстрелим событием о смене фильтра коммутатора - фильтр контактов и контроллёров мы изменили
				// до того, как выстрелили этим событием
				ВызватьOnСменаФильтра(this);
			}
		}
		private void _setФильтр(ФильтрСложныйEnum value)
		{
			if (фильтр == value) return;

			// Switching between Всё and Выбранные skips OnСменаФильтра but still refreshes. For
			// example, Всё→Выбранные only refreshes, while Всё→Ничего raises СменаФильтра and then
			// refreshes.
			bool isValueCloseToTheSame = (фильтр == ФильтрСложныйEnum.Всё       && value == ФильтрСложныйEnum.Выбранные) ||
			                             (фильтр == ФильтрСложныйEnum.Выбранные && value == ФильтрСложныйEnum.Всё      );

			фильтр = value;

			if (!isValueCloseToTheSame) OnСменаФильтра();

			Refresh();
		}

		public ГруппаКонтактовВПлеере Контакты
		{
			get { return контакты; }
		}
		/// <summary>
		/// The explicit interface member returns the same group object as the public Контакты
		/// property.
		/// </summary>
		IГруппаКонтактов IIODevices.Контакты
		{
			get { return контакты; }
		}

		public ГруппаКонтролёровВПлеере Контроллёры
		{
			get { return контролёры; }
		}
		IГруппаКонтроллёров IIODevices.Контроллёры
		{
			get { return контролёры; }
		}

		/// <summary>
		/// Происходит, когда меняется фильтр коммутатора / контакта / контроллёра
		/// </summary>
		public event СменаФильтраHandler СменаФильтра;

		public void OnСменаФильтра()
		{
			if (СменаФильтра != null) СменаФильтра(this);
		}

		public ВидеоКлиент.utils.ФильтрОбщий ФильтрОбъекта
		{
			// Both directions are plain enum casts by numeric value.
			get { return (ФильтрОбщий)фильтр; }
			// The setter goes through Фильтр, so the rights check and the push-down to the
			// children apply.
			set { Фильтр = (ФильтрСложныйEnum)value; }
		}

		Decorators IОбъектВДереве.Декораторы
		{
			get { return decorators; }
		}

		public int Отображение
		{
			get
			{
				return ioDevices.Отображение;
			}
		}

		/// <summary>
		/// Only commands that would change the state are offered. For example, with Выбранные both
		/// "Всё" and "Ничего" are listed, and with Всё only "Ничего" is listed.
		/// </summary>
		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			List<КоммандаКонтекстногоМеню> команды = new List<КоммандаКонтекстногоМеню>();

			if (!МожемПодключиться) return команды;

			if (Фильтр != ФильтрСложныйEnum.Всё)
				команды.Add(new КоммандаКонтекстногоМеню("Всё", new EventHandler(КомандаВсё), 0));

			if (Фильтр != ФильтрСложныйEnum.Ничего)
				команды.Add(new КоммандаКонтекстногоМеню("Ничего", new EventHandler(КомандаНичего), 1));

			return команды;
		}

		void КомандаВсё(object sender, EventArgs e)
		{
			Фильтр = ФильтрСложныйEnum.Всё;
		}

		void КомандаНичего(object sender, EventArgs e)
		{
			Фильтр = ФильтрСложныйEnum.Ничего;
		}


		private Decorators decorators;

		/// <summary>
		/// The display control is read from and written to the wrapped object, so both views share
		/// one instance.
		/// </summary>
		public ВидеоКлиент.Imp.УправлениеОтображением управлениеОтображением
		{
			get
			{
				return this.ioDevices.управлениеОтображением;
			}
			set
			{
				this.ioDevices.управлениеОтображением = value;
			}
		}


		/// <summary>
		/// обновить визуалку для этого объекта
		/// </summary>
		public void Refresh()
		{
			// When no display control is set, Refresh does nothing.
			if(управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}


		public void добавитьСебяВДерево()
		{
			ВидеоКлиент.utils.ОбъектВДеревеHelper.добавитьСебяВДерево(this.Сервер, this);
		}

		public void убратьСебяИзДерева()
		{
			ВидеоКлиент.utils.ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		public override string ToString()
		{
			return ioDevices.ToString();
		}



		#region IИсточникСигнала + IОбъектВДереве + IComparable

		/// <summary>
		/// The player view is this object itself, while ОбъектВРеале returns the wrapped object.
		/// </summary>
		public IОбъектВДереве ОбъектВПлеере
		{
			get { return this; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get
			{
				return ioDevices;
			}
		}

		public int ПорядковыйНомер //по идее нужно возвращать порядковый номер Сервера
		{
			get { return ioDevices.ПорядковыйНомер; }
		}

		public IСервер Сервер
		{
			get { return серверПлеера; }
		}

		public int CompareTo(object obj)
		{
			return ioDevices.CompareTo(obj);
		}

		/// <summary>
		/// Выходящая категория ресурса
		/// </summary>
		public ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Устройства; }
		}

		/// <summary>
		/// Маркер ресурса
		/// </summary>
		public МаркерИсточника Маркер
		{
			get { return ioDevices.Маркер; }
		}

		#endregion

		/// <summary>
		/// This flag guards against subscribing twice. It is set only after the subscriptions
		/// succeed.
		/// </summary>
		private bool подключены;

		public void подключиться()
		{
			if (подключены)
				return;

			// The server must implement IСерверПлеера. Otherwise the as-cast yields null and the
			// member access throws.
			var list = ((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).ControllerList;

			// When there is no controller list, the method returns without setting подключены, so
			// a later call tries again.
			if (list == null)
				return; // нет адамов

			// The handlers are attached before SelectHW(true) and SetFilter are called on the
			// player.
			list.ControllerAdded		+= ControllerList_ControllerAdded;
			list.ControllerRemoved		+= ControllerList_ControllerRemoved;

			((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).ControllerList.ContactsChanged			+= ControllerList_ContactsChanged;
			((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).SelectHW(true);
			((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).SetFilter();
			подключены = true;
		}

		public void отключиться()
		{
			// The controller list is fetched before the guard, so the player cast runs even when
			// not connected.
			var list = ((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).ControllerList;

			if (list == null || !подключены)
				return;

			// The handlers are detached first, then the player is told SelectHW(false).
			list.ContactsChanged       -= ControllerList_ContactsChanged;
			list.ControllerAdded       -= ControllerList_ControllerAdded;
			list.ControllerRemoved     -= ControllerList_ControllerRemoved;

			((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).SelectHW(false);
			((Clients.IPlayer)(серверПлеера as IСерверПлеера).Плеер).SetFilter();

			// The cleanup runs in this order: new controllers, then the devices of each remaining
			// controller, then new contacts.
			контролёры.удалитьНовыеКонтролёры();

			foreach (КонтроллерВПлеере контроллер in контролёры)
			{
				контроллер.удалитьНовыеУстройства();
			}

			контакты.удалитьНовыеКонтакты();

			подключены = false;
		}

		#region HWD Player events handlers

		/// <summary>
		/// A null state is ignored. Otherwise the contacts take the state byte and the same time
		/// moves the player's position.
		/// </summary>
		void ControllerList_ContactsChanged(byte? state, DateTime time)
		{
			if (!state.HasValue)
				return;

			контакты.изменитьСостояние(state.Value, time);

			(серверПлеера as IСерверПлеера).Плеер.сменаПозиции(time);
		}

		/// <summary>
		/// Dispose only drops the subscribers. It does not detach from the controller list, so
		/// отключиться must be called separately.
		/// </summary>
		public void Dispose()
		{
			СменаФильтра = null;
		}

		#endregion

		#region HWD events handlers

		/// Изменение коммутаторов происходит тогда, когда в архив добавились контроллёры. Для изменения коммутаторов
		/// нужно добавить новые контроллёры адамов/вэрсов в объекты в плеере. Обзёрвные не трогаем
		void ControllerList_ControllerAdded(object sender, EventArgs e)
		{
			// The sender must be a THWController, or the cast throws.
			THWController controller = (THWController)sender;

			// The controller is looked up by address. A match only gets the hardware controller
			// attached, and no new object is created.
			КонтроллерВПлеере контроллер = (КонтроллерВПлеере)контролёры[controller.Addr];
			if (контроллер != null) // это обзёрвный
			{
				контроллер.Controller = controller;
				return;
			}

			IКонтроллёр контроллёр = null;
			// A TVers becomes a Vers and any other controller becomes an Adam.
			if (controller is TVers) контроллёр = добавитьВэрс(controller);
			else контроллёр = добавитьАдам(controller);

			// The new controller is added to the tree only when a display control exists.
			if (контроллёр != null && управлениеОтображением != null)
				(контроллёр as IОбъектВДереве).добавитьСебяВДерево();
		}

		private IКонтроллёр добавитьВэрс(THWController controller)
		{
			// нет нужного нам вэрса - создаём
			НовыйВэрс вэрс = new НовыйВэрс(ioDevices, controller.Addr);

			ВэрсВПлеере вэрсВПлеере = (ВэрсВПлеере)вэрс.ОбъектВПлеере;
			вэрсВПлеере.Controller = controller; // связываем созданный контроллёр и новый вэрс

			// The new player object is added to the group and then set to Всё, so its children
			// start fully selected.
			контролёры.Add(вэрсВПлеере);

			вэрсВПлеере.Фильтр = ФильтрСложныйEnum.Всё;

			return вэрс;
		}

		private IКонтроллёр добавитьАдам(THWController controller)
		{
			// нет нужного нам адама или нужного нам порта у адама - создаём
			НовыйАдам адам = new НовыйАдам(ioDevices, controller.Addr);

			АдамВПлеере адамВПлеере = (АдамВПлеере)адам.ОбъектВПлеере;
			адамВПлеере.Controller = controller; // связываем созданный контроллёр и новый адам

			контролёры.Add(адамВПлеере);

			адамВПлеере.Фильтр = ФильтрСложныйEnum.Всё;

			return адам;
		}

		void ControllerList_ControllerRemoved(object sender, EventArgs e)
		{
			THWController controller = (THWController)sender;

			// An address with no match is ignored. Otherwise the controller is disconnected,
			// removed from the group and then taken out of the tree.
			КонтроллерВПлеере контроллер = (КонтроллерВПлеере)контролёры[controller.Addr];
			if (контроллер == null)
				return;

			контроллер.отключиться();
			контролёры.Remove(контроллер);
			контроллер.убратьСебяИзДерева();
		}

		#endregion

		// дёргается из контакта(IODevices) или контроллёра(IODevices)
		internal void ВызватьOnСменаФильтра(IОбъектСФильтром obj)
		{
			// The given object is raised as the sender, so subscribers may receive a contact or
			// controller instead of this object.
			if (СменаФильтра != null) СменаФильтра(obj);
		}


		#region IОбъектСоСложнымФильтром Members

		/// <summary>
		/// Both flags must start true. Any contact set to Всё clears ничегоНеВыбрано, and any other
		/// value clears всёВыбрано. The loop stops once both are false. For example, [Всё, Ничего]
		/// clears both flags. An empty collection leaves both true.
		/// </summary>
		public static void посмотретьФильтрыКонтактов(ICollection контакты, ref bool всёВыбрано, ref bool ничегоНеВыбрано)
		{
			foreach (ЛюбойКонтактВПлеере pin in контакты)
			{
				if (pin.Фильтр == ФильтрПростойEnum.Всё)
				{
					ничегоНеВыбрано = false;
				}
				else
				{
					всёВыбрано = false;
				}

				if (!всёВыбрано && !ничегоНеВыбрано)
					break;
			}
		}

		private bool игнорироватьSlaveChanged = false;

		/// <summary>
		/// The contacts are checked first, then the controllers. A controller set to Выбранные
		/// clears both flags at once. With no children at all, всёВыбрано stays true and the result
		/// is Всё.
		/// </summary>
		void IОбъектСоСложнымФильтром.SlaveChanged(IОбъектСФильтром slave)
		{
			if (игнорироватьSlaveChanged) return;

			bool всёВыбрано = true, ничегоНеВыбрано = true;

			посмотретьФильтрыКонтактов(контакты, ref всёВыбрано, ref ничегоНеВыбрано);

			if (!всёВыбрано && !ничегоНеВыбрано)
			{
				// The setter skips the child loops for Выбранные, so children keep their own
				// values and only the event is raised.
				Фильтр = ФильтрСложныйEnum.Выбранные;
				return;
			}

			foreach (КонтроллерВПлеере контроллер in контролёры)
			{
				if (контроллер.Фильтр == ФильтрСложныйEnum.Всё ||
				    контроллер.Фильтр == ФильтрСложныйEnum.Выбранные)
				{
					ничегоНеВыбрано = false;
				}

				if (контроллер.Фильтр == ФильтрСложныйEnum.Ничего ||
				    контроллер.Фильтр == ФильтрСложныйEnum.Выбранные)
				{
					всёВыбрано = false;
				}

				if (!всёВыбрано && !ничегоНеВыбрано)
				{
					Фильтр = ФильтрСложныйEnum.Выбранные;
					return;
				}
			}

			// The result is written through _setФильтр, not the setter. The rights check, the
			// push-down and ВызватьOnСменаФильтра are all skipped.
			_setФильтр(всёВыбрано ? ФильтрСложныйEnum.Всё : ФильтрСложныйEnum.Ничего);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The enumerator walks the wrapped object's items through PlayersObjectsEnumerator.
			return new PlayersObjectsEnumerator(this.ioDevices.GetEnumerator());
		}

		#endregion
		/// <summary>
		/// The contact group is reset as a whole, then each controller is reset one by one.
		/// </summary>
		public void сброситьСостояние()
		{
			Контакты.сброситьСостояние();

			foreach (КонтроллерВПлеере контроллер in Контроллёры)
			{
				контроллер.сброситьСостояние();
			}
		}
	}

	#endregion

	#region IODevicesВХранилище

	/// <summary>
	/// The stored-side root owns both groups and its player twin, and reports full rights.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	// в PropertyGrid'е не раскрывать пины для редактирования
	public class IODevicesВХранилище : IIODevices, IИсточникСигнала, IComparable, IОбъектСМаркером, IОбъектСУровнемДоступа, IОбъектВДереве, IОбъектСПравамиНаАрхив, IEnumerable, IDisposable
	{
		private readonly NamedObject syncRoot = new NamedObject("IODevicesВХранилище.SyncRoot");

		public NamedObject SyncRoot
		{
			get { return syncRoot; }
		}

		private IСервер сервер;

		private ГруппаКонтактовВХранилище группаКонтактов;
		private ГруппаКонтролёровВХранилище группаКонтролёров;

		private IODevicesВПлеере ioDevicesВПлеере;

		/// <summary>
		/// The groups must exist before the player twin is created, because the IODevicesВПлеере
		/// constructor reads Контакты and Контроллёры from this. The decorators are created last.
		/// </summary>
		public IODevicesВХранилище(IСервер сервер)
		{
			this.сервер = сервер;
			группаКонтактов = new ГруппаКонтактовВХранилище(this);
			группаКонтролёров = new ГруппаКонтролёровВХранилище(this);

			ioDevicesВПлеере = new IODevicesВПлеере(this, сервер);

			decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators((IIODevices)this);
		}


		int IОбъектСУровнемДоступа.Уровень_доступа
		{
			get { return 11; }
		}

		IДоступ IОбъектСУровнемДоступа.Права
		{
			// A new object is returned on each call, as is the security policy below.
			get { return new ДоступЗаглушка((IОбъектСУровнемДоступа)this); }
		}

		IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности
		{
			get { return new ПолитикаБезопасностиОбъекта(this,true, true, true,true); }
		}

		bool IОбъектСУровнемДоступа.МожемПодключиться
		{
			get { return true; }
		}

		bool IОбъектСУровнемДоступа.МожемНастраивать
		{
			get { return true; }
		}
		bool IОбъектСУровнемДоступа.МожемВоспроизводить
		{
			get { return true; }
		}
		bool IОбъектСУровнемДоступа.МожемУправлять
		{
			get { return true; }
		}

		public ГруппаКонтактовВХранилище _Контакты
		{
			get { return группаКонтактов; }
		}
		/// <summary>
		/// _Контакты returns this same group as its concrete type.
		/// </summary>
		public IГруппаКонтактов Контакты
		{
			get { return группаКонтактов; }
		}

		public ГруппаКонтролёровВХранилище Контроллёры
		{
			get { return группаКонтролёров; }
		}
		IГруппаКонтроллёров IIODevices.Контроллёры
		{
			get { return группаКонтролёров; }
		}

		/// <summary>
		/// Each read returns a new value built from 1, and writes are discarded.
		/// </summary>
		public ПраваНаПросмотрАрхива Воспроизведение_Архива
		{
			get { return new ПраваНаПросмотрАрхива(1); }
			set { }
		}

		#region IИсточникСигнала + IОбъектВДереве + IComparable

		private ВидеоКлиент.utils.Decorators decorators;

		private ВидеоКлиент.Imp.УправлениеОтображением _управлениеОтображением;


		public IОбъектВДереве ОбъектВПлеере
		{
			get { return ioDevicesВПлеере; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get { return this; }
		}

		IСервер IИсточникСигнала.Сервер
		{
			get { return сервер; }
		}

		public int ПорядковыйНомер
		{
			get { return 0; }
		}

		public Domination.Net.Host Host
		{
			// The host comes from the server, which must implement IИсточникСигнала.
			get { return ((IИсточникСигнала)сервер).Host; }
		}

		/// <summary>
		/// Выходящая категория ресурса
		/// </summary>
		public ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.Устройства; }
		}

		/// <summary>
		/// There is nothing to connect on the stored side, so both methods are empty.
		/// </summary>
		public void подключиться()
		{
		}

		public void отключиться()
		{
		}

		public int CompareTo(object obj)
		{
			// A null argument or one of another type always compares as -1.
			IODevicesВХранилище родственник = obj as IODevicesВХранилище;
			if (родственник == null)
				return -1;

			// The other object's host is compared against this one's. For example, with this "a"
			// and other "b" the result is positive, so an ascending sort orders hosts in
			// descending ordinal order.
			return String.Compare(родственник.Host.ToString(), this.Host.ToString(), StringComparison.Ordinal);
		}

		/// <summary>
		/// Маркер ресурса
		/// </summary>
		public МаркерИсточника Маркер
		{
			get
			{
				// The marker is built from the host, the ordinal 0 and the Устройства category, so
				// it depends only on the host.
				return new МаркерИсточника(Host, 0, Категория);
			}
		}

		#endregion

		Decorators IОбъектВДереве.Декораторы
		{
			get { return decorators; }
		}

		public int Отображение
		{
			get
			{
				return 12;
			}
		}

		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}

		#region ОбъектВДереве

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
		public void Refresh()
		{
			if(управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}


		public void добавитьСебяВДерево()
		{
			ВидеоКлиент.utils.ОбъектВДеревеHelper.добавитьСебяВДерево(сервер, this);
		}

		public void убратьСебяИзДерева()
		{
			ВидеоКлиент.utils.ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}
		#endregion

		public override string ToString()
		{
			return "Ввод/Вывод";
		}


		#region МультиНастройки

		[Description("Число контактов")]
		[Category("Общие"), DisplayName("Контакты"), МультиНастройка(false)]
		public int МаскаКонтактов
		{
			// The value is the number of contacts in the group.
			get { return группаКонтактов.Count; }
		}

		#endregion

		/// <summary>
		/// The groups are disposed first, then the player twin, which only clears its event
		/// subscribers.
		/// </summary>
		public void Dispose()
		{
			группаКонтактов.Dispose();
			группаКонтролёров.Dispose();
			ioDevicesВПлеере.Dispose();
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new IODevicesEnumerator(this);
		}

		#endregion

	}

	#endregion
}
