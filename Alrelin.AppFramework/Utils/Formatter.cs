using System;

namespace Alrelin.AppFramework.Utils
{
  /// <summary>
  /// Форматировщик
  /// </summary>
  public class Formatter
  {
    /// <summary>
    /// Отформатировать временной отрезок
    /// </summary>
    /// <param name="timeSpan">Отформатируемый отрезок</param>
    /// <returns>Строка представляющая отформатированное время</returns>
    public static string GetFormattedTimeSpan(TimeSpan timeSpan)
    {
      // Days is not capped, while hours, minutes and seconds are the remainders, and milliseconds
      // are dropped; for example 1.02:03:04.5 gives "1 д. 2 ч. 3 м. 4 с.".
      return string.Format("{0} д. {1} ч. {2} м. {3} с.", timeSpan.Days,
                           timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

  }
}
