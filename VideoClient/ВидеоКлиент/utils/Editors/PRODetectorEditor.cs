/*
 * Builds real-time trackbar editors for the sensitivity grade and fast-FPS settings of PRO
 * detector pairs. The base class accepts either one pair or an array of pairs, and switches every
 * pair into editing mode before editing and back out afterwards. The subclasses gather the current
 * value and the maximum from the pairs, set up the slider, and write each slider move to every
 * pair. For non-Dahua detectors, the fast-FPS editor shifts positions by one when showing and
 * returning values.
 */
using System;
using System.Linq;
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms;
using System.Drawing.Design;
using ВидеоКлиент.Imp;
using vi;


namespace ВидеоКлиент.utils.Editors
{
    public abstract class PRODetectorEditor : RealTimeEditor
    {
        protected Array детекторы;

        /// <summary>
        /// The edited object is normalised to an array, wrapping a single pair, so later loops can
        /// always iterate детекторы.
        /// </summary>
        protected override void предварительныеДействияСОбъектом(object obj)
        {
            if (obj is Array)
                детекторы = (Array)obj;
            else
                детекторы = new ДваДетектораPRO[]{ (ДваДетектораPRO)obj } ;
            foreach (ДваДетектораPRO детектор in детекторы)
                setРежимРедактирования(детектор, true);
        }

        protected abstract void setРежимРедактирования(ДваДетектораPRO детектор, bool режим);

        /// <summary>
        /// Relies on детекторы having been set by предварительныеДействияСОбъектом.
        /// </summary>
        protected override void завершающиеДействияСОбъектом(object obj)
        {
            foreach (ДваДетектораPRO детектор in детекторы)
                setРежимРедактирования(детектор, false);
        }
    }

    public class GradeEditor : PRODetectorEditor
    {
        /// <summary>
        /// This is the starting floor for the slider maximum; each detector can only raise it.
        /// </summary>
        protected int gradeMax = 6;
        protected int общаяGrade;

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int значение = ((TrackBar)sender).Value;
            // Every pair is updated on each slider move, except pairs that already hold the value.
            foreach (ДваДетектораPRO детектор in детекторы)
                if (детектор.Grade != значение) детектор.Grade = значение;
        }

        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar контролТрекер = (myTrackBar)контрол;
            контролТрекер.TrackBar.SetRange(0, gradeMax);
            контролТрекер.max = gradeMax;
            контролТрекер.TrackBar.TickFrequency = 1;
            // The slider starts at the grade gathered from the detectors, not at the passed
            // значение.
            контролТрекер.Value = общаяGrade;
        }

        protected override void setРежимРедактирования(ДваДетектораPRO детектор, bool режим)
        {
            детектор.режимРедактированияGrade = режим;
            // With several pairs, общаяGrade ends as the last pair's grade, while gradeMax keeps
            // the largest maximum seen.
            общаяGrade = детектор.Grade;
            gradeMax = Math.Max(gradeMax, детектор.GradeMax);
        }

    }

    public class FastFPSEditor : PRODetectorEditor
    {
        protected int fastFPSMax = 11;
        protected int общаяFastFPS;
        /// <summary>
        /// Holds whether the last pair processed is a Dahua pair, which decides whether slider
        /// positions are shifted.
        /// </summary>
        protected bool есть40 = false;

        protected override void сменаЗначения(object sender, EventArgs e)
        {
            int значение = ((TrackBar)sender).Value;
            foreach (ДваДетектораPRO детектор in детекторы)
                if (детектор.FastFPS != значение) детектор.FastFPS = значение;
        }

        protected override void настроитьКонтрол(Control контрол, int значение)
        {
            myTrackBar контролТрекер = (myTrackBar)контрол;
            контролТрекер.приписка = " мс";
            контролТрекер.TrackBar.SetRange(0, fastFPSMax);
            контролТрекер.max = fastFPSMax;
            контролТрекер.TrackBar.TickFrequency = 1;
            контролТрекер.GetDisplayValue += control_GetDisplayValue;

            // Non-Dahua detectors have no separate position for stored value 1. A stored value
            // above 1 appears one step lower, so stored 5 sits at position 4, while stored 1 stays
            // at 1 and stored 0 at 0.
            if (общаяFastFPS == 0)
                контролТрекер.Value = 0;
            else
                if (!есть40 && общаяFastFPS > 1)
                    контролТрекер.Value = общаяFastFPS - 1;
                else контролТрекер.Value = общаяFastFPS;
        }

        private string control_GetDisplayValue(int value)
        {
            if (value == 0)
                return "Выкл";
            else
            {
                // The shift is undone before conversion, so position 4 on a non-Dahua detector
                // shows the milliseconds for value 5.
                if (!есть40)
                    value++;
                return DetectorFPMSConvertor.fps2ms(value).ToString() + " мс";
            }
        }

        protected override void setРежимРедактирования(ДваДетектораPRO детектор, bool режим)
        {
            детектор.режимРедактированияFastFPS = режим;
            общаяFastFPS = детектор.FastFPS;
            // The slider maximum is one below the detector's own maximum and never below 11. For
            // example, FastFPSMax 13 gives 12.
            fastFPSMax = Math.Max(fastFPSMax, детектор.FastFPSMax - 1);
            есть40 = детектор is ДваДетектораDahua;
        }

        /// <summary>
        /// Maps the slider back to the stored value: on a non-Dahua detector, position 4 returns 5,
        /// and 0 (off) stays 0.
        /// </summary>
        protected override object возвратЗначения(Control контрол)
        {
            int значение = ((myTrackBar)контрол).Value;
            if (!есть40 && значение != 0) значение++;
            return значение;
        }
    }
}
