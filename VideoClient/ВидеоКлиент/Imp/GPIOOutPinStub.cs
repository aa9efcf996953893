/*
 * Output-pin variant of the camera GPIO pin stub, which reports category GPIOOut and supplies an
 * output-pin player view.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public class GPIOOutPinStub : GPIOPinStub, IGPIOOutPin
    {
        /// <summary>
        /// For index 2 this yields "Выход 2".
        /// </summary>
        public override string Title { get { return "Выход " + Index; } }
        public GPIOOutPinStub(IIPКамера camera, int index) : base(camera, index) { }
        
        override protected GPIOPinPlayerView new_GPIOPinPlayerView()
        {
            return new GPIOOutPinPlayerView(this);
        }

        public override vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.GPIOOut; }
        }
    }
}
