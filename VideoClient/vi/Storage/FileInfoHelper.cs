/*
 * Computes how much disk space a file takes. For a network path it uses the plain file length. For
 * a local path it asks the Win32 API for the compressed size and rounds it up to whole clusters of
 * the file's volume. The cluster size of each drive root is cached, so GetDiskFreeSpace is queried
 * once per root. GetFileSize catches any failure, counts it in Errors, logs it and returns null.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using commonUtils;

namespace vi.Storage
{
    public class FileInfoHelper
    {
        readonly ILogSystem logSystem;
        /// <summary>
        /// GetCompressedFileSize signals failure by returning this value as the low part of the
        /// size.
        /// </summary>
        const uint INVALID_FILE_SIZE = 0xFFFFFFFF;

        [DllImport("Kernel32.dll")]
        static extern uint GetCompressedFileSize(string lpFileName, ref uint lpFileSizeHigh);

        [DllImport("Kernel32.dll")]
        public static extern bool GetDiskFreeSpace(string lpRootPathName, out uint lpSectorsPerCluster,
            out uint lpBytesPerSector, out uint lpNumberOfFreeClusters, out uint lpTotalNumberOfClusters);

        /// <summary>
        /// Keyed by the lower-cased path root, for example "c:\", with the value in bytes per
        /// cluster.
        /// </summary>
        readonly ConcurrentDictionary<string, long> bytesPerClusterInfo = new ConcurrentDictionary<string, long>();

        public int Errors { get; private set; }

        public FileInfoHelper(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
        }

        public long GetCompressedFileSize(string fileName)
        {
            // Lower-casing makes "C:\" and "c:\" share one cache entry.
            var root = System.IO.Path.GetPathRoot(fileName)?.ToLowerInvariant();

            if (root == null)
                throw new Exception("Не могу определить размер файла \"" + fileName + "\" : не могу определить букву диска.");

            uint sectorsPerCluster;
            uint bytesPerSector;
            if (!bytesPerClusterInfo.TryGetValue(root, out var bytesPerCluster))
            {
                GetDiskFreeSpace(root, out sectorsPerCluster, out bytesPerSector, out _, out _);
                // The cluster size is sectors times bytes per sector, for example 8 × 512 = 4096.
                bytesPerCluster = sectorsPerCluster * bytesPerSector;

                bytesPerClusterInfo.TryAdd(root, bytesPerCluster);
            }

            // This variable is reused to receive the high 32 bits of the file size, so it must
            // start at zero.
            sectorsPerCluster = 0;
            var fileSize = GetCompressedFileSize(fileName, ref sectorsPerCluster);
            if (fileSize == INVALID_FILE_SIZE)
                throw new Exception("Не могу определить размер файла \"" + fileName + "\" : " + СистемныеСервисы.получитьСообщениеОбОшибке(СистемныеСервисы.GetLastError()));

            // The high and low parts are joined, then rounded up to whole clusters. For example,
            // 5000 bytes with 4096-byte clusters gives (5000 + 4095) / 4096 = 2 clusters, so 8192.
            // A cluster size of zero skips the rounding.
            var result = fileSize | ((long)sectorsPerCluster << 32);
            if (bytesPerCluster != 0)
                result = (result + bytesPerCluster - 1) / bytesPerCluster * bytesPerCluster;
            return result;
        }

        [DllImport("shlwapi.dll")]
        static extern bool PathIsNetworkPath(string pszPath);

        public static bool PathIsNetwork(string path)
        {
            return PathIsNetworkPath(path);
        }

        public long? GetFileSize(string fileName)
        {
            try
            {
                // A network path returns FileInfo.Length with no cluster rounding.
                return PathIsNetwork(fileName)
                    ? new System.IO.FileInfo(fileName).Length
                    : this.GetCompressedFileSize(fileName);
            }
            catch (Exception e)
            {
                // Errors counts every failure caught here and is never reset by this class.
                ++Errors;
                string message = "Ошибка вычисления размера файла \"" + fileName + "\" : " + e.Message;
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
            }

            return null;
        }
    }
}
