/*
 * Serves file operations for the storage code. Listing and existence checks go straight to
 * System.IO. Reading, writing and deleting a file go through GetAccess, which lets only one caller
 * hold a given path at a time. Held paths are kept in a dictionary guarded by a named
 * reader-writer lock, and waitEvent wakes callers that are waiting when a path is released.
 * GetFileSize returns the length for network paths or the cluster-rounded compressed size for
 * local ones, caching cluster sizes per root, and logs failures as null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using commonUtils;

namespace vi.Storage
{
    public class FileSystem : IFileSystemService
    {
        readonly ILogSystem logSystem;
        const uint INVALID_FILE_SIZE = 0xFFFFFFFF;

        [DllImport("Kernel32.dll")]
        static extern uint GetCompressedFileSize(string lpFileName, ref uint lpFileSizeHigh);

        [DllImport("Kernel32.dll")]
        public static extern bool GetDiskFreeSpace(string lpRootPathName, out uint lpSectorsPerCluster,
            out uint lpBytesPerSector, out uint lpNumberOfFreeClusters, out uint lpTotalNumberOfClusters);

        [DllImport("shlwapi.dll")]
        static extern bool PathIsNetworkPath(string pszPath);

        /// <summary>
        /// Starts set, so a first wait does not block. A caller that finds its path busy resets it,
        /// and every release sets it again.
        /// </summary>
        readonly ManualResetEventSlim waitEvent = new ManualResetEventSlim(true);
        readonly NamedReaderWriterLock requestsSyncRoot = new NamedReaderWriterLock("FileSystem.commandsSyncRoot");
        /// <summary>
        /// The keys are the paths currently held. The default string comparer is case-sensitive, so
        /// paths that differ only in case get separate entries.
        /// </summary>
        readonly Dictionary<string, bool> requests = new Dictionary<string, bool>();
        readonly ConcurrentDictionary<string, long> bytesPerCluster = new ConcurrentDictionary<string, long>();

        public FileSystem(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
        }

        public string[] GetFiles(string path, string pattern)
        {
            return Directory.GetFiles(path, pattern);
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public bool Exists(string filePath)
        {
            return File.Exists(filePath);
        }

        public string[] ReadLines(string filePath)
        {
            using (GetAccess(filePath))
            {
                return File.ReadAllLines(filePath);
            }
        }

        public void WriteAllLines(string filePath, IEnumerable<string> lines)
        {
            using (GetAccess(filePath))
            {
                File.WriteAllLines(filePath, lines);
            }
        }

        /// <summary>
        /// If the file is missing, the method returns without taking the lock or throwing.
        /// </summary>
        public void TryDeleteFile(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            using (GetAccess(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Each round takes an upgradeable read lock. If the path is free, the round upgrades to a
        /// write lock, records the path and breaks out. Otherwise it resets the event and waits up
        /// to 1 s for any release. Because any release wakes every waiter, rounds can be shorter
        /// than a second. After 300 rounds without success, a TimeoutException is thrown.
        /// </summary>
        IDisposable GetAccess(string filePath)
        {
            // Starts true and stays true while the path is found held, so running out of rounds
            // leads to the timeout.
            var wasAccess = true;

            const int spinRoundsCount = 300;
            const int spinMsTimeout = 1000;

            for (var i = 0; i < spinRoundsCount; i++)
            {
                using (var systemLock = UpgradeableReadLock.Lock(requestsSyncRoot))
                {
                    if (!requests.TryGetValue(filePath, out wasAccess))
                    {
                        using (systemLock.UpgradeToWrite())
                        {
                            requests.Add(filePath, true);
                            wasAccess = false;
                            break;
                        }
                    }

                    // The reset happens while the lock is still held. A release needs the write
                    // lock, so its Set cannot come between the check and this reset and be lost.
                    waitEvent.Reset();
                }
                waitEvent.Wait(spinMsTimeout);
            }

            if (wasAccess)
                throw new TimeoutException();

            // Disposing the wrapper removes the path and wakes waiters. Callers must dispose it
            // once, as the using blocks above do.
            return new DisposableWrapper<string>(filePath, record =>
            {
                using (WriteLock.Lock(requestsSyncRoot))
                {
                    requests.Remove(record);
                    waitEvent.Set();
                }
            });
        }

        public long? GetFileSize(string fileName)
        {
            try
            {
                return PathIsNetworkPath(fileName)
                    ? new System.IO.FileInfo(fileName).Length
                    : this.GetCompressedFileSize(fileName);
            }
            catch (Exception e)
            {
                string message = "Ошибка вычисления размера файла \"" + fileName + "\" : " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
            }

            return null;
        }

        /// <summary>
        /// Unlike FileInfoHelper, the root is not lower-cased, so "C:\" and "c:\" are cached
        /// separately.
        /// </summary>
        private long GetCompressedFileSize(string fileName)
        {
            long _bytesPerCluster;

            var root = Path.GetPathRoot(fileName);
            // A path with no root, such as a bare file name, throws here. GetFileSize catches it
            // and returns null.
            if (string.IsNullOrEmpty(root))
                throw new ArgumentException("value \"" + fileName + "\" is invalid", nameof(fileName));

            if (!bytesPerCluster.TryGetValue(root, out _bytesPerCluster))
            {
                uint sectorsPerCluster;
                uint bytesPerSector;
                GetDiskFreeSpace(root, out sectorsPerCluster, out bytesPerSector, out _, out _);
                _bytesPerCluster = sectorsPerCluster * bytesPerSector;

                // Concurrent callers for the same root compute the same value, so overwriting an
                // existing entry is harmless.
                bytesPerCluster.AddOrUpdate(root, _bytesPerCluster, (s, l) => _bytesPerCluster);
            }

            var highDWord = default(uint);
            var fileSize = GetCompressedFileSize(fileName, ref highDWord);
            if (fileSize == INVALID_FILE_SIZE)
                throw new Exception("Не могу определить размер файла \"" + fileName + "\" : " + СистемныеСервисы.получитьСообщениеОбОшибке(СистемныеСервисы.GetLastError()));

            // Example: a low part of 5000 and a high part of 0 give 5000, which rounds to 8192
            // with 4096-byte clusters.
            var result = fileSize | ((long)highDWord << 32);
            if (_bytesPerCluster != 0)
                result = (result + _bytesPerCluster - 1) / _bytesPerCluster * _bytesPerCluster;
            return result;
        }
    }
}
