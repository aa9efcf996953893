/*
 * Managed classes that hold native pointers. CodecDll keeps two library handles and frees each
 * non-null one in Dispose through Module.FreeLibrary. VideoCodec pairs a CodecDll with codec,
 * context and frame pointers. Frame carries Y, U and V plane pointers with their sizes and
 * strides.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

namespace EvveDex
{
	public unsafe class CodecDll
	{
		HINSTANCE__* dll_codecs;        
		HINSTANCE__* dll_util;

		public void Dispose()
		{
			// FreeLibrary is called only for handles that are set, so a library that was never
			// loaded is skipped.
			if (dll_codecs != null)
			{
				Module.FreeLibrary(dll_codecs);
               
			}
			if (dll_util != null)
			{
				Module.FreeLibrary(dll_util);                
			}
		}
	}

	public unsafe class VideoCodec
	{
		CodecDll dll;

		AVCodec* codec;
		AVCodecContext* c;
		AVFrame* picture;
	}

	[MiscellaneousBits(1)]
	public unsafe class Frame
	{
		public byte* Y;
		public byte* U;
		public byte* V;
		public int width;
		public int height;
		public int strideY;
		public int strideCRCB;
	}
}

internal unsafe static class Module
{
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	public static extern HINSTANCE__* LoadLibraryA(sbyte* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
	public static extern int FreeLibrary(HINSTANCE__* p0);
}
