/*
 * Output contact switched through the camera's GPIO block, allowed only while the camera is on and
 * controllable.
 */
using ВидеоКлиент.utils;
using vi;


namespace ВидеоКлиент.Imp
{
	public class GPIOOutPin : GPIOOutPinBase
	{
		public GPIOOutPin(IPCameraGPIO gpio, int index)
			: base(gpio, index)
		{
		}

		public override bool CanSwitch
		{
			get
			{
				return GPIO.Camera.Состояние == ВклВыклType.Вкл
						&& GPIO.Camera.МожемУправлять;
			}
		}

		public override void Switch(bool state)
		{
			GPIO.SetState(this, state);
		}
	}
}
