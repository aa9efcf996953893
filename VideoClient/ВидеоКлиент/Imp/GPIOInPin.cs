/*
 * Input contact of a camera's GPIO block: it reuses the shared pin logic, reports itself as an
 * InPin source and reads its settings under keys prefixed with its ordinal number.
 */
using ВидеоКлиент.utils;
using MyMenu;
using vi;


namespace ВидеоКлиент.Imp
{
	public class GPIOInPin : GPIOPin, IGPIOInPin
	{
		public GPIOInPin(IPCameraGPIO gpio, int index)
			: base(gpio, index)
		{
		}

		protected override string DefaultName
		{
			get { return "Вход"; }
		}

		protected override GPIOPinPlayerView new_GPIOPinPlayerView()
		{
			return new GPIOInPinPlayerView(this);
		}

		protected override string строкаНастройки
		{
			get
			{
				// For pin 2 the prefix is "inpins.[2].", which опознатьНастройку strips before it
				// matches the rest of the key.
				return "inpins.[" + ПорядковыйНомер + "].";
			}
		}

		#region IОбъектСМаркером

		public override ТипИсточникаEnum Категория
		{
			get { return ТипИсточникаEnum.InPin; }
		}

		#endregion
	}
}
