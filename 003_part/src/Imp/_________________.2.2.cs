using System;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Bit flags; Все = 15 is the union of all four states, 1 | 2 | 4 | 8.
    /// </summary>
    [Flags]
    public enum СостоянияСерверов
    {
        Неподключённый = 1,
        Найденный = 2,
        Подключаемый = 4,
        Подключённый = 8,
        Все = 15
    }
}
