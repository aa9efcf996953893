/*
 * Track-bar editor for the comb filter of video inputs that applies the slider value to every
 * selected input as it moves. The control covers integers 0 to 10 with one tick per step and no
 * unit suffix.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using vi;
namespace ВидеоКлиент.utils.Editors
{
    public class ГребёнчатыйФильтрEditor : ЯркостьКонтрастКомпрессияBaseEditor
    {
        protected override void сменаЗначения(object sender, EventArgs e)
        {
            var value = ((TrackBar)sender).Value;
            foreach (var видеовход in видеовходы.Cast<Видеовход>())
            {
                // Only inputs whose value differs are assigned.
                if (видеовход.ГребёнчатыйФильтр != value)
                {
                    видеовход.ГребёнчатыйФильтр = value;
                }
            }
        }

        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            var trackBar = (myTrackBar)контрол;
            trackBar.приписка = string.Empty;
            trackBar.TrackBar.SetRange(0, 10);
            trackBar.max = 10;
            trackBar.TrackBar.TickFrequency = 1;
            trackBar.Value = значение;
        }
    }
}
