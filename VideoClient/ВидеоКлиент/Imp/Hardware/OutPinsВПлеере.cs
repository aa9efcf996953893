/*
 * Pin set for a player-side controller that reads each pin's state from the controller's outputs.
 */
using HWControllers;

namespace ВидеоКлиент.Imp.Hardware
{
    public class OutPinsВПлеере : PinsВПлеере
    {
        public OutPinsВПлеере(IPins pins, АдамВПлеере адам):base (pins, адам)
        {
        }

        protected override bool получитьСостояниеПина(TAdam controller, int порядковыйНомер)
        {
            // The only difference from the input variant is GetOut instead of GetIn.
            return controller.GetOut(порядковыйНомер);
        }
    }
}
