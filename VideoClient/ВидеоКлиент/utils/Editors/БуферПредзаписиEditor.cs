/*
 * Sets the pre-record buffer length from a track bar capped at 10 seconds, either for time-zone
 * operating modes or, in the subclass, for one server descriptor. The base editor supplies the
 * control and calls these overrides, and the subclass captures its target in the preliminary step
 * so the change handler can write to it.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs;
using vi;
namespace ВидеоКлиент.utils.Editors
{
    public class БуферПредзаписиEditor : РежимРаботыВоВременнойЗонеMemberEditor
    {
        /// <summary>
        /// Upper limit of the slider, handed to the base editor through MaxValue.
        /// </summary>
        public const int MaxSeconds = 10;

        protected override int MaxValue
        {
            get
            {
                return MaxSeconds;
            }
        }

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            var value = ((TrackBar) sender).Value;
            // Writes the slider value into every selected mode and skips modes that already hold
            // it.
            foreach (var режим in режимы.Cast<РежимРаботыВоВременнойЗоне>())
            {
                if (режим.Буфер_предзаписи != value)
                {
                    режим.Буфер_предзаписи = value;
                }
            }
        }
    }

    public class БуферПредзаписиДляОписателяСервераДляОТКEditor : БуферПредзаписиEditor
    {
        private ОписательСервераДляОТК описательСервераДляОТК;

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            var value = ((TrackBar) sender).Value;
            описательСервераДляОТК.БуферПредзаписи = value;
        }

        protected override void завершающиеДействияСОбъектом(object obj)
        {
        }

        protected override void предварительныеДействияСОбъектом(object obj)
        {
            // Keeps the edited object so later slider moves go to this descriptor; the cast throws
            // for any other type.
            описательСервераДляОТК = (ОписательСервераДляОТК) obj;
        }
    }
}
