/*
 * Declares an indexed collection of pins with one inversion flag and an event for changes to it.
 */
using System.Collections;

namespace ВидеоКлиент.Imp.Hardware
{
    public interface IPins : IИсточникСигнала, IОбъектСУровнемДоступа, IОбъектВДереве, ICollection
    {
        IPin this[int index] { get; }
        bool Инверсия { get; }
        event СменаИнверсииHandler СменаИнверсии;
    }
}
