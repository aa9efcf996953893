/*
 * Tells whether any volume on one physical disk, chosen by its Windows disk number, has a file
 * system whose name starts with a given string. checkFileSystemIs walks the volumes with
 * FindFirstVolume and FindNextVolume. processVolume opens each volume and asks for its disk
 * extents. checkVolume compares an extent's disk number with the stored one and then reads the
 * file system name with GetVolumeInformation. Volumes that cannot be opened or queried count as
 * not matching.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public class VolumeInfoHelper
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private static readonly IntPtr INVALID_HANDLE = new IntPtr(-1);
        private const int IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS = 0x00560000;
        private const int NO_ERROR = 0;
        private const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// Physical disk number, as reported in DISK_EXTENT.DiskNumber, that a volume must lie on
        /// to count.
        /// </summary>
        private uint diskNumber;

        public struct DISK_EXTENT
        {
            public UInt32 DiskNumber;
            public Int64 StartingOffset;
            public Int64 ExtentLength;
        }

        /// <summary>
        /// Managed copy of the native result with room for four extents inline. With sequential
        /// layout Marshal.SizeOf gives 104 bytes: the 4-byte count, 4 bytes of padding, then four
        /// 24-byte extents.
        /// </summary>
        public struct VOLUME_DISK_EXTENTS
        {
            public int NumberOfDiskExtents;
            public DISK_EXTENT Extents0;
            public DISK_EXTENT Extents1;
            public DISK_EXTENT Extents2;
            public DISK_EXTENT Extents3;
        }

        [DllImport("Kernel32.dll")]
        private static extern Int32 GetLastError();

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr FindFirstVolume([Out] StringBuilder volumeName, [In] int bufSize);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool FindNextVolume([In] IntPtr enumHandle, [Out] StringBuilder volumeName, [In] int bufSize);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool FindVolumeClose([In] IntPtr enumHandle);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFile(string lpFileName,
            uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool DeviceIoControl(IntPtr hDevice, int dwIoControlCode,
            IntPtr lpInBuffer, int nInBufferSize,
            IntPtr lpOutBuffer, int nOutBufferSize,
            out int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation(string lpRootPathName, [Out] StringBuilder lpVolumeNameBuffer,
        int nVolumeNameSize, out int lpVolumeSerialNumber, out int lpMaximumComponentLength, out int lpFileSystemFlags,
        [Out] StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize);


        public VolumeInfoHelper(uint diskNumber)
        {
            this.diskNumber = diskNumber;
        }

        /// <summary>
        /// Keeps checking the remaining volumes after a match and returns true if any volume
        /// matched. It throws an IOException only when enumeration cannot start. The comparison is
        /// case-insensitive and by prefix, so "fat" also matches "FAT32".
        /// </summary>
        public bool checkFileSystemIs(string fileSystemName)
        {
            bool ok = false;
            StringBuilder volumeName = new StringBuilder(1024);
            IntPtr enumHandle = FindFirstVolume(volumeName, volumeName.Capacity);
            if (enumHandle == INVALID_HANDLE)
                throw new System.IO.IOException("Ошибка просмотра томов.");
            do
            {
                if (processVolume(volumeName, fileSystemName))
                    ok = true;
            } while (FindNextVolume(enumHandle, volumeName, volumeName.Capacity));
            // Reached once FindNextVolume reports no more volumes or fails.
            FindVolumeClose(enumHandle);
            return ok;
        }

        private bool processVolume(StringBuilder volumeName, string fileSystemName)
        {
            bool ok = false;
            fileSystemName = fileSystemName.ToUpper();
            // Volume names from FindFirstVolume end in a backslash. It is removed here because
            // CreateFile opens the volume device itself only without it. checkVolume still gets
            // the name with the backslash, which GetVolumeInformation needs as a root path.
            IntPtr hVolume = CreateFile(volumeName.ToString().TrimEnd(new char[] { '\\' }), GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            if (hVolume == INVALID_HANDLE)
                return false;

            int outBufferSize = Marshal.SizeOf(typeof(VOLUME_DISK_EXTENTS));
            IntPtr outBuffer = Marshal.AllocHGlobal(outBufferSize);
            int bytesReturned;

            // A volume spread over more than four extents does not fit this buffer, so the call
            // does not succeed and the volume counts as not matching. At least the 4-byte count
            // must come back before the structure is read.
            if (DeviceIoControl(hVolume, IOCTL_VOLUME_GET_VOLUME_DISK_EXTENTS,
                    IntPtr.Zero, 0, outBuffer, outBufferSize,
                    out bytesReturned, IntPtr.Zero)
                && bytesReturned >= Marshal.SizeOf(typeof(Int32)))
            {
                VOLUME_DISK_EXTENTS VDE = (VOLUME_DISK_EXTENTS)Marshal.PtrToStructure(outBuffer, typeof(VOLUME_DISK_EXTENTS));
                // Only the first four extents have fields. The volume matches as soon as one of
                // them lies on the wanted disk with the wanted file system.
                for (int i = 0; i < VDE.NumberOfDiskExtents; i++)
                {
                    if (i == 0)
                    {
                        ok = checkVolume(VDE.Extents0, volumeName.ToString(), fileSystemName);
                    }
                    else if (i == 1)
                        ok = checkVolume(VDE.Extents1, volumeName.ToString(), fileSystemName);
                    else if (i == 2)
                        ok = checkVolume(VDE.Extents2, volumeName.ToString(), fileSystemName);
                    else if (i == 3)
                        ok = checkVolume(VDE.Extents3, volumeName.ToString(), fileSystemName);
                    if (ok)
                        break;
                }
            }
            // The buffer and the handle are both released before returning, whether or not the
            // extents were read.
            Marshal.FreeHGlobal(outBuffer);
            CloseHandle(hVolume);
            return ok;
        }

        private bool checkVolume(DISK_EXTENT diskExtent, string volumeName, string fileSystemName)
        {
            // Extents on other disks are rejected before any file system query.
            if (diskExtent.DiskNumber == diskNumber)
            {
                int p1;
                StringBuilder lpVolumeNameBuffer = new StringBuilder(1024);
                // Only the file system name buffer is requested. The label buffer is null with
                // size 0, and the serial number, component length and flags all land in one
                // discarded variable.
                if (!GetVolumeInformation(volumeName, null, 0, out p1, out p1, out p1, lpVolumeNameBuffer,
                    lpVolumeNameBuffer.Capacity))
                    return false;
                // For example, "ntfs" was upper-cased to "NTFS" in processVolume and matches a
                // reported "NTFS".
                return lpVolumeNameBuffer.ToString().ToUpper().StartsWith(fileSystemName);
            }
            return false;
        }
    }
}
