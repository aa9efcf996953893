/*
 * Keeps one day of recording activity as 1440 slots, one per 60-second step, each holding at most
 * one marker, and draws them as coloured strips. Add rounds a record's start down to its slot and
 * keeps the existing marker unless the comparer ranks the new one higher. Remove clears the slots
 * over a time range, and First and Last scan for the earliest and latest filled slot. Paint hands
 * each marker to its own drawing method, which picks a brush and calls the shared static routine
 * that turns a time into an x position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using commonUtils;
using packetParser;

namespace vi
{
    public class ProjectiveRecordsMap : IRecordsMap
    {
        /// <summary>Количество секунд в одной минуте.</summary>
        private const int СЕКУНД_В_МИНУТЕ = 60;
        /// <summary>Количество секунд в одном часе.</summary>
        private const int СЕКУНД_В_ЧАСЕ = 60 * СЕКУНД_В_МИНУТЕ;
        /// <summary>Количество секунд в одних сутках.</summary>
        internal const int СЕКУНД_В_СУТКАХ = 24 * СЕКУНД_В_ЧАСЕ; // 86400
        /// <summary>Длина куска записи. [секунды]</summary>
        internal const int ДЛИНА_КУСОЧКА_ЗАПИСИ = 360;
        /// <summary>Длина куска записи ползунка. [секунды]</summary>
        internal const int ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ = 60;
        /// <summary>Количество записей в одних сутках.</summary>
        private const int ЧИСЛО_ЗАПИСЕЙ_В_СУТКАХ = СЕКУНД_В_СУТКАХ / ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ; // 1440
        /// <summary>Реперы времени.</summary>
        private Маркер[] маркеры = new Маркер[1440];
        /// <summary>
        /// Ranks simple markers by тревога first and then by сигнал. Add relies on it to decide
        /// whether a new marker may replace an existing one.
        /// </summary>
        private IComparer comparerПоЗначимости = new МаркерСМаркеромComparer();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public IEnumerator<IRecordPiece> GetEnumerator()
        {
            // Enumeration is not supported. The non-generic enumerator calls this method too, so
            // it throws as well.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Отрисовка активности видеокамеры за сутки в формате 1 минута - 1 пиксель прорисовки.
        /// </summary>
        /// <param name="graphics">Объект Graphics для рисования.</param>
        /// <param name="size">Размер объекта для рисования, на котором нарисованы выделения.</param>
        /// <param name="start">Время начала отрисовки. [секунды]</param>
        /// <param name="end">Время конца отрисовки. [секунды]</param>
        public void Paint(Graphics graphics, Size size, int start, int end)
        {
            // Whole-day example: start 0 and end 86399 give interval 86400 and maxsec 240 strips
            // of 360 seconds. On a 480-pixel width each strip is 2 pixels wide.
            int interval =
                end - start + 1;
            int maxsec = interval / ДЛИНА_КУСОЧКА_ЗАПИСИ; // максимальная длина
            float partWidth = (float)size.Width / (float)maxsec; // ширина штриха
            float intervalWidth = 0; // ширина всех штрихов
            bool have_alarm = false; // есть ли тревоги
            bool have_signal = false; // есть ли сигналы
            bool have_analitics = false;
            for (int i = 0; i < ЧИСЛО_ЗАПИСЕЙ_В_СУТКАХ; i++)
            {
                if (маркеры[i] != null)
                {

                    маркеры[i].нарисовать(graphics, size, start, end, interval, partWidth, false);
                    // Markers from the last 60 seconds before end onward count toward
                    // intervalWidth and merge their flags for the extra strip below. For end 86399
                    // that is время 86340 and later.
                    if (маркеры[i].время >= end - ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ)
                    {
                        intervalWidth += partWidth;
                        var маркерПростой = маркеры[i] as МаркерПростой;
                        if (маркерПростой != null)
                        {
                            have_signal = have_signal || маркерПростой.сигнал;
                            have_alarm = have_alarm || маркерПростой.тревога;
                            have_analitics = have_analitics || маркерПростой.аналитика;
                        }
                    }
                }
            }
            // When these recent markers cover less than 50 pixels, one combined marker with the
            // merged flags is drawn at 86400 minus twice maxsec, which is 85920 for a whole day.
            if (intervalWidth > 0 && intervalWidth < 50)
            {
                int marker_offset = 2 * maxsec;
                var m = new МаркерПростой(
                    СЕКУНД_В_СУТКАХ - marker_offset, have_signal, have_alarm, have_analitics);
                m.нарисовать(
                    graphics, size, start, end, interval, partWidth,
                    false);
            }
        }

        /// <summary>Возвращает запись с минимальным временем.</summary>
        public IRecordPiece First
        {
            get
            {
                // Scans upward from slot 0 and returns null when every slot is empty.
                for (int i = 0; i < ЧИСЛО_ЗАПИСЕЙ_В_СУТКАХ; i++)
                {
                    if (маркеры[i] != null)
                    {
                        Маркер m = маркеры[i];
                        // Duration is ДЛИНА_КУСОЧКА_ЗАПИСИ (360 seconds) even though each slot
                        // spans 60 seconds.
                        return new RecordPiece { Start = m.время, Duration = ДЛИНА_КУСОЧКА_ЗАПИСИ };
                    }
                }
                return null;
            }
        }

        /// <summary>Возвращает запись с максимальным временем.</summary>
        public IRecordPiece Last
        {
            get
            {
                // Scans downward from slot 1439, and the result has the same 360-second Duration
                // as First.
                for (int i = ЧИСЛО_ЗАПИСЕЙ_В_СУТКАХ - 1; i >= 0; i--)
                {
                    if (маркеры[i] != null)
                    {
                        Маркер m = маркеры[i];
                        return new RecordPiece { Start = m.время, Duration = ДЛИНА_КУСОЧКА_ЗАПИСИ };
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Удаляет все маркеры.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < ЧИСЛО_ЗАПИСЕЙ_В_СУТКАХ; i++)
            {
                маркеры[i] = null;
            }
        }

        /// <summary>
        /// Добавляет маркер, если его нет.
        /// </summary>
        /// <param name="record">Маркер для добавления.</param>
        public void Add(RecordPiece record)
        {
            // Example: Start 3725 gives slot 62, and the new marker's time is rounded down to
            // 3720.
            int i = record.Start / ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ; // индекс в массиве маркеров.
            var марк = new МаркерПростой(
                i * ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ, record.Priority == RecordingPriority.Signal,
                record.Priority == RecordingPriority.Alarm, record.Priority == RecordingPriority.Analitics);
            Маркер рядом_с_есть = null;
            if (commonUtils.Utils.InRange(i, this.маркеры))
            {
                рядом_с_есть = маркеры[i];
            }
            // An equal rank keeps the existing marker. So a plain or аналитика marker never
            // replaces a plain one, and a slot holding a marker that is not a МаркерПростой is
            // never overwritten, because the comparer returns 0 for it.
            if (рядом_с_есть != null &&
                (comparerПоЗначимости.Compare(рядом_с_есть, марк) >= 0))
            {
                //уже и так имеем сигнал НУ или тревогу
                return;
            }
            // The slot is written only when InRange accepts the index; otherwise nothing is added.
            if (commonUtils.Utils.InRange(i, this.маркеры))
            {
                this.маркеры[i] = марк;
            }
        }

        /// <summary>
        /// Удаляет range маркеров с данного start'а.
        /// </summary>
        /// <param name="start">Начало.</param>
        /// <param name="duration">Продолжительность.</param>
        public void Remove(int start, int duration)
        {
            // Steps 60 seconds at a time from start. Start 120 with duration 180 clears slots 2, 3
            // and 4, while an unaligned start 90 with duration 60 clears only slot 1.
            for (int last = start + duration, t = start; t < last; t += ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ)
            {
                int i = t / ДЛИНА_КУСОЧКА_ЗАПИСИ_В_ПОЛЗУНКЕ;
                if (commonUtils.Utils.InRange(i, маркеры))
                {
                    маркеры[i] = null;
                }
            }
        }

        /// <summary>
        /// Класс представляет напоминалку, где происходила запись.
        /// </summary>
        public abstract class Маркер
        {
            /// <summary>Время записи.</summary>
            protected int _время;

            public int время
            {
                get { return _время; }
            }

            /// <summary>
            /// Both shown implementations pick a brush from веделенная and their own state, then
            /// call the static overload below.
            /// </summary>
            public abstract void нарисовать(Graphics g, Size size, int начало, int конец, int секунд_в_отрезке, float длина_кусочка_на_полоске, bool веделенная);

            public Маркер(int время)
            {
                _время = время;
            }

            protected static void нарисовать(Graphics g, Size size, int начало, int конец, int секунд_в_отрезке, float длина_кусочка_на_полоске, int время, Brush кисть)
            {
                // A marker is skipped when its 360-second span ends before начало or when it
                // starts after конец.
                if (время + ДЛИНА_КУСОЧКА_ЗАПИСИ < начало ||
                    время > конец)
                {
                    return;
                }
                // Scales the offset from начало by the full width plus 2, then shifts 2 pixels
                // left. For время 43200, начало 0, interval 86400 and width 478 this gives x = 0.5
                // * 480 - 2 = 238.
                float x = (float)((время - начало) / (float)секунд_в_отрезке * (size.Width + 2) - 2);
                g.FillRectangle(кисть, x, 0, длина_кусочка_на_полоске, size.Height);
            }
        }

        public class МаркерПростой : Маркер
        {
            protected bool _сигнал;
            protected bool _тревога;
            protected bool _аналитика;

            public bool сигнал
            {
                get
                {
                    return _сигнал;
                }
            }

            public bool тревога
            {
                get
                {
                    return _тревога;
                }
            }

            public bool аналитика
            {
                get
                {
                    return _аналитика;
                }
            }


            public МаркерПростой(int время, bool сигнал, bool тревога, bool аналитика)
                : base(время)
            {
                _сигнал = сигнал;
                _тревога = тревога;
                _аналитика = аналитика;
            }

            public override void нарисовать(Graphics g, Size size, int начало, int конец, int секунд_в_отрезке, float длина_кусочка_на_полоске, bool веделенная)
            {
                // Later checks win, so аналитика overrides тревога, which overrides сигнал, which
                // overrides the default green. веделенная switches each one to its lighter brush.
                Brush кисть = веделенная ? Brushes.LightGreen : Brushes.Green;
                if (сигнал)
                {
                    кисть = веделенная ? Brushes.LightBlue : Brushes.Blue;
                }
                if (тревога)
                {
                    кисть = веделенная ? Brushes.LightPink : Brushes.Red;
                }
                if (аналитика)
                {
                    кисть = веделенная ? Brushes.LightYellow : Brushes.Yellow;
                }
                нарисовать(g, size, начало, конец, секунд_в_отрезке, длина_кусочка_на_полоске, время, кисть);
            }
        }

        internal class МаркерОтсекатель : Маркер
        {
            public МаркерОтсекатель(int время)
                : base(время)
            {
            }

            public override void нарисовать(Graphics g, Size size, int начало, int конец, int секунд_в_отрезке, float длина_кусочка_на_полоске, bool веделенная)
            {
                // Black, or white when веделенная is set, whatever the marker's time.
                Brush кисть = веделенная ? Brushes.White : Brushes.Black;
                нарисовать(g, size, начало, конец, секунд_в_отрезке, длина_кусочка_на_полоске, время, кисть);
            }
        }

        private class МаркерСМаркеромComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Returns a positive value when only obj1 has тревога, because true sorts above false.
            /// Without any тревога it decides by сигнал the same way. аналитика is not compared,
            /// and 0 is returned when either object is not a МаркерПростой.
            /// </summary>
            public int Compare(object obj1, object obj2)
            {
                var м1 = obj1 as МаркерПростой;
                var м2 = obj2 as МаркерПростой;

                if (м1 != null &&
                    м2 != null)
                {
                    if (м1.тревога ||
                        м2.тревога)
                    {
                        return м1.тревога.CompareTo(м2.тревога);
                    }
                    if (м1.сигнал ||
                        м2.сигнал)
                    {
                        return м1.сигнал.CompareTo(м2.сигнал);
                    }
                }

                return 0;
            }

            #endregion
        }
    }
}
