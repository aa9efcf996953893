using System;

namespace vi
{
    public class Statistic
    {
        /// <summary>
        /// Отвечает за синхронизацию между потоками декодирования 
        /// изображение и визуальном отображении
        /// </summary>
        private static NamedObject SyncRoot = new NamedObject("Statistic.SyncRoot");
        /// <summary>
        /// Счетчик принятых кадров
        /// </summary>
        private static int RecivedFrameCounter = 0;
        /// <summary>
        /// Счетчик декодированных кадров
        /// </summary>
        private static int DecodedFrameCounter = 0;
        /// <summary>
        /// Счетчик отображенных кадров
        /// </summary>
        private static int WritedFrameCounter = 0;
        /// <summary>
        /// Время последнего вывода статистики
        /// </summary>
        private static int prevPrint = 0;

        /// <summary>
        /// Добавление принятых количество кадров.
        /// </summary>
        public static void AddRecivedFrameCounter()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                RecivedFrameCounter += 1;
            }
        }

        /// <summary>
        /// Добавление декодированных кадров.
        /// </summary>
        public static void AddDecodedFrameCounter()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                DecodedFrameCounter += 1;
            }
        }

        /// <summary>
        /// Добавление отображенных кадров.
        /// </summary>
        public static void AddWritedFrameCounter()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                WritedFrameCounter += 1;
            }
        }

        /// <summary>
        /// Вывод статистки
        /// </summary>
        /// <returns>статистика передачи, декодирования, и вывода</returns>
        public static string Print()
        {
            string result = null;
            int ticks = Environment.TickCount;
            // Reports at most once a second and returns null otherwise. Rates are frames per
            // second: 50 frames in 2000 ms gives 25.
            if (ticks - prevPrint > 1000)
            {
                using (TimedLock.Lock(SyncRoot))
                {
                    // The interval is measured outside the lock, so it can include time spent
                    // waiting for the lock.
                    int интервал = ticks - prevPrint;
                    result = "[" + интервал + "]    Recived = " + (double)RecivedFrameCounter  / (double)интервал * 1000
                        + "    Decoded = " + (double)DecodedFrameCounter / (double)интервал * 1000
                        + "    Writed = " + (double)WritedFrameCounter / (double)интервал * 1000;
                    // Counters restart with each report, so every figure covers only the time
                    // since the previous one.
                    RecivedFrameCounter = 0;
                    DecodedFrameCounter = 0;
                    WritedFrameCounter = 0;
                }
                prevPrint = ticks;
            }
            return result;
        }

        /// <summary>
        /// Время последнего вывода интервала
        /// </summary>
        private static int prevIntervalPrint = 0;

        /// <summary>
        /// Отсчет времени с предыдущего момента вызова
        /// </summary>
        /// <returns>интервал между вызовами</returns>
        public static string PrintInterval()
        {
            int ticks = Environment.TickCount;
            // The first call measures from tick 0, that is, from system start.
            int интервал = ticks - prevIntervalPrint;
            string result = "interval = " + интервал;
            prevIntervalPrint = ticks;
            return result;
        }

        /// <summary>
        /// Счетчик приходящих I кадров.
        /// </summary>
        private static int IFrameCounter = 0;
        /// <summary>
        /// Счетчик приходящих дельта кадров.
        /// </summary>
        private static int DeltaFrameCounter = 0;
        /// <summary>
        /// Время последнего вывода статистики по типам кадров.
        /// </summary>
        private static int prevFramesPrint = 0;

        /// <summary>
        /// Добавляет I-кадр в статистику
        /// </summary>
        public static void AddIFrame()
        {
            // No lock here, unlike the counters above; calls from several threads at once can lose
            // counts.
            IFrameCounter += 1;
        }

        /// <summary>
        /// Добавляет дельта-кадр в статистику
        /// </summary>
        public static void AddDeltaFrame()
        {
            DeltaFrameCounter += 1;
        }

        /// <summary>
        /// Возвращает статистику по количеству полученных I- и Delta- кадров.
        /// </summary>
        /// <returns>Статистика по количеству полученных I- и Delta- кадров.</returns>
        public static string PrintFramesStatistic()
        {
            string result = null;
            int ticks = Environment.TickCount;
            int интервал = ticks - prevFramesPrint;
            // Returns null until more than a second has passed; the counts are raw totals for that
            // time, not rates.
            if (интервал > 1000)
            {
                result = "[" + интервал + "] I-frames = "
                    + IFrameCounter + "\t" + "delta-frames = " + DeltaFrameCounter;
                IFrameCounter = 0;
                DeltaFrameCounter = 0;
                prevFramesPrint = ticks;
            }
            return result;
        }
    }
}
