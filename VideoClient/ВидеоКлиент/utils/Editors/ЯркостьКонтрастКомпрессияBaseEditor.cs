/*
 * Applies brightness, contrast and colour changes live to one or several video inputs as a slider
 * moves. The base class collects the inputs, switching РежимРедактированияБегунками on in one hook
 * and off in the other. Each subclass copies the slider value to its own property on every change,
 * and the control is labelled with a percent suffix.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
    public class ЯркостьКонтрастКомпрессияBaseEditor : RealTimeEditor
    {
        /// <summary>
        /// Holds the inputs of the current edit. It is shared by the hooks and the subclasses'
        /// change handlers.
        /// </summary>
        protected Array видеовходы;

        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            base.настроитьКонтрол(контрол, значение);
            ((Dialogs.myTrackBar)контрол).приписка = "%";
        }

        protected override void предварительныеДействияСОбъектом(object obj)
        {
            // A multi-selection arrives as an array and a single object is wrapped into one. Every
            // element, or the single object, must be a Видеовход, or a cast throws.
            if (obj is Array)
                видеовходы = (Array)obj;
            else
                видеовходы = new Видеовход[] { (Видеовход)obj };

            foreach (Видеовход видоекамера in видеовходы)
                видоекамера.РежимРедактированияБегунками = true;
        }
        protected override void завершающиеДействияСОбъектом(object obj)
        {
            // This relies on видеовходы having been filled by предварительныеДействияСОбъектом for
            // the same edit.
            foreach (Видеовход видоекамера in видеовходы)
                видоекамера.РежимРедактированияБегунками = false;
        }
    }

    public class ЯркостьEditor : ЯркостьКонтрастКомпрессияBaseEditor
    {
        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int value = ((TrackBar)sender).Value;
            foreach (Видеовход видоекамера in видеовходы)
            {
                // Comparing first means inputs that already hold the value are not assigned again.
                if(видоекамера.Яркость != value)
                видоекамера.Яркость = value;
            }
        }
    }

    public class КонтрастEditor : ЯркостьКонтрастКомпрессияBaseEditor
    {
        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int value = ((TrackBar)sender).Value;
            foreach (Видеовход видоекамера in видеовходы)
            {
                // An assignment is made only when the contrast differs from the slider value.
                if(видоекамера.Контраст != value)
                видоекамера.Контраст = value;
            }
        }
    }

    public class ЦветностьEditor : ЯркостьКонтрастКомпрессияBaseEditor
    {
        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int value = ((TrackBar)sender).Value;
            foreach (Видеовход видоекамера in видеовходы)
            {
                // Colour is written only to inputs whose value differs, as with brightness and
                // contrast.
                if(видоекамера.Цветность != value)
                видоекамера.Цветность = value;
            }
        }
    }
}
