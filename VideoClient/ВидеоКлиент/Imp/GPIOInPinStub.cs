/*
 * Input-pin variant of the camera GPIO pin stub, which reports category GPIOIn and supplies an
 * input-pin player view.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public class GPIOInPinStub : GPIOPinStub, IGPIOInPin
    {
        /// <summary>
        /// For index 3 this yields "Вход 3".
        /// </summary>
        public override string Title { get { return "Вход " + Index; } }

        public GPIOInPinStub(IIPКамера camera, int index) : base(camera, index) { }

        override protected GPIOPinPlayerView new_GPIOPinPlayerView()
        {
            return new GPIOInPinPlayerView(this);
        }

        public override vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.GPIOIn; }
        }

    }
}
