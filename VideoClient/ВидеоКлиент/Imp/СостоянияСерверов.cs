/*
 * Declares server states as bit flags, one bit each. Все is 15, the union of all four, and the
 * other names are aliases or combinations of these bits.
 */
using System;

namespace ВидеоКлиент.Imp
{
    [Flags]
    public enum СостоянияСерверов
    {
        Неподключённый = 1,
        Найденный = 2,
        Подключаемый = 4,
        Подключённый = 8,
        Все = 15,
        // the names the control (Domination) uses for the same states
        Найден = Найденный, Подключен = Подключённый, Подключён = Подключённый, Online = Подключённый,
        Переподключение = Подключаемый, ВПроцессеПодключения = Подключаемый, Пропал = Неподключённый,
        /// <summary>
        /// Offline is 1|2|4 = 7 and NoneConnectableStates is 1|2|8 = 11, so a mask test against
        /// either one matches three of the four states.
        /// </summary>
        Offline = Неподключённый | Найденный | Подключаемый,
        NoneConnectableStates = Неподключённый | Найденный | Подключённый
    }
}
