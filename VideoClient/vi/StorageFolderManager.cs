/*
 * Hands out one storage folder per path as a cached task, and starts those tasks one at a time
 * from a queue, so folder initialization never runs concurrently. Initializing a folder reads its
 * version and its index from disk, and builds the index when reading yields none. File add and
 * remove notifications are routed to the folder for the matching path. If that folder's task has
 * not finished, they are retried when it does; inside the folder they are queued until the index
 * exists, then replayed at the end of Init. Dispose cancels the shared token passed to each Init.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Clients;
using Domination.Net;
using NLog;
using vi.Storage;

namespace vi
{
    public class StorageFolderManager : IStorageFolderManager, IDisposable
    {
        private class StorageFolder : IStorageFolder
        {
            private static readonly Logger nlog = LogManager.GetCurrentClassLogger();

            private PathString path;
            private ILogSystem logSystem;
            private readonly IFileSystemService fileSystem;
            /// <summary>
            /// Changes that arrive while index is still null; Init drains them once an index
            /// exists, applying all additions before any removals.
            /// </summary>
            private readonly System.Collections.Concurrent.ConcurrentQueue<StorageSegmentFilesInfo> addList;
            private readonly System.Collections.Concurrent.ConcurrentQueue<StorageSegmentFilesInfo> removeList;

            private StorageIndex index;

            public PathString Folder { get { return path; } }

            public event Action<StorageIndexFileName, PathString> AddFile;
            public event Action<StorageIndexFileName, PathString> RemoveFile;

            public NamedReaderWriterLock SyncRoot { get; private set; }
            /// <summary>
            /// Stays 0 when the version file is missing, since FileNotFoundException is swallowed;
            /// the value is passed to StorageIndex.Build.
            /// </summary>
            public uint Version { get; private set; }

            public StorageFolder(PathString path, ILogSystem logSystem, IFileSystemService fileSystem)
            {
                this.path = path;
                this.logSystem = logSystem;
                this.fileSystem = fileSystem;
                
                this.SyncRoot = new NamedReaderWriterLock("StorageFolder " + path, false);
                this.addList = new System.Collections.Concurrent.ConcurrentQueue<StorageSegmentFilesInfo>();
                this.removeList = new System.Collections.Concurrent.ConcurrentQueue<StorageSegmentFilesInfo>();
            }

            public void Init(CancellationToken cancellationToken)
            {
                try
                {
                    Version = StorageReader.ReadVersion(path);
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (Exception ex)
                {
                    var msg = "Ошибка чтения версии хранилища \"" + path + "\": " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                }

                try
                {
                    index = StorageIndex.Read(path, fileSystem, cancellationToken);
                }
                catch (Exception ex)
                {
                    var msg = "Ошибка чтения индекса папки \"" + path + "\": " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                }

                try
                {
                    // Building is tried only when reading left index null, for example after a
                    // logged read failure.
                    if (index == null)
                    {
                        index = StorageIndex.Build(path, Version, fileSystem, logSystem, cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    var msg = "Ошибка построения индекса папки \"" + path + "\": " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                }

                // If reading and building both fail, the queues are kept, Segments stays empty and
                // later changes keep being queued.
                if (index == null)
                    return;

                // применяем пропущенные при индексировании изменения
                StorageSegmentFilesInfo info;
                // Replayed changes go through addFile and removeFile, which now see the index and
                // also raise the events.
                while (addList.TryDequeue(out info))
                    this.addFile(info);
                while (removeList.TryDequeue(out info))
                    this.removeFile(info);
            }

            /// <summary>
            /// Calls to these two methods are compiled away unless LOCALSERVERLOG or
            /// STORAGEINDEXLOG is defined.
            /// </summary>
            [Conditional("LOCALSERVERLOG")]
            void log(string msg)
            {
                nlog.Debug("[" + path + "] " + msg);
            }

            [Conditional("STORAGEINDEXLOG")]
            void LogIndex(string msg)
            {
                nlog.Debug("[" + path + "] " + msg);
            }

            public IEnumerable<StorageSegmentFilesInfo> Segments
            {
                get { return index?.Root.Segments ?? Enumerable.Empty<StorageSegmentFilesInfo>(); }
            }

            public StorageSegmentFilesInfo FindTheEarliestSegment()
            {
                return index?.FindTheEarliestSegment();
            }

            internal void addFile(StorageSegmentFilesInfo segment)
            {
                if (index == null)
                    addList.Enqueue(segment);
                else
                {
                    try
                    {
                        index.Add(segment, fileSystem);
                    }
                    catch (Exception ex)
                    {
                        var msg = string.Format("Ошибка добавления информации о сегменте \"{0}\" в индекс : {1}", segment, ex.Message);
                        logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                    // The event is raised even when index.Add failed, but not while the change is
                    // only queued.
                    if (AddFile != null)
                        AddFile(segment.IndexFile, path);
                }
            }

            internal void removeFile(StorageSegmentFilesInfo filesInfo)
            {
                if (index == null)
                    removeList.Enqueue(filesInfo);
                else
                {
                    try
                    {
                        index.Remove(filesInfo, fileSystem);
                    }
                    catch (Exception ex)
                    {
                        var msg = string.Format("Ошибка удаления информации о сегменте \"{0}\" из индекса : {1}", filesInfo, ex.Message);
                        logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                    }
                    if (RemoveFile != null)
                           RemoveFile(filesInfo.IndexFile, path);
                }
            }
        }

        /// <summary>
        /// One token for all folders; it is passed into Init and checked again after it, so
        /// cancelling makes a finished task throw OperationCanceledException instead of returning
        /// its folder.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        private readonly ILogSystem logSystem;
        /// <summary>
        /// One task per path, kept until Reset; repeated Acquire calls for the same path share it.
        /// </summary>
        private readonly Dictionary<PathString, Task<IStorageFolder>> folders;

        readonly Queue<Task<IStorageFolder>> foldersTasks;
        readonly NamedObject foldersTasks_SyncRoot;
        /// <summary>
        /// True while a dequeued task runs; guarded together with foldersTasks by
        /// foldersTasks_SyncRoot.
        /// </summary>
        bool isFolderInitProgress;

        public IFileSystemService FileSystem { get; }

        private readonly NamedReaderWriterLock SyncRoot;

        public StorageFolderManager(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
            this.folders = new Dictionary<PathString, Task<IStorageFolder>>();

            this.foldersTasks = new Queue<Task<IStorageFolder>>();
            this.foldersTasks_SyncRoot = new NamedObject("StorageFolderManager.foldersTasks_SyncRoot");
            
            this.SyncRoot = new NamedReaderWriterLock("StorageFolderManager.SyncRoot", false);

            this.FileSystem = new FileSystem(logSystem);
        }

        public Task<IStorageFolder> Acquire(PathString path)
        {
            Task<IStorageFolder> task;

            using (var upgradeableReadLock = UpgradeableReadLock.Lock(SyncRoot))
            {
                if (folders.TryGetValue(path, out task))
                    return task;

                // The task is created unstarted so that only CheckFoldersTasks starts it, in queue
                // order.
                task = new Task<IStorageFolder>(() =>
                    {
                        var folder = new StorageFolder(path, logSystem, FileSystem);
                        folder.Init(cancellation.Token);
                        cancellation.Token.ThrowIfCancellationRequested();
                        return folder;
                    });

                // folders.Add throws on a duplicate path, so the lookup and the add must stay
                // under this one lock.
                using (upgradeableReadLock.UpgradeToWrite())
                {
                    folders.Add(path, task);
                }
            }

            // Enqueueing happens after SyncRoot is released; the queue has its own lock.
            using (TimedLock.Lock(foldersTasks_SyncRoot))
            {
                foldersTasks.Enqueue(task);
                CheckFoldersTasks();
            }
           
            
            return task;
        }

        /// <summary>
        /// Must be called while holding foldersTasks_SyncRoot. The continuation runs whether the
        /// task succeeded, faulted or was cancelled, so one failed folder does not stall the queue.
        /// </summary>
        void CheckFoldersTasks()
        {
            if (foldersTasks.Count == 0 || isFolderInitProgress)
                return;

            isFolderInitProgress = true;

            var task = foldersTasks.Dequeue();
            task.ContinueWith(t =>
            {
                using (TimedLock.Lock(foldersTasks_SyncRoot))
                {
                    isFolderInitProgress = false;
                    CheckFoldersTasks();
                }
            });
            task.Start();
        }

        /// <summary>
        /// Only forgets the cached task: a running or queued task still completes, and callers
        /// holding the old folder keep it; the next Acquire creates a new one.
        /// </summary>
        public void Reset(PathString path)
        {
            using (WriteLock.Lock(SyncRoot))
            {
                folders.Remove(path);
            }
        }

        public void AddFile(StorageSegmentFilesInfo filesInfo, PathString storagePath)
        {
            using (ReadLock.Lock(SyncRoot))
            {
                foreach (var pair in folders.Where(p => storagePath == p.Key))
                {
                    var task = pair.Value;
                    // An unfinished task gets a continuation that calls AddFile again, which looks
                    // the path up afresh, so after a Reset the change goes to the newly cached
                    // task or nowhere.
                    if (task.IsCompleted == false)
                    {
                        task.ContinueWith(t => AddFile(filesInfo, storagePath));
                    }
                    else
                    {
                        (task.Result as StorageFolder)?.addFile(filesInfo);
                    }
                }
            }
        }

        public void RemoveFile(StorageSegmentFilesInfo filesInfo, PathString storagePath)
        {
            using (ReadLock.Lock(SyncRoot))
            {
                foreach (var pair in folders.Where(p => storagePath == p.Key))
                {
                    var task = pair.Value;
                    // Same deferral as in AddFile, applied to removals.
                    if (task.IsCompleted == false)
                    {
                        task.ContinueWith(t => RemoveFile(filesInfo, storagePath));
                    }
                    else
                    {
                        (task.Result as StorageFolder)?.removeFile(filesInfo);
                    }
                }
            }
        }

        public void Dispose()
        {
            // Cancels the shared token only; cached tasks stay in folders, and queued tasks still
            // run and then throw after their Init.
            cancellation.Cancel();
        }
    }
}
