/*
 * Declares a managed view of the Direct3D 9 root COM interface, so the program can call it through
 * its vtable. With PreserveSig on each method, failure codes come back as plain return values
 * instead of exceptions, so callers must check every result themselves.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace DirectDrawInterfaces
{
	/// <summary>
	/// ComImport with this IID binds the interface to an existing COM object. InterfaceIsIUnknown
	/// places the first method right after the three IUnknown slots, so the order of the
	/// declarations below must match the native vtable exactly; reordering one changes which native
	/// method every later call reaches.
	/// </summary>
	[ComImport, Guid( "81BDCBCA-64D4-426d-AE8D-AD0147F4275C" )]
		[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
		[SuppressUnmanagedCodeSecurity]
	public interface IDirect3D9 {
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr RegisterSoftwareDevice( IntPtr initializeFunction );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		UInt32 GetAdapterCount();
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr GetAdapterIdentifier( UInt32 adapter, UInt32 flags, IntPtr identifier );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		UInt32 GetAdapterModeCount( UInt32 adapter, UInt32 format );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr EnumAdapterModes( UInt32 adapter, UInt32 format, UInt32 mode, IntPtr pMode );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr GetAdapterDisplayMode( UInt32 adapter, IntPtr mode );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CheckDeviceType( UInt32 adapter, UInt32 devType, UInt32 adapterFormat, UInt32 backBufferFormat, Int32 windowed );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CheckDeviceFormat( UInt32 adapter, UInt32 deviceType, UInt32 adapterFormat, UInt32 usage, UInt32 resourceType, UInt32 checkFormat );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CheckDeviceMultiSampleType( UInt32 adapter, UInt32 deviceType, UInt32 surfaceFormat, Int32 windowed, UInt32 multiSampleType, IntPtr qualityLevels );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CheckDepthStencilMatch( UInt32 adapter, UInt32 deviceType, UInt32 adapterFormat, UInt32 renderTargetFormat, UInt32 depthStencilFormat );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CheckDeviceFormatConversion( UInt32 adapter, UInt32 deviceType, UInt32 sourceFormat, UInt32 targetFormat );
		/// <summary>
		/// The caps structure is passed by reference and filled in place by the callee. The Int32
		/// result is the status code.
		/// </summary>
		[MethodImpl( MethodImplOptions.PreserveSig )]
		Int32 GetDeviceCaps( UInt32 adapter, D3DDEVTYPE deviceType, ref D3DCAPS9 caps );
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr GetAdapterMonitor( UInt32 adapter );
		/// <summary>
		/// deviceInterface receives a raw interface pointer rather than a wrapped managed object,
		/// so the caller must manage that reference itself.
		/// </summary>
		[MethodImpl( MethodImplOptions.PreserveSig )]
		IntPtr CreateDevice( UInt32 adapter, UInt32 deviceType, IntPtr focusWindow, UInt32 behaviorFlags, IntPtr presentationParameters, out IntPtr deviceInterface );
	}
}
