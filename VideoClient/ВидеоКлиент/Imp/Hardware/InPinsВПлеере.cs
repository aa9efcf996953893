/*
 * Pin set for a player-side controller that reads each pin's state from the controller's inputs.
 */
using HWControllers;

namespace ВидеоКлиент.Imp.Hardware
{
    public class InPinsВПлеере : PinsВПлеере
    {
        public InPinsВПлеере(IPins pins, АдамВПлеере адам):base (pins, адам)
        {
        }

        protected override bool получитьСостояниеПина(TAdam controller, int порядковыйНомер)
        {
            // The only difference from the output variant is GetIn instead of GetOut.
            return controller.GetIn(порядковыйНомер);
        }
    }
}
