/*
 * Output contact switched through the camera's ONVIF device manager. Switching is always allowed
 * and runs as a fire-and-forget task with the relay token from the pin's settings, and a failure
 * is logged as a warning event rather than thrown.
 */
using ВидеоКлиент.utils;
using System;
using System.Threading.Tasks;
using vi;

namespace ВидеоКлиент.Imp
{
    public class GPIOOnvifOutPin : GPIOOutPinBase
    {
        private string Token
        {
            get
            {
                return получитьНастройку("token");
            }
        }

        public GPIOOnvifOutPin(IPCameraGPIO gpio, int index)
            : base(gpio, index)
        {
        }

        public override bool CanSwitch
        {
            get
            {
                return true;
            }
        }

        public override void Switch(bool state)
        {
            // Switch returns before the relay call finishes and does not touch State, which only
            // ProcessStateChanged or ResetState set.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // The relay gets the inverse of the requested state, so Switch(true) passes
                    // false.
                    await GPIO.Camera.OnvifCameraDispatcher.OnvifCameraManager.OnvifDeviceManager.SwitchRelay(Token, !state).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    var message = string.Format("Ошибка переключения контакта '{0}' на камере '{1}': {2}", this, GPIO.Camera, ex.Message);
                    GPIO.Camera.Сервер.LogSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Предупреждение,Маркер));
                }
            });
        }
    }
}
