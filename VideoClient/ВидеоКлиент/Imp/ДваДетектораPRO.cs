/*
 * Builds a zone-less motion detector and a PRO alarm detector for one camera and time zone, and
 * adds three per-zone settings: grade, fast rate and slow rate. Each is read from and written to
 * the camera's settings under a key of the form "detector.[zone].<name>", and each write is
 * clamped to 0..its maximum; subclasses can override the maxima. Setting-change notices for these
 * three keys are caught here before the base class sees them.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The detectors of a PRO board: besides the sensitivities the detector's grade and its fast
    /// and slow frame rates ("detector.[зона].grade", ".fastfps", ".slowfps").
    /// </summary>
    public class ДваДетектораPRO : ДваДетектора
    {
        /// <summary>
        /// Default upper bound of the slow rate, returned by SlowFPSMax; with it SlowFPSValues
        /// holds 101 entries, 0..100.
        /// </summary>
        public const int Slow_FPS_Max = 100;

        public bool режимРедактированияGrade;
        public bool режимРедактированияFastFPS;
        public bool режимРедактированияSlowFPS;

        public ДваДетектораPRO(Видеовход камера, IВременнаяЗона временная_зона) : base(камера, временная_зона)
        {
        }

        /// <summary>
        /// Runs from the base constructor, so it can rely only on this and on the base fields that
        /// constructor has already set.
        /// </summary>
        public override void создатьДетекторы()
        {
            детекторДвижения = new ДетекторДвиженияБезЗон(this);
            детекторТревоги = new ДетекторТревогиPRO(this);
        }

        /// <summary>
        /// Example: zone 2 and "grade" give "detector.[2].grade", the same prefix as the alarm
        /// detector's own keys.
        /// </summary>
        private string ключ(string имя)
        {
            return "detector.[" + временная_зона.ПорядковыйНомер + "]." + имя;
        }

        [Description("Порог срабатывания детектора")]
        [DisplayName("Порог")]
        [Editor(typeof(GradeEditor), typeof(UITypeEditor))]
        public int Grade
        {
            get { return камера.получитьНастройкуInt(ключ("grade")); }
            // Example with GradeMax 7: 9 is stored as 7 and -1 as 0.
            set { камера.изменитьНастройку(ключ("grade"), Math.Min(Math.Max(value, 0), GradeMax)); }
        }

        [Browsable(false)]
        public virtual int GradeMax
        {
            get { return 7; }
        }

        [Description("Кадров в секунду при детекции")]
        [DisplayName("Быстрый FPS")]
        [Editor(typeof(FastFPSEditor), typeof(UITypeEditor))]
        public virtual int FastFPS
        {
            get { return камера.получитьНастройкуInt(ключ("fastfps")); }
            // With FastFPSMax 25, a value of 30 is stored as 25.
            set { камера.изменитьНастройку(ключ("fastfps"), Math.Min(Math.Max(value, 0), FastFPSMax)); }
        }

        [Browsable(false)]
        public virtual int FastFPSMax
        {
            get { return 25; }
        }

        [Description("Интервал медленной детекции")]
        [DisplayName("Медленный FPS")]
        [TypeConverter(typeof(DetectorFPMSConvertor))]
        [Editor(typeof(SlowFPSEditor), typeof(UITypeEditor))]
        public virtual int SlowFPS
        {
            get { return камера.получитьНастройкуInt(ключ("slowfps")); }
            set { камера.изменитьНастройку(ключ("slowfps"), Math.Min(Math.Max(value, 0), SlowFPSMax)); }
        }

        [Browsable(false)]
        public virtual int SlowFPSMax
        {
            get { return Slow_FPS_Max; }
        }

        /// <summary>The slow rates offered: 0 (off) and every value up to SlowFPSMax.</summary>
        [Browsable(false)]
        public virtual int[] SlowFPSValues
        {
            get
            {
                // The length is SlowFPSMax + 1 so that both 0 and the maximum are offered; a new
                // array is built on each read.
                int[] значения = new int[SlowFPSMax + 1];
                for (int i = 0; i < значения.Length; i++)
                    значения[i] = i;
                return значения;
            }
        }

        public override bool опознатьНастройку(string настройка, string value)
        {
            // Checked before the base, whose alarm-detector prefix also matches these keys; here
            // they only refresh the camera and do not redraw the cell's detector fields.
            if (настройка.StartsWith(ключ("grade")) || настройка.StartsWith(ключ("fastfps")) || настройка.StartsWith(ключ("slowfps")))
            {
                камера.Refresh();
                return true;
            }
            return base.опознатьНастройку(настройка, value);
        }
    }
}
