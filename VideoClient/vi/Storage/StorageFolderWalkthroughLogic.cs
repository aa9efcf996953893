/*
 * Builds storage indexes for a folder tree of year, month and day subfolders that hold segment
 * files. ProcessStorageFolder nests Process and EnumerateSubFolder three levels deep, consulting a
 * DateChecker at each level. At each level, Process first tries a saved index and only scans the
 * disk when none can be read. A level that yields nothing is offered for deletion. Each level
 * scanned from disk saves a new index through the file-system service. The cancellation token is
 * checked between steps, and a cancelled walk returns null without saving or deleting.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using commonUtils;
using Domination.Net;
using NLog;

namespace vi.Storage
{
    public class StorageFolderWalkthroughLogic
    {
        static readonly Logger nlog = LogManager.GetCurrentClassLogger();

        readonly ILogSystem logSystem;
        readonly DateChecker checker;
        readonly IFileSystemService fileSystem;
        readonly CancellationToken cancellationToken;

        public StorageFolderWalkthroughLogic(ILogSystem logSystem, DateChecker checker, IFileSystemService fileSystem, CancellationToken cancellationToken)
        {
            this.logSystem = logSystem;
            this.checker = checker;
            this.fileSystem = fileSystem;
            this.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Handles a flat folder with no date levels. New segments are appended to the index passed
        /// in, or to a new one if it is null. If there are no files, the index is left as it was.
        /// </summary>
        public void ProcessSingleFolder(PathString path, ref StorageIndex index)
        {
            if (index == null)
            {
                index = new StorageIndex(path);
            }

            var filesNode = this.EnumerateFiles(path);
            if (filesNode == null)
            {
                return;
            }

            foreach (var segment in filesNode.Segments)
            {
                index.Root.AddSegment(segment);
            }
        }

        public void ProcessStorageFolder(PathString path, ref StorageIndex index)
        {
            // The caller's index is used for the root. Each inner level starts with a null index,
            // so it first tries to read its own saved index.
            this.Process(path, ref index, storagePath =>
                EnumerateSubFolder(storagePath, checker.CheckYear, year =>
                {
                    StorageIndex yearIndex = null;
                    return Process(year, ref yearIndex, yearPath =>
                        EnumerateSubFolder(yearPath, checker.CheckMonth, month =>
                        {
                            StorageIndex monthIndex = null;
                            return Process(month, ref monthIndex, monthPath =>
                                EnumerateSubFolder(monthPath, checker.CheckDay, day =>
                                {
                                    StorageIndex dayIndex = null;
                                    return Process(day, ref dayIndex, EnumerateFiles);
                                }));
                        }));
                }));
            // If the walk produced nothing or was cancelled, an empty index is created, so callers
            // never get null back.
            if (index == null)
            {
                index = new StorageIndex(path);
            }
        }

        /// <summary>
        /// Returns the folder's node from a saved index or from a fresh scan, or null on
        /// cancellation or when nothing was found. When the index was null, it is filled with the
        /// node's index.
        /// </summary>
        StorageIndex.Node Process(PathString path, ref StorageIndex index, Func<PathString, StorageIndex.Node> enumerateFunc)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            if (index == null)
            {
                index = ReadIndex(path);
            }

            // A readable saved index is taken as is, and that subtree is not scanned again.
            var node = index?.Root ?? enumerateFunc(path);

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            if (index == null && node != null)
            {
                index = node.StorageIndex;
            }

            // Directory.Delete without the recursive flag only removes an empty folder. For a
            // non-empty folder the failure is just logged.
            if (node == null)
            {
                TryDelete(path);
            }

            return node;
        }

        StorageIndex.Node EnumerateSubFolder(PathString path, Func<int, bool> check, Func<PathString, StorageIndex.Node> nestedReading)
        {
            string[] directories;
            Stopwatch watch;

            try
            {
                watch = Stopwatch.StartNew();
                directories = this.fileSystem.GetDirectories(path.ToString());
                watch.Stop();
            }
            catch (Exception e)
            {
                var message = $"Не удалось прочитать папку \"{path}\" : {e.Message}";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null));
                return null;
            }

            // Sorting means children are added and checked in name order.
            Array.Sort(directories);

            var node = new StorageIndex.Node(path, Enumerable.Empty<StorageSegmentFilesInfo>(), null);
            foreach (var directory in directories)
            {
                int value;
                // Only names that parse as an integer are checked. Names that do not parse are
                // walked without filtering.
                if (int.TryParse(directory, out value) && !check(value))
                {
                    continue;
                }

                var nested = nestedReading(new PathString(directory));
                if (nested != null)
                {
                    node.AddChild(nested);
                }
            }

            // A folder with no usable child returns null, so its parent drops it and Process tries
            // to delete it.
            if (!node.HasChildren)
                return null;

            // A cancelled walk may have missed subfolders, so its index is not saved.
            if (cancellationToken.IsCancellationRequested)
                return null;

            SaveIndex(node.CreateIndex());

            return node;
        }

        /// <summary>
        /// Lists files matching "*_" and builds segment info with the size of the index file and of
        /// its data file. The segments are ordered by TimeIndex. No segments means null; otherwise
        /// the folder's index is saved.
        /// </summary>
        StorageIndex.Node EnumerateFiles(PathString path)
        {
            // A file that fails is logged and skipped, so one bad name does not abort the folder.
            // A size can still be null when GetFileSize fails.
            System.Func<string, StorageSegmentFilesInfo> extractInfo = file =>
            {
                try
                {
                    var indexFile = new Clients.StorageIndexFileName(file);
                    return new StorageSegmentFilesInfo(
                        indexFile,
                        fileSystem.GetFileSize(indexFile.ToString()),
                        fileSystem.GetFileSize(indexFile.GetDataFileName().ToString()));
                }
                catch (Exception e)
                {
                    logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме, null));
                }

                return null;
            };

            string[] files;
            Stopwatch watch;

            try
            {
                watch = Stopwatch.StartNew();
                files = this.fileSystem.GetFiles(path.ToString(), "*_");
                watch.Stop();
            }
            catch (Exception e)
            {
                var message = $"Не удалось прочитать файлы в папке \"{path}\" : {e.Message}";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null));
                return null;
            }

            watch = Stopwatch.StartNew();
            var segments = files
                .Select(extractInfo)
                .Where(item => item != null)
                .OrderBy(item => item.IndexFile.TimeIndex)
                .ToList();
            watch.Stop();

            if (!segments.Any())
                return null;

            var node = new StorageIndex.Node(path, segments, null);
            SaveIndex(node.CreateIndex());

            return node;
        }

        /// <summary>
        /// Any exception is logged and null is returned, which makes Process fall back to scanning
        /// the disk.
        /// </summary>
        StorageIndex ReadIndex(PathString path)
        {
            try
            {
                var watch = Stopwatch.StartNew();
                var result = StorageIndex.Read(path, fileSystem, cancellationToken);
                watch.Stop();
                return result;
            }
            catch (Exception e)
            {
                var message = $"Ошибка чтения индекса папки {path} : {e.Message}";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null));
            }

            return null;
        }

        /// <summary>
        /// A failed save is only logged, and the node is still returned to the walk.
        /// </summary>
        void SaveIndex(StorageIndex index)
        {
            try
            {
                var watch = Stopwatch.StartNew();
                index.Save(fileSystem);
                watch.Stop();
            }
            catch (Exception e)
            {
                var message = $"Не удалось сохранить индекс для папки \"{index.Path}\" : {e.Message}";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null));
            }
        }

        void TryDelete(PathString path)
        {
            try
            {
                System.IO.Directory.Delete(path.ToString());
            }
            catch (Exception e)
            {
                var message = $"Не удалось удалить пустую папку \"{path}\" : {e.Message}";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null));
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when STORAGEINDEXLOG is defined.
        /// </summary>
        [Conditional("STORAGEINDEXLOG")]
        void Log(string msg)
        {
            nlog.Debug(msg);
        }
    }

    /// <summary>
    /// Keeps the year and month last accepted, so checks must run year, then month, then day, as
    /// the nested walk does.
    /// </summary>
    public class DateChecker
    {
        readonly DateTime minimumTime;
        /// <summary>
        /// Starting at 1 keeps the DateTime constructors valid even before any year or month has
        /// been accepted.
        /// </summary>
        int currentYear = 1;
        int currentMonth = 1;

        public DateChecker(DateTime startTime)
        {
            this.minimumTime = startTime;
        }

        /// <summary>
        /// Years below the minimum's year fail. A passing year is stored for the month and day
        /// checks.
        /// </summary>
        public bool CheckYear(int year)
        {
            if (year < this.minimumTime.Year)
            {
                return false;
            }

            this.currentYear = year;
            return true;
        }

        /// <summary>
        /// Example with a minimum of day 10 of month 5: month 4 ends at month 5 day 1, which is not
        /// after the minimum, so it fails. Month 5 ends in month 6, so it passes.
        /// </summary>
        public bool CheckMonth(int month)
        {
            // A month passes only if it ends after the minimum time.
            var time = new DateTime(this.currentYear, month, 1);
            if (time.AddMonths(1) <= this.minimumTime)
            {
                return false;
            }

            this.currentMonth = month;
            return true;
        }

        public bool CheckDay(int day)
        {
            // An impossible value, such as day 31 in a 30-day month, makes this constructor throw,
            // and EnumerateSubFolder does not catch it.
            var time = new DateTime(this.currentYear, this.currentMonth, day);

            // A day passes only if it ends after the minimum time.
            return time.AddDays(1) > this.minimumTime;
        }
    }
}
