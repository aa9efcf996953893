/*
 * Sets up the shared real-time trackbar editor for Garnelio compression. The slider moves in unit
 * steps from 0 to 21, and position 0 shows the default label.
 */
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors
{
    public class Garnelio_Компрессия_Editor : RealTimeEditor
    {
        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar контролТрекер = (myTrackBar)контрол;

            контролТрекер.TrackBar.SetRange(0, 21);
            контролТрекер.TrackBar.TickFrequency = 1;
            контролТрекер.min = 0;
            контролТрекер.max = 100;
            контролТрекер.GetDisplayValue += control_GetDisplayValue;
            контролТрекер.Value = значение;
        }

        private string control_GetDisplayValue(int value)
        {
            // Only positive values print as numbers. Zero shows the default label, unlike the AXIS
            // editor, where 0 is a real level.
            if (value > 0)
                return value.ToString();
            else
                return "По умолчанию";
        }
    }
}
