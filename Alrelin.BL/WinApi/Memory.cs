/*
 * Wraps Kernel32 calls to report a directory's free disk space, a file's size on disk and the free
 * physical memory. GetDirStatus classifies the free space from GetFreeSpace against two limits.
 * GetRealFileSize reads the drive's cluster size into a static field on its first successful call,
 * then rounds the compressed size up to whole clusters. Both of its failure paths throw, and the
 * message includes the system text for the last error code.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Alrelin.BL.WinApi
{
  public abstract class Memory
  {
    public enum DirSpaceStatus : int
    {
      Normal = 0,
      Warning = 1,
      Critical = 2
    }

    [DllImport("Kernel32.dll")]
    public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, ref ULARGE_INTEGER lpFreeBytesAvailable, ref ULARGE_INTEGER lpTotalNumberOfBytes, ref ULARGE_INTEGER lpTotalNumberOfFreeBytes);

    public static ulong GetFreeSpace(string directory)
    {
      // A missing directory is reported before the API call.
      if (!Directory.Exists(directory)) throw new ArgumentException("директория '" + directory + "' не существует");
      ULARGE_INTEGER bytesAvail, totalBytes, bytesAvail2;
      bytesAvail.LowPart = (ulong)0;
      bytesAvail.HighPart = (ulong)0;
      totalBytes.LowPart = (ulong)0;
      totalBytes.HighPart = (ulong)0;
      bytesAvail2.LowPart = (ulong)0;
      bytesAvail2.HighPart = (ulong)0;

      if (!GetDiskFreeSpaceEx(directory, ref bytesAvail, ref totalBytes, ref bytesAvail2))
      {
        // API failure surfaces as an exception instead of a zero value.
        throw new InvalidCastException("Ошибка при вызове функции GetDiskFreeSpaceEx");
      }

      // Only LowPart of the free bytes available to the caller is returned.
      return bytesAvail.LowPart;
    }

    [DllImport("Kernel32.dll")]
    public static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);

    /// <summary>
    /// For example, with warningSize 1000 and criticalSize 100, 5000 free bytes gives Normal, 500
    /// gives Warning and 100 gives Critical; a missing directory throws from GetFreeSpace instead
    /// of returning a status.
    /// </summary>
    public static DirSpaceStatus GetDirStatus(string dir, ulong warningSize, ulong criticalSize)
    {
      ulong s = GetFreeSpace(dir);
      // Thresholds are exclusive: free space equal to warningSize already counts as Warning.
      if (s > warningSize) return DirSpaceStatus.Normal;
      else if (s > criticalSize) return DirSpaceStatus.Warning;
      else return DirSpaceStatus.Critical;
    }

    /// <summary>
    /// Free physical memory is clamped to the uint range, so any amount above uint.MaxValue bytes
    /// is reported as exactly uint.MaxValue.
    /// </summary>
    public static uint GetAvailMemory()
    {
      MEMORYSTATUS ms = new MEMORYSTATUS();
      GlobalMemoryStatus(ref ms);
      return (uint)Math.Min(ms.dwAvailPhys.ToUInt64(), uint.MaxValue);
    }

    [DllImport("Kernel32.dll")]
    public static extern ulong GetCompressedFileSize(String lpFileName, ref ulong lpFileSizeHigh);

    [DllImport("Kernel32.dll")]
    public static extern bool GetDiskFreeSpace(string lpRootPathName, ref ulong lpSectorsPerCluster, ref ulong lpBytesPerSector, ref ulong lpNumberOfFreeClusters, ref ulong lpTotalNumberOfClusters);

    /// <summary>
    /// Zero means the cluster size has not been read yet. A failed read leaves it at zero, so the
    /// call throws and the next call tries the drive again.
    /// </summary>
    private static ulong _bytesPerCluster = 0;

    /// <summary>
    /// A returned low part equal to this all-ones value is treated as a failure, whatever the high
    /// part holds.
    /// </summary>
    private const uint INVALID_FILE_SIZE = uint.MaxValue;

    [DllImport("Kernel32.dll")]
    private static extern uint GetCompressedFileSize(String lpFileName, ref uint lpFileSizeHigh);

    public static long GetRealFileSize(string fileName)
    {
      // Cluster size is cached from the first file's drive and reused for every later file, even
      // on other drives.
      if (_bytesPerCluster == 0)
      {
        ulong sectorsPerCluster = 0;
        ulong bytesPerSector = 0, t1 = 0, t2 = 0;
        GetDiskFreeSpace(Path.GetPathRoot(fileName), ref sectorsPerCluster, ref bytesPerSector, ref t1, ref t2);
        _bytesPerCluster = sectorsPerCluster * bytesPerSector;
      }
      if (_bytesPerCluster == 0)
      {
        throw new Exception("Не удалось получить количество байт в кластере : " + получитьСообщениеОбОшибке(GetLastError()));
      }

      // Receives the high 32 bits of the size, which are shifted left and joined with the returned
      // low 32 bits to form the full 64-bit size.
      uint высота;
      высота = 0;
      uint t = GetCompressedFileSize(fileName, ref высота);
      if (t == INVALID_FILE_SIZE)
      {
        throw new Exception("Не могу определить размер файла \"" + fileName + "\" : " + получитьСообщениеОбОшибке(GetLastError()));
      }
      // Size on disk rounds up to whole clusters, e.g. 5000 bytes with 4096-byte clusters gives
      // 8192.
      long s = (((t | ((long)высота << 32)) + (long)_bytesPerCluster - 1) / (long)_bytesPerCluster) * (long)_bytesPerCluster;
      return s;
    }

    /// <summary>
    /// Returns an empty string when the system has no text for the code, so callers can always
    /// append the result to their message.
    /// </summary>
    private static string получитьСообщениеОбОшибке(uint кодОшибки)
    {
      const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
      const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
      const uint FORMAT_MESSAGE_FROM_STRING = 0x00000400;
      const uint FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
      const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
      const uint FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000;
      const uint FORMAT_MESSAGE_MAX_WIDTH_MASK = 0x000000FF;

      IntPtr lpMsgBuf = IntPtr.Zero;
      if (FormatMessage(FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS,
        IntPtr.Zero,
        кодОшибки,
        0x0400,
        ref lpMsgBuf,
        0,
        IntPtr.Zero) == 0)
      {
        return string.Empty;
      }

      string сообщение = Marshal.PtrToStringAnsi(lpMsgBuf);
      // With ALLOCATE_BUFFER the system allocates the text and it must be freed after copying.
      Marshal.FreeHGlobal(lpMsgBuf);

      return сообщение;
    }

    [DllImport("Kernel32.dll")]
    private static extern uint FormatMessage(uint dwFlags, IntPtr lpSource, uint dwMessageId, int dwLanguageId, ref IntPtr lpBuffer, uint nSize, IntPtr Arguments);

    [DllImport("Kernel32.dll")]
    private static extern uint GetLastError();
  }
}
