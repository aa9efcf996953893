/*
 * Declares an enumerable of tunneled servers guarded by a named reader-writer lock.
 */
using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.Imp
{
    public interface ITunneledServers : IEnumerable<TunneledServer>
    {
        NamedReaderWriterLock SyncRoot { get; }
    }
}
