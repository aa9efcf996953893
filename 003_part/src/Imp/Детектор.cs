using System;
using System.ComponentModel;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// One detector (motion or alarm) of a camera in a time zone: its sensitivity and its field, a
    /// mask of РАЗМЕР_ЗОНЫ rows (one int a row, a bit a column, as the video cell's
    /// Get/SetDetectorMask read them). Settings are the camera's "[префикс]level.[зона]" and
    /// "[префикс]mask.[зона]" (the mask as comma-separated row ints); the prefix is "det" for the
    /// alarm detector and "preddet" for the motion detector, as the recording mode names them
    /// (detskip/preddetskip).
    /// </summary>
    public abstract class Детектор
    {
        /// <summary>Rows of the detector field (the cell's DetectorZonesY).</summary>
        public const int РАЗМЕР_ЗОНЫ = 18;

        public readonly ДваДетектора дваДетектора;
        private int длинаОбласти = РАЗМЕР_ЗОНЫ;
        private bool _режимРедактированияЧувствительности;

        protected Детектор(ДваДетектора дваДетектора)
        {
            this.дваДетектора = дваДетектора;
        }

        [Browsable(false)]
        public ДваДетектора ДваДетектора
        {
            get { return дваДетектора; }
        }

        /// <summary>"det" (alarm) or "preddet" (motion).</summary>
        protected abstract string префикс { get; }

        protected string ключ(string имя)
        {
            return префикс + имя + ".[" + дваДетектора.Временная_зона.ПорядковыйНомер + "]";
        }

        public bool ЭтоКлюч(string настройка)
        {
            return настройка.StartsWith(ключ("level")) || настройка.StartsWith(ключ("mask"));
        }

        /// <summary>Sensitivity, 0..100 %.</summary>
        public virtual int Чувствительность
        {
            get { return дваДетектора.Видеовход.получитьНастройкуInt(ключ("level")); }
            set { дваДетектора.Видеовход.изменитьНастройку(ключ("level"), Math.Min(Math.Max(value, 0), 100)); }
        }

        /// <summary>While the sensitivity slider is moved the cell shows the detector's field.</summary>
        [Browsable(false)]
        public bool режимРедактированияЧувствительности
        {
            get { return _режимРедактированияЧувствительности; }
            set
            {
                _режимРедактированияЧувствительности = value;
                дваДетектора.Видеовход.OnОбновитьДетекторыВЯчейке();
            }
        }

        /// <summary>The detector field: РАЗМЕР_ЗОНЫ row masks.</summary>
        [Browsable(false)]
        public int[] Область
        {
            get
            {
                int[] область = new int[длинаОбласти];
                string[] строки = дваДетектора.Видеовход.получитьНастройку(ключ("mask"), "").Split(',');
                for (int i = 0; i < длинаОбласти && i < строки.Length; i++)
                    int.TryParse(строки[i], out область[i]);
                return область;
            }
            set
            {
                int[] область = value ?? new int[длинаОбласти];
                дваДетектора.Видеовход.изменитьНастройку(ключ("mask"), string.Join(",", область.Select(x => x.ToString()).ToArray()));
            }
        }

        /// <summary>
        /// A recorder's detector grid (cols x rows, one entry a cell, as the recorder's SDK gives
        /// its mask) in place of the board's РАЗМЕР_ЗОНЫ row masks.
        /// </summary>
        public void ChangeMaskSize(int cols, int rows)
        {
            длинаОбласти = cols * rows;
        }

        /// <summary>Fills (every bit of every row) or clears the whole field.</summary>
        internal void изменитьВсёПолеДетектораInternal(bool заполнить)
        {
            int[] область = new int[длинаОбласти];
            if (заполнить)
                for (int i = 0; i < длинаОбласти; i++)
                    область[i] = -1;
            Область = область;
        }

        public override string ToString()
        {
            return Чувствительность + "%";
        }
    }
}
