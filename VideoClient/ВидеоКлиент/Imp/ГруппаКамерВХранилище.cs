/*
 * Keeps the cameras of a storage as a list that Заменить replaces wholesale under the write lock,
 * while the indexer, Count and enumeration read under the read lock. The indexer looks a camera up
 * by ПорядковыйНомер, not list position, and returns null when no camera has that number. If
 * several cameras share a number, Find returns the first.
 */
using System.Collections;
using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The cameras a storage holds records of (as its description lists them).
    /// </summary>
    public class ГруппаКамерВХранилище : IГруппаКамер
    {
        private readonly List<IВидеовход> камеры = new List<IВидеовход>();
        private readonly NamedReaderWriterLock syncRoot = new NamedReaderWriterLock("ГруппаКамерВХранилище.SyncRoot", false);

        public NamedReaderWriterLock SyncRoot
        {
            get { return syncRoot; }
        }

        public IВидеовход this[int index]
        {
            get
            {
                using (ReadLock.Lock(syncRoot))
                    return камеры.Find(к => к.ПорядковыйНомер == index);
            }
        }

        public int Count
        {
            get
            {
                using (ReadLock.Lock(syncRoot))
                    return камеры.Count;
            }
        }

        internal void Заменить(IEnumerable<IВидеовход> новые)
        {
            using (WriteLock.Lock(syncRoot))
            {
                камеры.Clear();
                камеры.AddRange(новые);
            }
        }

        public IEnumerator<IВидеовход> GetEnumerator()
        {
            // The enumerator walks a copy taken under the lock, so a later Заменить does not
            // affect a loop already running.
            using (ReadLock.Lock(syncRoot))
                return new List<IВидеовход>(камеры).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
