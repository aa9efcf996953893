/*
 * Binds native storage calls behind an interface. StorageCreate fills a handle through ref IntPtr,
 * and every other method, StorageDestroy included, takes that handle as its first argument. Most
 * methods return an int status, and HRESULT constants are declared alongside.
 */
using System;
using System.Runtime.InteropServices;
using packetParser;

namespace vi.Storage
{
    public interface IStorageInterop
    {
		int StorageCreate([MarshalAs(UnmanagedType.LPWStr)] string path, ref IntPtr handle);
		int StorageDestroy(IntPtr handle);
		/// <summary>
		/// full_name is marshalled as UTF-16 (LPWStr) but filename as a single-byte ANSI string
		/// (LPStr), so non-ASCII characters in filename depend on the system code page.
		/// </summary>
		int StorageAddSegmentToList(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string full_name, [MarshalAs(UnmanagedType.LPStr)] string filename, int version);
		int StorageRemoveSegmentFromList(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string full_name);
		
		void StoragePlayerSetFilter(IntPtr handle, ref packetParser.StorageFilter_32 filter);
        void StoragePlayerSetFilter2(IntPtr handle, ref byte[] filter);
        void StoragePlayerSetDirection(IntPtr handle, sbyte direction);

		int StoragePlayerGetNewFrame(IntPtr handle, byte[] header, ref IntPtr buffer, ref byte stopptr, ref int timeposptr);
        uint StoragePlayerRewind(IntPtr handle, int timepos);
		unsafe int StorageGetDaysList(IntPtr handle, byte** bufptr,ref int size);
		unsafe int StorageGetDayList(IntPtr handle, byte** bufptr, int day_index, ref int size);
		unsafe int StorageWrite(IntPtr handle, int writer_index, byte* ph, byte* pih, int source, int time, int ms, byte* data, int datasize);
		
		
		/// <summary>
		/// The delegate must stay referenced in managed code for as long as native code may call
		/// it, or the garbage collector can reclaim it.
		/// </summary>
		int SetFileCreatedCallback(IntPtr handle, FileCreatedCallback callback);

        int ChangeSettings(IntPtr handle, ref StorageSettings settings);
    }

	
    /// <summary>
    /// Pack = 1 with two uints gives exactly 8 bytes; CharSet has no effect because there are no
    /// string fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1,CharSet = CharSet.Unicode)]
    public struct StorageSettings
    {
		// UInt32
		public uint NewFileDelay;
        public uint Version;
    }

    public static class StorageInteropConsts
    {
		/// <summary>
		/// unchecked is needed because both HRESULT literals exceed int.MaxValue.
		/// </summary>
		public const int E_OUTOFMEMORY = unchecked((int)0x8007000e);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
    }
	
	
	// Callback, в управляемый код
	public delegate void FileCreatedCallback(IntPtr fileName, Clients.StorageWriter.WriterType writer);
}
