/*
 * Declares a disposable contact that can create a placeholder of itself and reaches its owning
 * collection.
 */
using System;

namespace ВидеоКлиент.Imp.Hardware
{
    public interface IPin : IЛюбойКонтакт, IОбъектСОповещением, IОбъектВДереве, IОбъектСУровнемДоступа, IРасширенныйИсточникСигнала, IDisposable
    {
        PinЗаглушка создатьЗаглушку();
        IPins Pins { get; }
    }
}
