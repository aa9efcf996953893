/*
 * Sets up the shared real-time trackbar editor for a compression level from 0 to 100, with one
 * extra step at -1 that stands for the default setting.
 */
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors
{
    public class AXIS_Компрессия_Editor : RealTimeEditor
    {
        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar контролТрекер = (myTrackBar)контрол;

            // The trackbar range and myTrackBar's own min and max are set to the same -1..100
            // span.
            контролТрекер.TrackBar.SetRange(-1, 100);
            контролТрекер.TrackBar.TickFrequency = 10;
            контролТрекер.min = -1;
            контролТрекер.max = 100;
            контролТрекер.GetDisplayValue += control_GetDisplayValue;
            контролТрекер.Value = значение;
        }

        /// <summary>
        /// Zero prints as a number, so only the -1 position shows the default label.
        /// </summary>
        private string control_GetDisplayValue(int value)
        {
            if (value >=0)
                return value.ToString();
            else
                return "По умолчанию";
        }

        
    }
}
