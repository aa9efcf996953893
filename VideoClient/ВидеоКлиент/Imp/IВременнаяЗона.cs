/*
 * Declares a numbered time zone with a start time, an enabled flag and a read-only current flag.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public interface IВременнаяЗона
    {
        int ПорядковыйНомер { get; }
        TimeSpan Начало { get; set; }
        bool Включена { get; set; }
        bool Текущая { get; }
    }
}
