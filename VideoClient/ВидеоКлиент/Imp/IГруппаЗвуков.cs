/*
 * Declares an indexed, enumerable audio group with a reader-writer lock and player and live
 * counterparts.
 */
using System.Collections;
using vi;

namespace ВидеоКлиент.Imp
{
    public interface IГруппаЗвуков : IEnumerable
    {
        NamedReaderWriterLock SyncRoot { get; }
        IАудиоустройство this[int index] { get; }
        IГруппаЗвуков ОбъектВПлеере { get; }
        IГруппаЗвуков ОбъектВРеале { get; }
    }
}
