/*
 * Live slider editors for numeric members of РежимРаботыВоВременнойЗоне, measured in seconds. The
 * abstract base sets the slider range from 0 to the subclass's MaxValue. It gathers the edited
 * modes, single or multiple, into `режимы` and marks their inputs' РежимРедактированияБегунками
 * while editing. УдержаниеВРежимеТревогиEditor uses a 60-second range and copies the slider value
 * into every mode's alarm hold time.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
    public abstract class РежимРаботыВоВременнойЗонеMemberEditor : RealTimeEditor
    {
        protected abstract int MaxValue { get; }
        protected int MinValue
        {
            get { return 0; }
        }

        protected Array режимы;

        protected override void настроитьКонтрол(System.Windows.Forms.Control контрол, int значение)
        {
            myTrackBar myTrackBar = (myTrackBar)контрол;
            myTrackBar.TrackBar.SetRange(MinValue, MaxValue);
            // Ticks mark tenths of the range; 60 gives a tick every 6 seconds. Integer division
            // gives 0 when MaxValue is below 10.
            myTrackBar.TrackBar.TickFrequency = (MaxValue - MinValue) / 10;
            myTrackBar.min = MinValue;
            myTrackBar.max = MaxValue;
            myTrackBar.приписка = " секунд";
            myTrackBar.Value = значение;
        }

        protected override void предварительныеДействияСОбъектом(object obj)
        {
            // An array is kept as it is, and a single mode is wrapped so that the later loops
            // handle both cases the same way.
            if (obj is Array)
                режимы = (Array)obj;
            else
                режимы = new РежимРаботыВоВременнойЗоне[] { (РежимРаботыВоВременнойЗоне)obj };
            foreach (РежимРаботыВоВременнойЗоне режим in режимы)
                режим.Видеовход.РежимРедактированияБегунками = true;
        }

        /// <summary>
        /// Relies on `режимы` having been filled by предварительныеДействияСОбъектом.
        /// </summary>
        protected override void завершающиеДействияСОбъектом(object obj)
        {
            foreach (РежимРаботыВоВременнойЗоне режим in режимы)
                режим.Видеовход.РежимРедактированияБегунками = false;
        }
    }

    public class УдержаниеВРежимеТревогиEditor : РежимРаботыВоВременнойЗонеMemberEditor
    {
        protected override int MaxValue
        {
            get { return 60; }
        }

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int значение = ((System.Windows.Forms.TrackBar)sender).Value;
            // Only modes whose value differs are assigned, so unchanged modes are left alone.
            foreach (РежимРаботыВоВременнойЗоне режим in режимы)
                if(режим.Удержание_в_режиме_тревоги != значение)
                    режим.Удержание_в_режиме_тревоги = значение;
        }
    }
}
