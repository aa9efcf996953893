/*
 * Walks a storage folder's segments with a visitor. A walkthrough logic, built from a date check
 * on the start time, a file system wrapper and a cancellation token, fills the index. Each segment
 * of the index root is then passed to the callback in order until it returns false.
 */
namespace Clients
{
    using System;
    using System.Threading;

    using Domination.Net;

    using vi;
    using vi.Storage;

    public class Ext3DriveStorageReader : StorageReader
    {
        public const string YEAR_PATERN = "2???";
        #region ctor
        public Ext3DriveStorageReader(PathString path, IStorageFolder storageFolder, ILogSystem logSystem)
            : base(path, storageFolder, logSystem)
        {
            init();
        }
        #endregion

        #region static members

        public static void обходЗаписей(PathString path, Func<StorageSegmentFilesInfo, bool> действиеСзаписью, DateTime startTime, ILogSystem logSystem, StorageIndex index = null)
        {
            // A null callback returns at once, before any folder is read.
            if (действиеСзаписью == null)
                return;

            var cancellationTokenSource = new CancellationTokenSource();
            var storageParsingLogic = new StorageFolderWalkthroughLogic(logSystem, new DateChecker(startTime), new FileSystem(logSystem), cancellationTokenSource.Token);
            storageParsingLogic.ProcessStorageFolder(path, ref index);

            foreach (var item in index.Root.Segments)
            {
                if (действиеСзаписью(item) == false)
                    return;
            }
        }

        #endregion
    }
}
