using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Вспомогательные методы для работы со временем
    /// </summary>
    public class DateTimeHelpers
    {
        /// <summary>
        /// Текущее время без миллисекунд
        /// </summary>
        public static DateTime NowWithoutMilliseconds
        {
            // Local time with the sub-second part removed.
            get { return TimeWithoutMilliseconds(DateTime.Now); }
        }

        /// <summary>
        /// Отбрасывает миллисекунды у заданного времени
        /// </summary>
        public static DateTime TimeWithoutMilliseconds(DateTime time)
        {
            // Rebuilding from components also drops ticks below one second and resets Kind to
            // Unspecified.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }
    }
}
