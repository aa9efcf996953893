/*
 * Models a controller's groups of input and output contacts on the real side (Pins, InPins,
 * OutPins), their player-side mirrors (PinsВПлеере, PinВПлеере) and lightweight contact stubs
 * (PinЗаглушка). A real group owns an array of Pin objects whose length comes from the "numPins"
 * setting, and it rebuilds that array when its settings change. It also forwards controller state
 * to every pin. Each real group creates its player-side twin in its constructor. The twin reads
 * every contact's bit from a TAdam controller and applies the real group's inversion. It then
 * pushes the values to the player contacts and reports either a lost connection or the newly
 * determined states through its two Action properties. Enumerating the player-side group walks the
 * real pins and yields each pin's player object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using HWControllers;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// Abstract real-side group of contacts owned by one Адам; access rights and permissions are
	/// all read from that controller, and the collection members mirror the pins array.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public abstract class Pins : ПередатчикКомманды, IPins, IГруппаШлейфовИлиPins
	{
		/// <summary>
		/// Owning controller; it supplies rights, the server used for thread marshalling and the
		/// factory, and the current controller state.
		/// </summary>
		protected Адам адам;
		/// <summary>
		/// Player-side twin, assigned by each subclass constructor; Dispose calls Dispose on it
		/// without a null check.
		/// </summary>
		protected PinsВПлеере pinsВПлеере;
		
		public abstract int Отображение {get;}

		#region инверсия
		
		/// <summary>
		/// Key of the inversion setting after the group prefix has been stripped, so the full key
		/// for inputs is "in.inversion".
		/// </summary>
		protected const string INVERSION = "inversion";
		
		protected abstract override string строкаНастройки {get;}
		
		#endregion инверсия
		
		/// <summary>
		/// True both before the array is first created (null) and after Clear or Dispose (empty
		/// array).
		/// </summary>
		public bool IsNull { get { return pins==null || pins.Length==0; } }
		
		public Адам Адам { get { return адам; } }
		
		/// <summary>
		/// The pins array stays null until the subclass constructor calls создатьПины, so methods
		/// that loop over pins cannot be used before then.
		/// </summary>
		public Pins(Адам адам):base(адам,0)
		{ 
			this.адам = адам;
			decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators(this);
		}
		
		public event СменаИнверсииHandler СменаИнверсии;
		
		Decorators decorators;
		
		public abstract int defaultNumPins {get;}
		
		/// <summary>
		/// Leaves an empty array rather than null, so later loops over pins simply run zero times.
		/// </summary>
		public void Clear() { 
			if (pins == null || pins.Length == 0) return;
			for(int i=0;i<pins.Length;i++)
				(pins[i]).Dispose();
			pins = new Pin[0];
		}
		
		protected abstract void создатьПины();
		
		public abstract bool Инверсия { get; set; }
		
		/// <summary>
		/// Pushes the controller and its state hash to every pin in index order; the array must
		/// already exist.
		/// </summary>
		public void изменитьСостояние(TAdam adam,int stateHash)
		{
			for(int i=0;i<pins.Length;i++)
				pins[i].изменитьСостояние(adam,stateHash);
		}
		
		public void добавитьСебяВДерево()
		{
			ОбъектВДеревеHelper.добавитьСебяВДерево(адам,this);
		}
		
		private void добавитьPinsВДерево()
		{
			for(int i=0;i<pins.Length;i++)
				pins[i].добавитьСебяВДерево();
		}
		
		private void убратьPinsИзДерева()
		{
			for(int i=0;i<pins.Length;i++)
				pins[i].убратьСебяИзДерева();
		}
		
		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}		
		
		Decorators IОбъектВДереве.Декораторы { 
			get { return decorators;}
		}
		
		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{ return new List<КоммандаКонтекстногоМеню>(); }
		
		УправлениеОтображением _управлениеОтображением;
		
		public УправлениеОтображением управлениеОтображением { 
			get { return _управлениеОтображением; } 
			set { _управлениеОтображением = value; }
		} 
		
		/// <summary>
		/// Notifies the display factory of a property change only when a display controller is
		/// attached; the empty property name is passed as is.
		/// </summary>
		public void Refresh() {
			if ( управлениеОтображением != null )
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty); 
		}
		
		public IОбъектВДереве ОбъектВПлеере { 
			get {return pinsВПлеере;} 
		}
		
		IОбъектВДереве IОбъектВДереве.ОбъектВРеале { get { return this;} }
		
		/// <summary>
		/// Disposes the pins first, replaces them with an empty array, then disposes the player
		/// twin and detaches display control.
		/// </summary>
		public virtual void Dispose()
		{
			for(int i=0;i<pins.Length;i++)
				pins[i].Dispose();
			pins = new Pin[0];
			pinsВПлеере.Dispose();
			if ( управлениеОтображением != null ) управлениеОтображением = null;
		}
		
		public int Уровень_доступа {get{return адам.Уровень_доступа;}}
		public IДоступ Права { get { return адам.Права; } }
		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return адам.ПолитикаБезопасности; } }
		
		public bool МожемПодключиться { get { return адам.МожемПодключиться;}}
		public bool МожемНастраивать { get { return адам.МожемНастраивать; }}
		public bool МожемВоспроизводить { get { return адам.МожемВоспроизводить; }}
		public bool МожемУправлять { get { return адам.МожемУправлять; }}
		
		#region IPins implementation
		[DisplayName("Число контактов")]
		[Description("Число контактов, которые следует отображать")]
		[Category("Общие")]
		[TypeConverter(typeof(ЧислоКонтактовConverter))]
		[СвойствоВидимоПриНехваткеПравНастройки]
		public int ЧислоПинов {
			get { 					
				return получитьНастройкуInt("numPins",defaultNumPins); 
			}
			// Stores the new count and then rebuilds the pins straight away.
			set { изменитьНастройку("numPins",value); изменитьЧислоПинов(); }
		}
		
		/// <summary>
		/// Re-applies inversion to each pin from the controller's current data, and only afterwards
		/// raises СменаИнверсии so subscribers see updated pins.
		/// </summary>
		private void изменитьИнверсиюПинов()
		{
			for(int i=0;i<pins.Length;i++)
				pins[i].изменитьИнверсию(Адам.adam);
			if(СменаИнверсии!=null) СменаИнверсии(this);
		}

		/// <summary>
		/// Rebuilds the pin array on the GUI thread. When called from another thread it queues
		/// itself with BeginInvoke and returns, so the caller continues before the rebuild happens.
		/// Pins leave the tree before they are disposed. When the controller is lost, the new pins
		/// are created but are not added to the tree and get no state.
		/// </summary>
		private void изменитьЧислоПинов()
		{
			var synchronizeInvoke = адам.Сервер.СистемныеОбъекты.synchronizeInvoke;
			if (synchronizeInvoke.InvokeRequired)
			{ // Call this same method but on the GUI thread
				synchronizeInvoke.BeginInvoke(new Action(изменитьЧислоПинов),null);
				return;
			}
			убратьPinsИзДерева();
			for(int i=0;i<pins.Length;i++) { pins[i].Dispose(); }
			создатьПины();
			if (Адам.IsLost) return;
			добавитьPinsВДерево();
			изменитьСостояние(Адам.adam,Адам.adam.StateHash);
		}
		
		/// <summary>
		/// Handles a setting key only if it starts with this group's prefix, then matches the
		/// remainder. For example, with prefix "in.", "in.numPins" rebuilds the pins and
		/// "in.inversion" re-applies inversion. Any other key is offered to each pin in turn, and
		/// the first pin that accepts it ends the search. For the two group keys the passed value
		/// is ignored, because the stored setting is read instead.
		/// </summary>
		public override bool опознатьНастройку(string настройка,string value)
		{
			if (!настройка.StartsWith(строкаНастройки)) return false;
			настройка = настройка.Substring(строкаНастройки.Length);
			
			if (настройка.StartsWith("numPins")) {
				изменитьЧислоПинов();
				return true;
			}
			if (настройка.StartsWith(INVERSION)) {
				изменитьИнверсиюПинов();
				return true;
			}			
			
			for(int i=0;i<pins.Length;i++) {
				if (pins[i].опознатьНастройку(настройка, value)) return true;
			}
			return false;
		}
		
		protected Pin[] pins;
		
		#region ICollection implementation
		public bool IsSynchronized {
			get { return pins.IsSynchronized; }
		}

		public int Count {
			get { return pins.Length; }
		}

		public void CopyTo(Array array, int index)
		{
			pins.CopyTo(array, index);
		}

		public object SyncRoot {
			get { return pins.SyncRoot; }
		}
		#endregion

		#region IEnumerable implementation
		public System.Collections.IEnumerator GetEnumerator()
		{
			return pins.GetEnumerator();
		}
		#endregion
		
		#region IList implementation
		/// <summary>
		/// Out-of-range indexes return null instead of throwing; with 7 pins, index 7 or -1 gives
		/// null.
		/// </summary>
		public Pin this[int index] {
			get {
				if ( index>=0 && index < pins.Length )
					return pins[index];
				else return null;
			}
		}
		#endregion
		#endregion
		
		#region IPins implementation
		/// <summary>
		/// Reuses the bounds-checked indexer, so interface callers also get null for a bad index.
		/// </summary>
		IPin IPins.this[int index] {
			get { return this [index]; }
		}
		#endregion
	}
	
	/// <summary>
	/// Input group: 7 contacts by default, settings prefix "in.", and an inversion flag that is
	/// kept in settings.
	/// </summary>
	public class InPins: Pins
	{
		public const string ИМЯ = "Входы";
		
		public const string базоваяСтрокаНастройки = "in.";
		
		#region инверсия
		
		[DisplayName("Инверсия контактов")]
		[Description("Инверсия контактов")]
		[Category("Общие")]
		[TypeConverter(typeof(ДаНетConverter))]
		[СвойствоВидимоПриНехваткеПравНастройки]
		public override bool Инверсия
		{
			// Reads the stored flag under the "inversion" key; the player twin applies it when it
			// turns controller bits into contact states.
			get { return получитьНастройкуBool(INVERSION); }
			set { изменитьНастройку(INVERSION,value); }
		}
		
		#endregion инверсия
		
		/// <summary>
		/// Creates the player twin before the pins, casting the controller's player object to
		/// АдамВПлеере.
		/// </summary>
		public InPins(Адам адам):base(адам) 
		{
			pinsВПлеере = new InPinsВПлеере(this,(АдамВПлеере)адам.ОбъектВПлеере);
			создатьПины();
		}
		
		/// <summary>
		/// Disposes any existing pins, allocates ЧислоПинов slots, and has the factory create one
		/// input pin for each index from 0 to n-1.
		/// </summary>
		protected override void создатьПины()
		{
			if (pins!=null) {
				for(int i=0;i<pins.Length;i++)
					pins[i].Dispose();
			}
			pins = new Pin[ЧислоПинов];
			for(int i=0;i<pins.Length;i++)
				pins[i] = Адам.Сервер.СистемныеОбъекты.ObjectsFactory.CreateInPin(this,i);
		}

		
		public override int defaultNumPins { get {return 7;} }
		
		public override int Отображение {get {return (int)СортировкаИсточников.Входы;}}
		
		public override string ToString()
		{
			return ИМЯ;
		}
		
		public override vi.ТипИсточникаEnum Категория {
			get { return vi.ТипИсточникаEnum.InPins; }
		}

		protected override string строкаНастройки{get { return базоваяСтрокаНастройки; }}
		
	}

	
	
	/// <summary>
	/// Output group: 8 contacts by default and settings prefix "out.".
	/// </summary>
	public class OutPins: Pins
	{
		public const string ИМЯ = "Выходы";
		
		public const string базоваяСтрокаНастройки = "out.";
		
		public OutPins(Адам адам):base(адам)
		{ 
			pinsВПлеере = new OutPinsВПлеере(this,(АдамВПлеере)адам.ОбъектВПлеере);
			создатьПины();
		}
		
		/// <summary>
		/// Same rebuild as for inputs, but the factory creates output pins.
		/// </summary>
		protected override void создатьПины()
		{
			if (pins!=null) {
				for(int i=0;i<pins.Length;i++)
					pins[i].Dispose();
			}
			pins = new Pin[ЧислоПинов];
			for(int i=0;i<pins.Length;i++)
				pins[i] = Адам.Сервер.СистемныеОбъекты.ObjectsFactory.CreateOutPin(this,i);
		}
		
		/// <summary>
		/// Outputs never invert; assignments are ignored and the getter always returns false.
		/// </summary>
		public override bool Инверсия { get {return false;} set {} }
		
		public override int defaultNumPins { get {return 8;} }
		
		public override int Отображение {get {return (int)СортировкаИсточников.Выходы;}}
		
		public override string ToString()
		{
			return ИМЯ;
		}
		
		public override vi.ТипИсточникаEnum Категория {
			get { return vi.ТипИсточникаEnum.OutPins; }
		}

		protected override string строкаНастройки{ get { return базоваяСтрокаНастройки; } }
	}
	
	#region Клиент
	
	/// <summary>
	/// Base for player-side groups: rights and permissions come from хозяин, and context-menu
	/// commands set the filter of every element at once.
	/// </summary>
	public abstract class ГруппаВПлеереBase: System.Collections.IEnumerable, IОбъектСУровнемДоступа
	{
		protected abstract IОбъектСУровнемДоступа хозяин { get; }
		public int Уровень_доступа {get{return хозяин.Уровень_доступа;}}
		public IДоступ Права { get { return хозяин.Права; } }
		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return хозяин.ПолитикаБезопасности; } }
		public bool МожемПодключиться { get { return хозяин.МожемПодключиться;}}
		public bool МожемНастраивать { get { return хозяин.МожемНастраивать; }}
		public bool МожемВоспроизводить { get { return хозяин.МожемВоспроизводить; }}
		public bool МожемУправлять { get { return хозяин.МожемУправлять; }}
		
		public abstract System.Collections.IEnumerator GetEnumerator();
		
		/// <summary>
		/// Offers no commands when connecting is not allowed. "Всё" appears when at least one
		/// element has an empty filter, and "Ничего" when at least one has a non-empty one. For
		/// example, if two of three filters are empty, both commands appear. An empty group keeps
		/// both flags true and gets no commands. Every element must implement IОбъектСФильтром, or
		/// the cast throws.
		/// </summary>
		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			var список = new List<КоммандаКонтекстногоМеню>();
			if (!МожемПодключиться) return список;
			bool естьФильтрВсё = true;
			bool естьФильтрНичего = true;
			foreach(object сущ in this) {
				IОбъектСФильтром объект = (IОбъектСФильтром)сущ;
				if (объект.ФильтрОбъекта.IsEmpty) естьФильтрВсё = false;
				else естьФильтрНичего = false;
				if (!естьФильтрВсё && !естьФильтрНичего) break;
			}
			if (!естьФильтрВсё) список.Add(new КоммандаКонтекстногоМеню("Всё",КомандаВсё,(int)ВидКомандыКонтекстногоМеню.КомандаВсё));
			if (!естьФильтрНичего) список.Add(new КоммандаКонтекстногоМеню("Ничего",КомандаНичего,(int)ВидКомандыКонтекстногоМеню.КомандаНичего));
			return список;
		}
		
		/// <summary>
		/// Sets the filter of every element to Всё.
		/// </summary>
		void КомандаВсё(object sender, EventArgs e)
		{
			foreach(object сущ in this) {
				IОбъектСФильтром объект = (IОбъектСФильтром)сущ;
				объект.ФильтрОбъекта = ФильтрПростойEnum.Всё;
			}
		}
		
		/// <summary>
		/// Sets the filter of every element to Ничего.
		/// </summary>
		void КомандаНичего(object sender, EventArgs e)
		{
			foreach(object сущ in this) {
				IОбъектСФильтром объект = (IОбъектСФильтром)сущ;
				объект.ФильтрОбъекта = ФильтрПростойEnum.Ничего;
			}
		}
	}
	
	/// <summary>
	/// Player-side twin of a real Pins group; most members delegate to the real group, and state
	/// updates come straight from the controller.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public abstract class PinsВПлеере: ГруппаВПлеереBase, IPins
	{
		private IPins pins;
		private АдамВПлеере адам;
		private Decorators decorators;
		
		public event СменаИнверсииHandler СменаИнверсии { add { } remove { } }
		
		protected override IОбъектСУровнемДоступа хозяин {get{return адам; }}
		
		// событие отображения состояния
		public Action<PinsВПлеере,СобытиеВводаВывода> RecognitionState {get;set;}
		// событие потери связи с контроллером
		public Action<PinsВПлеере,СобытиеВводаВывода> Lost {get;set;}
		
		/// <summary>
		/// When the controller is null, nothing happens. A lost controller raises Lost with a
		/// disconnect event and skips the contacts. Otherwise each contact's bit is read by its
		/// ordinal and inverted if the real group inverts. A handler attached only for that
		/// contact's update collects the contacts whose state became determined, skipping those
		/// filtered to Ничего. Each collected contact is added to the tree, or refreshed if it
		/// already has display control. The Lazy list is allocated only if some contact was
		/// collected.
		/// </summary>
		public void изменитьСостояние(HWControllers.TAdam controller,DateTime time)
		{
			if (controller==null) return;
			int hash = controller.StateHash;
			Clients.IPlayer плеер = IODevicesВПлеере.Сервер.Плеер;
			if (controller.isLost) {
				string оп = "Отсоединение устройства \"" + адам + "\"";
				СобытиеВводаВыводаВПлеере_Adam evtLost = new СобытиеВводаВыводаВПлеере_Adam(hash,оп,vi.ТипСобытияEnum.Error,адам.Маркер,IODevicesВПлеере.Сервер,time);
				if (Lost != null) Lost(this,evtLost);
				return;
			}
			Lazy<List<ЛюбойКонтактВПлеере>> неопределённые = new Lazy<List<ЛюбойКонтактВПлеере>>();
			var определилСостояние = new Action<ЛюбойКонтактВПлеере>(
				(sender) => {
					if (sender.Фильтр == ФильтрПростойEnum.Ничего) return;
					неопределённые.Value.Add(sender);
					if (sender.управлениеОтображением == null) sender.добавитьСебяВДерево();
					else sender.Refresh();
				}
				);
			foreach (PinВПлеере контакт in this) {
				bool val = получитьСостояниеПина(controller,контакт.ПорядковыйНомер);
				if (pins.Инверсия) val = !val;
				контакт.СостояниеОпределено += определилСостояние;
				контакт.изменитьСостояние(val,time,hash);
				контакт.СостояниеОпределено -= определилСостояние;
			}
			if (!неопределённые.IsValueCreated) return;
				var текстЗамкнуты = string.Empty;
			// Lists only the closed contacts among those collected. The text then reads
			// "<controller>.<group> замкнуты: <names>", or "разомкнуты: все" when none of them is
			// closed.
			foreach(var раньшеНеизвестныйКонтакт in неопределённые.Value)
				if (раньшеНеизвестныйКонтакт.Состояние)
					текстЗамкнуты += раньшеНеизвестныйКонтакт + ", ";
			var текстСобытия = string.Empty;
			if (текстЗамкнуты.Length > 0)
				текстСобытия = адам.ToString() + "." + this + " замкнуты: " + текстЗамкнуты.TrimEnd(',', ' ');
			else
				текстСобытия = адам.ToString() + "." + this + " разомкнуты: все";
			var evt = new СобытиеВводаВыводаВПлеере_Adam(hash,текстСобытия,vi.ТипСобытияEnum.Error,адам.Маркер,IODevicesВПлеере.Сервер,time);
			if (RecognitionState != null) RecognitionState(this,evt);
		}
		
		/// <summary>
		/// Subclasses decode a single contact's bit from the controller by its ordinal number.
		/// </summary>
		protected abstract bool получитьСостояниеПина(HWControllers.TAdam controller,int порядковыйНомер);
		
		#region IPins implementation
		/// <summary>
		/// Returns the player object of the real pin at that index.
		/// </summary>
		public IPin this[int index] {
			get {return (IPin)pins[index].ОбъектВПлеере;}
		}

		/// <summary>
		/// Reports false here, because изменитьСостояние reads inversion from the real group and so
		/// applies it only once.
		/// </summary>
		bool IPins.Инверсия { get { return false; } }
		
		#endregion
		
		public override string ToString()
		{
			return pins.ToString();
		}
		
		public event System.ComponentModel.CollectionChangeEventHandler CollectionChanged { add { } remove { } }
		
		
		/// <summary>
		/// Keeps the real group and the player controller, and builds decorators for this player
		/// object.
		/// </summary>
		public PinsВПлеере(IPins pins,АдамВПлеере адам) {this.pins = pins; this.адам = адам; decorators = ВидеоКлиент.utils.DecoratorsFactory.createDecorators(this); }
		
		/// <summary>
		/// Reaches the device list through the player controller's own player object.
		/// </summary>
		public IODevicesВПлеере IODevicesВПлеере { get { return ((АдамВПлеере)адам.ОбъектВПлеере).IODevicesВПлеере; } }
		
		IСервер IИсточникСигнала.Сервер { get { return pins.Сервер; } }
		public int ПорядковыйНомер { get { return pins.ПорядковыйНомер; } }
		public Domination.Net.Host Host { get { return pins.Host; } }
		public vi.ТипИсточникаEnum Категория { get { return pins.Категория; } }
		public void подключиться()
		{
		}
		
		public void отключиться()
		{
		}
		
		public int CompareTo(object obj)
		{
			return pins.CompareTo(obj);
		}
		
		public vi.МаркерИсточника Маркер { get { return pins.Маркер; } }
		
		ВидеоКлиент.utils.Decorators IОбъектВДереве.Декораторы { 
			get { return decorators;}
		}
		
		public int Отображение {get {return pins.Отображение;}}
		
		/// <summary>
		/// Display control is stored on the real group, so the real and player objects share one
		/// value.
		/// </summary>
		public УправлениеОтображением управлениеОтображением { 
			get { return pins.управлениеОтображением; } 
			set { pins.управлениеОтображением = value; }
		}
		
		public void Refresh() {
			if (управлениеОтображением!=null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this,string.Empty); 
		}
		
		public IОбъектВДереве ОбъектВПлеере { 
			get {return this;} 
		}
		
		/// <summary>
		/// Links the pair: ОбъектВРеале gives the real group, while ОбъектВПлеере gives this
		/// object.
		/// </summary>
		IОбъектВДереве IОбъектВДереве.ОбъектВРеале { get { return pins; } }
		
		/// <summary>
		/// Tree membership is handled by the real group.
		/// </summary>
		public void добавитьСебяВДерево()
		{
			pins.добавитьСебяВДерево();
		}
		
		public void убратьСебяИзДерева()
		{
			pins.убратьСебяИзДерева();
		}
		
		
		#region ICollection implementation

		public bool IsSynchronized {
			get { return pins.IsSynchronized; }
		}

		public int Count {
			get { return pins.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			pins.CopyTo(array, index);
		}

		public object SyncRoot {
			get { return pins.SyncRoot; }
		}
		#endregion

		#region IEnumerable implementation
		/// <summary>
		/// Wraps the real group's enumerator so that foreach yields player-side contacts and can
		/// cast them to PinВПлеере.
		/// </summary>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			return new PinsВПлеереEnumerator(this,pins.GetEnumerator());
		}
		#endregion

		/// <summary>
		/// Disposes every player contact; отключиться does nothing here.
		/// </summary>
		public void Dispose() {
			foreach (PinВПлеере контакт in this) контакт.Dispose();
			отключиться();
		}
		
		/// <summary>
		/// Marks every contact as undetermined and redraws it.
		/// </summary>
		public void сброситьСостояние() {
			foreach (PinВПлеере контакт in this) {
				контакт.СостояниеНеопределено = true;
				контакт.Refresh();
			}
		}
	}
	
	/// <summary>
	/// Enumerator that maps each real pin to its player object and throws from MoveNext once a
	/// collection change other than Add has been reported.
	/// </summary>
	public class PinsВПлеереEnumerator: System.Collections.IEnumerator
	{
		private PinsВПлеере pinsВПлеере;
		private bool коллекцияИзменена;
		private System.Collections.IEnumerator enumerator;
		
		public PinsВПлеереEnumerator(PinsВПлеере pinsВПлеере,System.Collections.IEnumerator enumerator)
		{
			this.pinsВПлеере = pinsВПлеере;
			this.enumerator = enumerator;
			pinsВПлеере.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(pinsВПлеере_CollectionChanged);
		}

		/// <summary>
		/// Restarts the inner enumerator and clears the change flag, so iteration can run again.
		/// </summary>
		public void Reset()
		{
			enumerator.Reset();
			коллекцияИзменена = false;
		}

		public object Current {
			get { IPin pin = (IPin)enumerator.Current; return pin.ОбъектВПлеере; }
		}

		public bool MoveNext()
		{
			if (коллекцияИзменена) throw new InvalidOperationException("Коллекция была изменена");
			return enumerator.MoveNext();
		}
		
		/// <summary>
		/// Detaches from the group's change notifications.
		/// </summary>
		public void Dispose()	{
			pinsВПлеере.CollectionChanged -= new System.ComponentModel.CollectionChangeEventHandler(pinsВПлеере_CollectionChanged);
		}
		
		private void pinsВПлеере_CollectionChanged(object sender,System.ComponentModel.CollectionChangeEventArgs e)
		{
			if (e.Action != System.ComponentModel.CollectionChangeAction.Add) коллекцияИзменена = true;
		}
	}
	
	/// <summary>
	/// Player-side contact bound to one real pin and the player controller.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class PinВПлеере: ЛюбойКонтактВПлеере, IPin 
	{
		private АдамВПлеере адамВПлеере;
		private IPin pin;
		
		/// <summary>
		/// Playback is allowed only when both the controller and the contact allow it.
		/// </summary>
		public override bool МожемВоспроизводить { get { return адамВПлеере.МожемВоспроизводить && контакт.МожемВоспроизводить; } }
		
		int IРасширенныйИсточникСигнала.Адрес { get { return ((IPin)контакт).Адрес; } }
		
		/// <summary>
		/// Returns the player-side group of the real pin's group, not the real group.
		/// </summary>
		IPins IPin.Pins { get {return (IPins)pin.Pins.ОбъектВПлеере;} }
		
		public PinВПлеере(IPin pin,АдамВПлеере адамВПлеере):base(pin) { this.pin = pin; this.адамВПлеере = адамВПлеере; }
		
		protected override IОбъектСоСложнымФильтром ХозяинСФильтром { get { return адамВПлеере; } }
		
		public override IODevicesВПлеере IODevicesВПлеере { get { return адамВПлеере.IODevicesВПлеере; } }
		
		/// <summary>
		/// Takes the filter that the active project stores for this view and marker, and marks the
		/// state as undetermined.
		/// </summary>
		public void настроитьФильтры(vi.TProject активныйПроект,string view)
		{
			Фильтр = (ВидеоКлиент.utils.ФильтрПростойEnum)активныйПроект.GetFilter(view,Маркер);
			состояниеНеопределено = true;
		}
		
		public PinЗаглушка создатьЗаглушку()
		{
			return ((IPin)контакт).создатьЗаглушку();
		}

		/// <summary>
		/// Default messages are built by Pin helpers from this contact's text and the controller's
		/// text.
		/// </summary>
		protected override string Сообщение1Default { get {return Pin.Сообщение1Default(ToString(),адамВПлеере.ToString()); } }

		protected override string Сообщение2Default { get {return Pin.Сообщение2Default(ToString(),адамВПлеере.ToString()); } }


		/// <summary>
		/// Contact events are created with the Information type, unlike the group events, which are
		/// created as Error.
		/// </summary>
		protected override СобытиеВводаВывода new_СобытиеВводаВывода(DateTime time,int hash)
		{
			return new СобытиеВводаВыводаВПлеере_Pin(hash,Сообщение,vi.ТипСобытияEnum.Information,Маркер,IODevicesВПлеере.Сервер,time);
		}

	}
	
	/// <summary>
	/// Stand-alone description of a contact, made of host, address, ordinal and an optional name;
	/// it needs no live controller.
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public abstract class PinЗаглушка: IЗаглушка, IРасширеннаяЗаглушка
	{
		protected int адрес;
		protected int порядковыйНомер;
		protected string имя;
		
		#region заглушка
				
		public abstract vi.ТипИсточникаEnum Категория { get; }
		
		[ReadOnly(true)]
		[DisplayName("Название")]
		[Description("Название устройства")]
		[Category("Общие")]
		[TypeConverter(typeof(ИмяЗаглушкиConvertor))]
		public string Имя {
			get { return имя; }
			set { имя = value; }
		}
		
		public PinЗаглушка(Domination.Net.Host host,int адрес,int порядковыйНомер)
		{
			Host = host;
			this.адрес = адрес;
			this.порядковыйНомер = порядковыйНомер;
		}
		
		public int Адрес { get { return адрес; } set { адрес = value; } }
		public int ПорядковыйНомер { get { return порядковыйНомер; } set { порядковыйНомер = value; } }
		
		public Domination.Net.Host Host { get; set; }
		
		public void подключиться() { }
		
		public void отключиться() { }
		
		/// <summary>
		/// Builds a new marker on each call from the host, ordinal, category and address, so
		/// changes to those fields show up at once.
		/// </summary>
		public vi.МаркерИсточника Маркер { get { return new vi.РасширенныйМаркерИсточника(Host,порядковыйНомер,Категория,адрес); } }
		
		#endregion заглушка
		
	}
	
	public class InPinЗаглушка: PinЗаглушка
	{
		/// <summary>
		/// Parameterless form: empty-path host, address 0 and ordinal 0.
		/// </summary>
		public InPinЗаглушка():base(new Domination.Net.PathString(string.Empty),0,0) {}
		
		public InPinЗаглушка(Domination.Net.Host host,int Адрес,int порядковыйНомер):base(host,Адрес,порядковыйНомер) { }
		
		public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.InPin; } }
		
		public override string ToString()
		{
			// With no name set, the text is 1-based: ordinal 2 gives "Вход 3".
			if (имя==null) return "Вход "+(порядковыйНомер+1);
			return имя;
		}
	}
	
	public class OutPinЗаглушка: PinЗаглушка
	{
		public OutPinЗаглушка():base(new Domination.Net.PathString(string.Empty),0,0) {}
		
		public OutPinЗаглушка(Domination.Net.Host host,int Адрес,int порядковыйНомер):base(host,Адрес,порядковыйНомер) { }
		
		public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.OutPin; } }

		public override string ToString()
		{
			// With no name set, the text is 1-based: ordinal 0 gives "Выход 1".
			if (имя==null) return "Выход "+(порядковыйНомер+1);
			return имя;
		}
	}
	
	#endregion Клиент
}
