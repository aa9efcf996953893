/*
 * Enumerates log targets as single bits, so combining them works; for example, 1|4 = 5 adds to
 * both events and the log.
 */
using System;

namespace ВидеоКлиент.Imp
{
    [Flags]
    public enum ФлагиДобавленияВЛог
    {
        вСобытия = 1,
        вIO = 2,
        вLog = 4,
        проигратьЗвук = 8
    }
}
