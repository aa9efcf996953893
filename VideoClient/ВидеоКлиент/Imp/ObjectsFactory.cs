using System;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Builds the server's pins, COM-port contacts and IP cameras' contacts and tells who listens (the pins' presenter
    /// logic) of each object it built, so saved bindings and icons reach it before it is shown.
    /// </summary>
    public class ObjectsFactory
    {
        public event Action<IОбъектВДереве> ObjectCreated;

        public InPin CreateInPin(InPins pins, int порядковыйНомер)
        {
            return Создан(new InPin(pins, порядковыйНомер));
        }

        public OutPin CreateOutPin(OutPins pins, int порядковыйНомер)
        {
            return Создан(new OutPin(pins, порядковыйНомер));
        }

        public Контакт CreateComPortPin(ГруппаКонтактов группа, int порядковыйНомер)
        {
            return Создан(new Контакт(группа, порядковыйНомер));
        }

        public GPIOInPin CreateGPIOInPin(IPCameraGPIO gpio, int index)
        {
            return Создан(new GPIOInPin(gpio, index));
        }

        /// <summary>An IP camera's relay: switched through the camera's ONVIF link when it has a relay token, else through the server.</summary>
        public GPIOOutPinBase CreateGPIOOutPin(IPCameraGPIO gpio, int index, bool onvif)
        {
            return Создан(onvif ? (GPIOOutPinBase)new GPIOOnvifOutPin(gpio, index) : new GPIOOutPin(gpio, index));
        }

        private T Создан<T>(T объект) where T : IОбъектВДереве
        {
            ObjectCreated?.Invoke(объект);
            return объект;
        }
    }
}
