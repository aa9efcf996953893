/*
 * Sets up the slider that edits an IP camera timeout by applying its range, one-second ticks, a
 * seconds suffix and the starting value to the shown myTrackBar.
 */
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors
{
    public class IPCamTimeout_Editor : RealTimeEditor
    {
        /// <summary>
        /// The timeout slider is limited to 5 to 10 seconds.
        /// </summary>
        private const int Min = 5, Max = 10;
        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar контролТрекер = (myTrackBar)контрол;
            контролТрекер.приписка = " сек.";
            контролТрекер.TrackBar.SetRange(Min, Max);
            контролТрекер.TrackBar.TickFrequency = 1;
            контролТрекер.min = Min;
            контролТрекер.max = Max;
            // The starting value is assigned last, once the range it must fall within is in place.
            контролТрекер.Value = значение;
        }
        }
}
