/*
 * Keeps a replaceable list of audio devices behind a reader-writer lock: Заменить swaps the whole
 * contents under the write lock, while the indexer, Count and enumeration take the read lock. The
 * indexer looks a device up by its ПорядковыйНомер, not its list position, and gives null when no
 * device has that number. Enumeration walks a copy made under the lock, so a later replacement
 * does not disturb a running loop.
 */
using System.Collections;
using System.Collections.Generic;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The audio inputs a storage holds records of; a storage is seen only in the archive, so the
    /// group is its own live and archive twin.
    /// </summary>
    public class ГруппаЗвуковВХранилище : IГруппаЗвуков
    {
        private readonly List<IАудиоустройство> звуки = new List<IАудиоустройство>();
        private readonly NamedReaderWriterLock syncRoot = new NamedReaderWriterLock("ГруппаЗвуковВХранилище.SyncRoot", false);

        public NamedReaderWriterLock SyncRoot
        {
            get { return syncRoot; }
        }

        public IАудиоустройство this[int index]
        {
            get
            {
                using (ReadLock.Lock(syncRoot))
                    return звуки.Find(з => з.ПорядковыйНомер == index);
            }
        }

        public int Count
        {
            get
            {
                using (ReadLock.Lock(syncRoot))
                    return звуки.Count;
            }
        }

        public IГруппаЗвуков ОбъектВПлеере
        {
            get { return this; }
        }

        public IГруппаЗвуков ОбъектВРеале
        {
            get { return this; }
        }

        /// <summary>
        /// Clear and AddRange run under one write lock, so a reader never sees the list emptied but
        /// not yet refilled.
        /// </summary>
        internal void Заменить(IEnumerable<IАудиоустройство> новые)
        {
            using (WriteLock.Lock(syncRoot))
            {
                звуки.Clear();
                звуки.AddRange(новые);
            }
        }

        public IEnumerator GetEnumerator()
        {
            using (ReadLock.Lock(syncRoot))
                return new List<IАудиоустройство>(звуки).GetEnumerator();
        }
    }
}
