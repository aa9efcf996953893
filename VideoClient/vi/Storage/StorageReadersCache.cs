/*
 * Lends FolderStorageReader instances per path and takes them back for reuse. Acquire removes a
 * cached reader, so while an accessor is out no other caller can get that same reader. If none is
 * cached, Acquire builds a new one. Disposing the accessor returns the reader with a fresh
 * timestamp. Each timer tick destroys readers left unused for over a minute, and disposing the
 * cache detaches the timer and destroys all cached readers.
 */
namespace vi.Storage
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Clients;
    using Domination.Net;
    using NLog;

    public class StorageReadersCache
    {
        /// <summary>
        /// Each accessor should be disposed exactly once, since each Dispose puts its reader back
        /// into the cache.
        /// </summary>
        public class StorageReaderAccessor : IStorageReaderAccessor, IDisposable
        {
            public StorageReaderAccessor(PathString path, FolderStorageReader reader, StorageReadersCache cache)
            {
                this.path = path;
                this.cache = cache;
                Reader = reader;
            }

            public FolderStorageReader Reader { get; private set; }

            public void Dispose()
            {
                // Returning the accessor puts the reader back, stamped with the current time. If
                // an entry for the same path is already cached, TryAdd keeps that entry and this
                // reader is destroyed.
                if(!cache.cache.TryAdd(path, new CacheItem {Reader = Reader, TimeStamp = DateTime.Now}))
                    Reader.Destroy();
            }

            private readonly PathString path;
            private readonly StorageReadersCache cache;
        }

        public StorageReadersCache(IStorageFolderManager storageFolderManager, IТаймер timer, ILogSystem logSystem)
        {
            this.timer = timer;
            this.logSystem = logSystem;
            cache = new ConcurrentDictionary<PathString, CacheItem>();
            timer.Tick += OnTick;
        }

        /// <summary>
        /// Works on a snapshot so the dictionary can change during the loop. Duration makes the age
        /// absolute, so a clock moved backwards also counts. TryRemove fails when Acquire took the
        /// item first, and then the reader is left alone.
        /// </summary>
        private void OnTick(object sender, EventArgs eventArgs)
        {
            DateTime now = DateTime.Now;
            foreach(var cacheItem in cache.ToArray())
            {
                if(now.Subtract(cacheItem.Value.TimeStamp).Duration() > Timeout)
                {
                    CacheItem removed;
                    if(cache.TryRemove(cacheItem.Key, out removed))
                        removed.Reader.Destroy();
                }
            }
        }

        /// <summary>
        /// Readers lent out at this point are not destroyed here. When returned, they are added
        /// back to the emptied cache.
        /// </summary>
        public void Dispose()
        {
            timer.Tick -= OnTick;
            foreach(var cacheItem in cache.Values)
                cacheItem.Reader.Destroy();
            cache.Clear();
        }

        /// <summary>
        /// A hit hands back the cached reader and ignores storageFolder; only a miss uses
        /// storageFolder to build a new reader for the path.
        /// </summary>
        public IStorageReaderAccessor Acquire(PathString path, IStorageFolder storageFolder)
        {
            CacheItem cacheItem;
            if(cache.TryRemove(path, out cacheItem))
            {
                Log("Used from cache " + path + " " + ((IStorageFolder)cacheItem.Reader.storageFolder).Folder.ToString());
                return new StorageReaderAccessor(path, cacheItem.Reader, this);
            }
            Log("FolderStorageReader create " + path + " " + storageFolder.Folder.ToString());
            FolderStorageReader folderStorageReader = new FolderStorageReader(path, storageFolder, logSystem);
            return new StorageReaderAccessor(path, folderStorageReader, this);
        }

        [Conditional("STORAGEREADERSCACHE")]
        private void Log(string msg)
        {
            nlog.Debug(msg);
        }

        private class CacheItem
        {
            public DateTime TimeStamp;
            public FolderStorageReader Reader;
        }

        private readonly IТаймер timer;
        private readonly ILogSystem logSystem;
        private readonly ConcurrentDictionary<PathString, CacheItem> cache;

        /// <summary>
        /// One minute; older cache entries are destroyed on the next timer tick.
        /// </summary>
        private static readonly TimeSpan Timeout = new TimeSpan(0, 1, 0);
        private static readonly Logger nlog = LogManager.GetCurrentClassLogger();
    }
}
