/*
 * A camera's detection zone, shown as "Зона N" with N one above its index, that throttles alarm
 * reports.
 */
using System;

namespace ВидеоКлиент.Imp
{
 public class ЗонаДетекции
 {
  public ЗонаДетекции(Видеовход камера,
                      int порядковыйНомер)
  {
   this.камера = камера;
   this.порядковыйНомер = порядковыйНомер;
  }

  /// <summary>
  /// Сообщать о тревоге не чаще, чем раз в 3 секунды
  /// </summary>
  public bool сообщатьОТревоге(bool тревога)
  {
   if (!тревога) return false; ;
   // The stored time starts at DateTime's default, so the first alarm is reported; Duration() uses
   // the absolute gap, so a backward clock jump also counts.
   TimeSpan пересчёт_тревоги = DateTime.Now.Subtract(времяСообщенияОТревоге);
   if (пересчёт_тревоги.Duration().TotalSeconds >= 3)
   {
    времяСообщенияОТревоге = DateTime.Now;
    return true;
   }
   return false;
  }

  public override string ToString()
  {
   return "Зона " + (порядковыйНомер + 1);
  }

  #region Поля

  private Видеовход камера;
  private int порядковыйНомер;
  private DateTime времяСообщенияОТревоге;

  #endregion /// Поля

 }
}
