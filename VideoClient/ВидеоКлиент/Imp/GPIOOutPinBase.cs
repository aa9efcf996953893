/*
 * Common base for output contacts. It adds a settable State that forwards to the subclass's
 * Switch, the OutPin category, outpins-prefixed setting keys and context-menu commands to open or
 * close the contact. Each subclass decides whether switching is possible and how it is done.
 */
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using MyMenu;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using vi;


namespace ВидеоКлиент.Imp
{
	[TypeConverter(typeof(GPIOOutPinBaseConverter))]
	public abstract class GPIOOutPinBase : GPIOPin, IGPIOOutPin
	{
		public GPIOOutPinBase(IPCameraGPIO gpio, int index)
			: base(gpio, index)
		{
		}

		protected override string DefaultName
		{
			get { return "Выход"; }
		}

		[TypeConverter(typeof(ВклВыклBoolConverter))]
		[Editor(typeof(GPIOOutPinStateEditor), typeof(UITypeEditor))]
		public new bool? State
		{
			get { return base.State; }
			set
			{
				// Null or unchanged values are ignored. The setter never stores the value, so
				// State only changes once the base pin receives a new state mask.
				if (!value.HasValue || value == State)
					return;
				// When CanSwitch is false the request is dropped silently.
				if (CanSwitch)
					Switch(value.Value);
			}
		}

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.OutPin; }
		}

		public abstract bool CanSwitch { get; }

		public abstract void Switch(bool state);

		protected override GPIOPinPlayerView new_GPIOPinPlayerView()
		{
			return new GPIOOutPinPlayerView(this);
		}

		protected override string строкаНастройки
		{
			get
			{
				return "outpins.[" + ПорядковыйНомер + "].";
			}
		}

		public override IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			var commands = new List<КоммандаКонтекстногоМеню>();
			if (CanSwitch == false)
				return commands;
			// An unknown state (null) offers both commands, true offers only opening and false
			// offers only closing.
			if (State ?? true)
				commands.Add(new КоммандаКонтекстногоМеню("Разомкнуть", (sender, args) => Switch(false), (int)TypeImageIndex.Разомкнуть));
			if (State != true)
				commands.Add(new КоммандаКонтекстногоМеню("Замкнуть", (sender, args) => Switch(true), (int)TypeImageIndex.Замкнуть));
			return base.ПолучитьКомандыДляКонтекстногоМеню().Concat(commands);
		}
	}
}
