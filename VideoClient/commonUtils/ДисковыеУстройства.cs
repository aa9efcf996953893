using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace commonUtils
{
	/// <summary>
	/// Disk devices of the machine: the physical disks and their logical disks (WMI), and drive
	/// letters given to a disk's partition or taken back (the volume manager's DOS device names).
	/// </summary>
	public static class ДисковыеУстройства
	{
		/// <summary>
		/// Win32_LogicalDisk.DriveType values.
		/// </summary>
		public enum DriveTypeEnum
		{
			Unknown = 0,
			NoRootDirectory = 1,
			Removable = 2,
			Fixed = 3,
			Network = 4,
			CDRom = 5,
			RAMDisk = 6
		}

		public class LogicalDiskInfo
		{
			/// <summary>
			/// The drive, e.g. "E:".
			/// </summary>
			public string Name { get; set; }
			public DriveTypeEnum DriveType { get; set; }
			public string FileSystem { get; set; }
		}

		private const uint DDD_RAW_TARGET_PATH = 0x00000001;
		private const uint DDD_REMOVE_DEFINITION = 0x00000002;
		private const uint DDD_EXACT_MATCH_ON_REMOVE = 0x00000004;

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool DefineDosDevice(uint flags, string deviceName, string targetPath);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint QueryDosDevice(string deviceName, StringBuilder targetPath, int max);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern uint GetLogicalDrives();

		/// <summary>
		/// Index and caption of each physical disk.
		/// </summary>
		public static IEnumerable<Tuple<uint, string>> получитьОписания()
		{
			var result = new List<Tuple<uint, string>>();
			using (var searcher = new ManagementObjectSearcher("SELECT Index, Caption FROM Win32_DiskDrive"))
			{
				foreach (ManagementObject disk in searcher.Get())
				{
					result.Add(Tuple.Create((uint)disk["Index"], (string)disk["Caption"]));
				}
			}
			return result;
		}

		/// <summary>
		/// The logical disks (LogicalDiskInfo) on the partitions of the physical disk with this index.
		/// </summary>
		public static ICollection получитьLogicalDisks(uint индексДиска)
		{
			var result = new ArrayList();
			string deviceId = @"\\.\PHYSICALDRIVE" + индексДиска;
			using (var partitions = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceId.Replace(@"\", @"\\") + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition"))
			{
				foreach (ManagementObject partition in partitions.Get())
				{
					using (var disks = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"] + "'} WHERE AssocClass = Win32_LogicalDiskToPartition"))
					{
						foreach (ManagementObject disk in disks.Get())
						{
							result.Add(new LogicalDiskInfo
							{
								Name = (string)disk["Name"],
								DriveType = (DriveTypeEnum)Convert.ToInt32(disk["DriveType"]),
								FileSystem = (string)disk["FileSystem"] ?? string.Empty
							});
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The first drive letter from D: on that no drive uses.
		/// </summary>
		public static char найтиСвободнуюБукву()
		{
			uint занятые = GetLogicalDrives();
			if (занятые == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			for (char буква = 'D'; буква <= 'Z'; буква++)
			{
				if ((занятые & (1u << (буква - 'A'))) == 0)
					return буква;
			}
			throw new Exception("Нет свободной буквы диска.");
		}

		/// <summary>
		/// Gives the partition (numbered from 1) of the physical disk the drive letter.
		/// </summary>
		public static void mount(uint диск, int раздел, char буква, IntPtr окно)
		{
			string цель = @"\Device\Harddisk" + диск + @"\Partition" + раздел;
			if (!DefineDosDevice(DDD_RAW_TARGET_PATH, имяДиска(буква), цель))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		public static void unmount(char буква)
		{
			unmount(буква, IntPtr.Zero);
		}

		/// <summary>
		/// Takes the drive letter back from the device it names; a letter that names no device
		/// throws.
		/// </summary>
		public static void unmount(char буква, IntPtr окно)
		{
			string имя = имяДиска(буква);
			var цель = new StringBuilder(1024);
			if (QueryDosDevice(имя, цель, цель.Capacity) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			if (!DefineDosDevice(DDD_RAW_TARGET_PATH | DDD_REMOVE_DEFINITION | DDD_EXACT_MATCH_ON_REMOVE, имя, цель.ToString()))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		private static string имяДиска(char буква)
		{
			return char.ToUpper(буква) + ":";
		}
	}
}
