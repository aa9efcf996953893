using System;
using System.ComponentModel;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// One detector (motion or alarm) of a camera in a time zone: its sensitivity (the camera's
    /// setting "detector.[зона].diff" for the alarm detector, "preddetector.[зона].zdiff.[0]" for
    /// the motion one, as the server's dictionary names them) and its field. The field is the
    /// server's detector mask of the camera and zone (ДваДетектора.Маска: a byte a cell, 0x80 the
    /// alarm detector, 0x40 the motion one); Область gives it as РАЗМЕР_ЗОНЫ row masks (an int a
    /// row, a bit a column), as the video cell's Get/SetDetectorMask read them.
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

        /// <summary>"detector" (alarm) or "preddetector" (motion).</summary>
        protected abstract string префикс { get; }

        /// <summary>The key of a setting of this detector in its zone: "[префикс].[зона].[имя]".</summary>
        protected string ключ(string имя)
        {
            return префикс + ".[" + дваДетектора.Временная_зона.ПорядковыйНомер + "]." + имя;
        }

        /// <summary>The sensitivity's key (the motion detector's is its first zone's "zdiff.[0]").</summary>
        protected virtual string ключЧувствительности
        {
            get { return ключ("diff"); }
        }

        public bool ЭтоКлюч(string настройка)
        {
            return настройка.StartsWith(префикс + ".[" + дваДетектора.Временная_зона.ПорядковыйНомер + "].");
        }

        /// <summary>The bit of a mask cell this detector owns (0x80 alarm, 0x40 motion).</summary>
        protected abstract byte бит { get; }

        /// <summary>Columns of the detector field (the cell's DetectorZonesX).</summary>
        public const int КОЛОНОК = 24;

        private int[] областьРегистратора;

        /// <summary>Sensitivity, 0..100 %.</summary>
        public virtual int Чувствительность
        {
            get { return дваДетектора.Видеовход.получитьНастройкуInt(ключЧувствительности); }
            set { дваДетектора.Видеовход.изменитьНастройку(ключЧувствительности, Math.Min(Math.Max(value, 0), 100)); }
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

        /// <summary>The detector field: РАЗМЕР_ЗОНЫ row masks (a recorder's grid: one entry a cell).</summary>
        [Browsable(false)]
        public int[] Область
        {
            get
            {
                if (длинаОбласти != РАЗМЕР_ЗОНЫ)
                    return (int[])(областьРегистратора ?? (областьРегистратора = new int[длинаОбласти])).Clone();
                byte[] маска = дваДетектора.Маска;
                int[] область = new int[РАЗМЕР_ЗОНЫ];
                for (int i = 0; i < РАЗМЕР_ЗОНЫ; i++)
                    for (int j = 0; j < КОЛОНОК; j++)
                        if ((маска[i * КОЛОНОК + j] & бит) != 0)
                            область[i] |= 1 << (КОЛОНОК - 1 - j);
                return область;
            }
            set
            {
                int[] область = value ?? new int[длинаОбласти];
                if (длинаОбласти != РАЗМЕР_ЗОНЫ)
                {
                    областьРегистратора = (int[])область.Clone();
                    return;
                }
                byte[] маска = (byte[])дваДетектора.Маска.Clone();
                for (int i = 0; i < РАЗМЕР_ЗОНЫ; i++)
                    for (int j = 0; j < КОЛОНОК; j++)
                    {
                        int k = i * КОЛОНОК + j;
                        bool есть = i < область.Length && (область[i] & (1 << (КОЛОНОК - 1 - j))) != 0;
                        маска[k] = (byte)(есть ? маска[k] | бит : маска[k] & ~бит);
                    }
                дваДетектора.записатьМаску(маска);
            }
        }

        /// <summary>
        /// A recorder's detector grid (cols x rows, one entry a cell, as the recorder's SDK gives
        /// its mask) in place of the board's РАЗМЕР_ЗОНЫ row masks.
        /// </summary>
        public void ChangeMaskSize(int cols, int rows)
        {
            длинаОбласти = cols * rows;
            областьРегистратора = null;
        }

        /// <summary>Fills (every bit of every row) or clears the whole field.</summary>
        internal void изменитьВсёПолеДетектораInternal(bool заполнить)
        {
            int[] область = new int[длинаОбласти];
            if (заполнить)
                for (int i = 0; i < длинаОбласти; i++)
                    область[i] = длинаОбласти == РАЗМЕР_ЗОНЫ ? (1 << КОЛОНОК) - 1 : 1;
            Область = область;
        }

        public override string ToString()
        {
            return Чувствительность + "%";
        }
    }
}
