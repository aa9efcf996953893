/*
 * Declares an enumerable of video inputs with an indexer and a reader-writer lock.
 */
using System.Collections;
using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.Imp
{
    public interface IГруппаКамер : IEnumerable<IВидеовход>
    {
        NamedReaderWriterLock SyncRoot { get; }
        IВидеовход this[int index] { get; }
    }
}
