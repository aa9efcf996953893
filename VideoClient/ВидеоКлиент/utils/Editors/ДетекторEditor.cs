/*
 * Common base for detector sensitivity editors built on a real-time slider editor. Subclasses
 * supply the detector collection, each slider move is written straight into every detector, and
 * the final value is written again when editing ends. Detectors are flagged as being in
 * sensitivity edit mode from the preliminary step until the return step. An alarm detector's
 * paired motion detector is raised so its sensitivity is never below the alarm's.
 */
using ВидеоКлиент.Imp;
using System;
using System.Collections;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
    public abstract class ДетекторEditor : RealTimeEditor
    {
        protected override bool приведениеТипа(object obj, ref int value)
        {
            // Any non-detector object reads as 0, and the method always reports success.
            value = obj is Детектор ? ((Детектор)obj).Чувствительность : 0;
            return true;
        }

        protected override void предварительныеДействияСОбъектом(object obj)
        {
            foreach (Детектор детектор in детекторы)
                детектор.режимРедактированияЧувствительности = true;
        }

        protected override object возвратЗначения(Control контрол)
        {
            int value = ((myTrackBar) контрол).Value;
            foreach (Детектор детектор in детекторы)
            {
                детектор.Чувствительность = value;
                if (детектор is ДетекторТревоги)
                    скорректироватьДетекторДвижения((ДетекторТревоги) детектор);
                детектор.режимРедактированияЧувствительности = false;
            }
            // Returns null as the property value, since the result is delivered by writing into
            // the detectors.
            return null;
        }

        private void скорректироватьДетекторДвижения(Детектор тревога)
        {
            Детектор детекторДвижения = тревога.ДваДетектора.Движение;
            // With the alarm at 70 and motion at 50, motion is raised to 70; motion at 80 is left
            // alone.
            if (детекторДвижения.Чувствительность < тревога.Чувствительность)
                детекторДвижения.Чувствительность = тревога.Чувствительность;
        }

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int value = ((TrackBar) sender).Value;
            foreach (Детектор детектор in детекторы)
            {
                if (детектор.Чувствительность != value)
                    детектор.Чувствительность = value;
            }
        }

        protected abstract ICollection детекторы { get; }

        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar tb = (myTrackBar) контрол;
            tb.TrackBar.SetRange(0, 100);
            tb.max = 100;
            tb.TrackBar.TickFrequency = 10;
            tb.приписка = "%";
            int value = -1;
            int minValue = 0;
            // Differing sensitivities show 0. For motion detectors the lower bound becomes the
            // highest paired alarm sensitivity, so motion cannot be slid below its alarm.
            foreach (Детектор детектор in детекторы)
            {
                if (value < 0)
                    value = детектор.Чувствительность;
                if (детектор.Чувствительность != value)
                    value = 0;
                if (детектор is ДетекторДвижения)
                    minValue = Math.Max(minValue, детектор.ДваДетектора.Тревога.Чувствительность);
            }
            tb.min = minValue;
            // Clamps into min..max: mixed values give 0, which is raised to 40 if a paired alarm
            // sits at 40.
            tb.Value = Math.Min(Math.Max(value, tb.min), tb.max);
        }
    }
}
