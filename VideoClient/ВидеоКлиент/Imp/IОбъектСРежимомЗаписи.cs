/*
 * Declares a signal source with a recording mode, pre-recording and alarm-hold durations, and a
 * mode-change event.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public delegate void ОбъектСРежимомЗаписиHandler(IОбъектСРежимомЗаписи объект);

    public interface IОбъектСРежимомЗаписи : IИсточникСигнала
    {
        event ОбъектСРежимомЗаписиHandler СменаРежимаЗаписи;
        РежимЗаписиВидеоПриЭкспорте РежимЗаписи { get; }
        TimeSpan Предзапись { get; }
        TimeSpan УдержаниеТревоги { get; }
    }
}
