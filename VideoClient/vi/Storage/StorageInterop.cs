/*
 * Binds the native storage library's exported functions and exposes them through IStorageInterop.
 * A factory picks one of two classes by process bitness. Both declare the same entry points and
 * forward each interface call unchanged: one loads storage.dll, the other storage_x64.dll. Callers
 * first create a native handle from a path, then pass that handle to every other call, including
 * the final destroy. Return codes and out-values come straight from native code with no checking
 * or translation here.
 */
using System;
using System.Runtime.InteropServices;
using packetParser;

namespace vi.Storage
{
	public static class StorageInteropFactory
	{
		/// <summary>
		/// The choice follows the running process, not the operating system: a 32-bit process on a
		/// 64-bit system gets the storage.dll binding. A library of the wrong bitness would fail to
		/// load.
		/// </summary>
		public static IStorageInterop Create()
		{
			if(Environment.Is64BitProcess)
				return new StorageInterop_x64();
			else
				return new StorageInterop_x86();
		}
	}

	/// <summary>
	/// Binding for 32-bit processes. No CharSet or calling convention is given, so the platform
	/// defaults apply and string marshaling comes from the MarshalAs attributes.
	/// </summary>
	public class StorageInterop_x86 : IStorageInterop
	{
		/// <summary>
		/// The path goes out as a UTF-16 string, and the ref handle lets native code write back the
		/// handle that all later calls take.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storageCreate")]
		private unsafe static extern int storageCreate([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr handle);

		[DllImport("storage.dll", EntryPoint = "storageDestroy")]
		private unsafe static extern int storageDestroy(IntPtr handle);

		/// <summary>
		/// The two names are marshaled differently: full_name as a UTF-16 string and filename as a
		/// single-byte ANSI string. Characters outside the ANSI code page cannot survive in
		/// filename.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storageAddSegmentToList")]
		private unsafe static extern int storageAddSegmentToList(IntPtr handle,
			[MarshalAs(UnmanagedType.LPWStr)] string full_name,
			[MarshalAs(UnmanagedType.LPStr)] string filename,
			int			version);

		[DllImport("storage.dll", EntryPoint = "storageRemoveSegmentFromList")]
		private unsafe static extern int storageRemoveSegmentFromList(IntPtr handle,
			[MarshalAs(UnmanagedType.LPWStr)] string full_name);

		/// <summary>
		/// The first overload passes a StorageFilter_32 structure by reference. The second passes a
		/// byte array by reference instead.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storagePlayerSetFilter")]
		private unsafe static extern void storagePlayerSetFilter(IntPtr handle, ref StorageFilter_32 filter);

		[DllImport("storage.dll", EntryPoint = "storagePlayerSetFilter2")]
		private unsafe static extern void storagePlayerSetFilter2(IntPtr handle, ref byte[] filter);

		[DllImport("storage.dll", EntryPoint = "storagePlayerSetDirection")]
		private unsafe static extern void storagePlayerSetDirection(IntPtr handle, sbyte direction);

		/// <summary>
		/// header is passed as a pointer to its elements. Through the ref arguments native code can
		/// return a buffer pointer, a stop flag and a time position in one call.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storagePlayerGetNewFrame")]
		private unsafe static extern int storagePlayerGetNewFrame(IntPtr handle, byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr);

		[DllImport("storage.dll", EntryPoint = "storagePlayerRewind")]
		private unsafe static extern uint storagePlayerRewind(IntPtr handle, int timepos);

		/// <summary>
		/// bufptr is the address of a caller-held pointer that native code can set, and size comes
		/// back by reference. The day list call also takes the index of the day to read.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storageGetDaysList")]
		private unsafe static extern int storageGetDaysList(IntPtr handle, byte** bufptr, ref int size);

		[DllImport("storage.dll", EntryPoint = "storageGetDayList")]
		private unsafe static extern int storageGetDayList(IntPtr handle, byte** bufptr, int day_index, ref int size);

		/// <summary>
		/// Takes raw pointers, so the caller must keep the header blocks and the datasize bytes of
		/// data fixed in memory for the duration of the call.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "storageWrite")]
		private unsafe static extern int storageWrite(IntPtr handle, int writer_index, byte* ph, byte* pih, int source, int time, int ms, byte* data, int datasize);

		/// <summary>
		/// The delegate is marshaled to a native function pointer, and the runtime does not keep it
		/// alive for native use. The caller must hold a reference to callback for as long as native
		/// code may invoke it.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "setFileCreatedCallback")]
		private unsafe static extern int setFileCreatedCallback(IntPtr handle, FileCreatedCallback callback);

		/// <summary>
		/// The settings structure is passed by reference, so native code reads it in place and can
		/// change it.
		/// </summary>
		[DllImport("storage.dll", EntryPoint = "changeSettings")]
		private unsafe static extern int changeSettings(IntPtr handle, ref StorageSettings settings);

		#region Members

		/// <summary>
		/// Explicit implementations are reachable only through IStorageInterop. The MarshalAs
		/// attributes here change nothing on this managed call; marshaling is set by the extern
		/// declarations above.
		/// </summary>
		int IStorageInterop.StorageCreate([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr handle)
		{
			return storageCreate(path, ref handle);
		}

		int IStorageInterop.StorageDestroy(IntPtr handle)
		{
			return storageDestroy(handle);
		}

		int IStorageInterop.StorageAddSegmentToList(IntPtr handle,
					[MarshalAs(UnmanagedType.LPWStr)] string full_name,
					[MarshalAs(UnmanagedType.LPStr)] string filename,
					int version)
		{
			return storageAddSegmentToList(handle, full_name, filename, version);
		}

		int IStorageInterop.StorageRemoveSegmentFromList(IntPtr handle,
					[MarshalAs(UnmanagedType.LPWStr)] string full_name)
		{
			return storageRemoveSegmentFromList(handle, full_name);
		}

		void IStorageInterop.StoragePlayerSetFilter(IntPtr handle, ref StorageFilter_32 filter)
		{
			storagePlayerSetFilter(handle, ref filter);
		}

		void IStorageInterop.StoragePlayerSetFilter2(IntPtr handle, ref byte[] filter)
		{
			storagePlayerSetFilter2(handle, ref filter);
		}

		void IStorageInterop.StoragePlayerSetDirection(IntPtr handle, sbyte direction)
		{
			storagePlayerSetDirection(handle, direction);
		}

		int IStorageInterop.StoragePlayerGetNewFrame(IntPtr handle, byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr)
		{
			return storagePlayerGetNewFrame(handle, header, ref buffer, ref stopptr, ref timeposptr);
		}

		uint IStorageInterop.StoragePlayerRewind(IntPtr handle, int timepos)
		{
			return storagePlayerRewind(handle, timepos);
		}

		unsafe int IStorageInterop.StorageGetDaysList(IntPtr handle, byte** bufptr, ref int size)
		{
			return storageGetDaysList(handle, bufptr, ref size);
		}

		unsafe int IStorageInterop.StorageGetDayList(IntPtr handle, byte** bufptr, int day_index, ref int size)
		{
			return storageGetDayList(handle, bufptr, day_index, ref size);
		}

		unsafe int IStorageInterop.StorageWrite(IntPtr handle, int writer_index, byte* ph, byte* pih, int source, int time, int ms, byte* data, int datasize)
		{
			return storageWrite(handle, writer_index, ph, pih, source, time, ms, data, datasize);
		}

		int IStorageInterop.SetFileCreatedCallback(IntPtr handle, FileCreatedCallback callback)
		{
			return setFileCreatedCallback(handle, callback);
		}

		int IStorageInterop.ChangeSettings(IntPtr handle, ref StorageSettings settings)
		{
			return changeSettings(handle, ref settings);
		}

		#endregion
	}

	/// <summary>
	/// Same entry points and signatures as the 32-bit binding, loaded from storage_x64.dll. Handles
	/// and returned pointers are 64 bits wide here, which IntPtr and the pointer types absorb.
	/// </summary>
	public class StorageInterop_x64 : IStorageInterop
	{
		[DllImport("storage_x64.dll", EntryPoint = "storageCreate")]
		private unsafe static extern int storageCreate([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr handle);

		[DllImport("storage_x64.dll", EntryPoint = "storageDestroy")]
		private unsafe static extern int storageDestroy(IntPtr handle);

		[DllImport("storage_x64.dll", EntryPoint = "storageAddSegmentToList")]
		private unsafe static extern int storageAddSegmentToList(IntPtr handle,
			[MarshalAs(UnmanagedType.LPWStr)] string full_name,
			[MarshalAs(UnmanagedType.LPStr)] string filename,
			int			version);

		[DllImport("storage_x64.dll", EntryPoint = "storageRemoveSegmentFromList")]
		private unsafe static extern int storageRemoveSegmentFromList(IntPtr handle,
			[MarshalAs(UnmanagedType.LPWStr)] string full_name);

		[DllImport("storage_x64.dll", EntryPoint = "storagePlayerSetFilter")]
		private unsafe static extern void storagePlayerSetFilter(IntPtr handle, ref StorageFilter_32 filter);

		[DllImport("storage_x64.dll", EntryPoint = "storagePlayerSetFilter2")]
		private unsafe static extern void storagePlayerSetFilter2(IntPtr handle, ref byte[] filter);

		[DllImport("storage_x64.dll", EntryPoint = "storagePlayerSetDirection")]
		private unsafe static extern void storagePlayerSetDirection(IntPtr handle, sbyte direction);

		[DllImport("storage_x64.dll", EntryPoint = "storagePlayerGetNewFrame")]
		private unsafe static extern int storagePlayerGetNewFrame(IntPtr handle, byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr);

		[DllImport("storage_x64.dll", EntryPoint = "storagePlayerRewind")]
		private unsafe static extern uint storagePlayerRewind(IntPtr handle, int timepos);

		[DllImport("storage_x64.dll", EntryPoint = "storageGetDaysList")]
		private unsafe static extern int storageGetDaysList(IntPtr handle, byte** bufptr, ref int size);

		[DllImport("storage_x64.dll", EntryPoint = "storageGetDayList")]
		private unsafe static extern int storageGetDayList(IntPtr handle, byte** bufptr, int day_index, ref int size);

		[DllImport("storage_x64.dll", EntryPoint = "storageWrite")]
		private unsafe static extern int storageWrite(IntPtr handle, int writer_index, byte* ph, byte* pih, int source, int time, int ms, byte* data, int datasize);

		[DllImport("storage_x64.dll", EntryPoint = "setFileCreatedCallback")]
		private unsafe static extern int setFileCreatedCallback(IntPtr handle, FileCreatedCallback callback);

		[DllImport("storage_x64.dll", EntryPoint = "changeSettings")]
		private unsafe static extern int changeSettings(IntPtr handle, ref StorageSettings settings);

		int IStorageInterop.StorageCreate([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr handle)
		{
			return storageCreate(path, ref handle);
		}

		int IStorageInterop.StorageDestroy(IntPtr handle)
		{
			return storageDestroy(handle);
		}

		int IStorageInterop.StorageAddSegmentToList(IntPtr handle,
					[MarshalAs(UnmanagedType.LPWStr)] string full_name,
					[MarshalAs(UnmanagedType.LPStr)] string filename,
					int version)
		{
			return storageAddSegmentToList(handle, full_name, filename, version);
		}

		int IStorageInterop.StorageRemoveSegmentFromList(IntPtr handle,
					[MarshalAs(UnmanagedType.LPWStr)] string full_name)
		{
			return storageRemoveSegmentFromList(handle, full_name);
		}

		void IStorageInterop.StoragePlayerSetFilter(IntPtr handle, ref StorageFilter_32 filter)
		{
			storagePlayerSetFilter(handle, ref filter);
		}

		void IStorageInterop.StoragePlayerSetFilter2(IntPtr handle, ref byte[] filter)
		{
			storagePlayerSetFilter2(handle, ref filter);
		}

		void IStorageInterop.StoragePlayerSetDirection(IntPtr handle, sbyte direction)
		{
			storagePlayerSetDirection(handle, direction);
		}

		int IStorageInterop.StoragePlayerGetNewFrame(IntPtr handle, byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr)
		{
			return storagePlayerGetNewFrame(handle, header, ref buffer, ref stopptr, ref timeposptr);
		}

		uint IStorageInterop.StoragePlayerRewind(IntPtr handle, int timepos)
		{
			return storagePlayerRewind(handle, timepos);
		}

		unsafe int IStorageInterop.StorageGetDaysList(IntPtr handle, byte** bufptr, ref int size)
		{
			return storageGetDaysList(handle, bufptr, ref size);
		}

		unsafe int IStorageInterop.StorageGetDayList(IntPtr handle, byte** bufptr, int day_index, ref int size)
		{
			return storageGetDayList(handle, bufptr, day_index, ref size);
		}

		unsafe int IStorageInterop.StorageWrite(IntPtr handle, int writer_index, byte* ph, byte* pih, int source, int time, int ms, byte* data, int datasize)
		{
			return storageWrite(handle, writer_index, ph, pih, source, time, ms, data, datasize);
		}

		int IStorageInterop.SetFileCreatedCallback(IntPtr handle, FileCreatedCallback callback)
		{
			return setFileCreatedCallback(handle, callback);
		}

		int IStorageInterop.ChangeSettings(IntPtr handle, ref StorageSettings settings)
		{
			return changeSettings(handle, ref settings);
		}
	}
}
