/*
 * Declares COM views of the DirectDraw 7 object, its clipper and its surfaces. The DirectDraw
 * object creates surfaces from a filled DDSURFACEDESC2 and creates clippers. A clipper is attached
 * to a surface with SetClipper. Surfaces exchange pixels either through Blt and BltFast or by
 * Lock, direct memory access and Unlock. Each interface's calls go through vtable slots fixed by
 * declaration order, so that order is part of the contract with the native objects.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
namespace DirectDrawInterfaces
{
	/// <summary>
	/// Each declaration takes the next vtable slot after IUnknown's three. Entries with empty
	/// parameter lists still hold their positions, so later methods such as GetAvailableVidMem
	/// reach the right native entry. Do not reorder, insert or remove any of them.
	/// </summary>
	[ComImport, Guid( "15E65EC0-3B9C-11D2-B92F-00609797EA5B" )]
		[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
		public interface IDirectDraw7 {
		UInt32 Compact();
		/// <summary>
		/// The clipper argument is passed by reference and receives the newly created object.
		/// </summary>
		UInt32 CreateClipper(UInt32 dwFlags, ref IDirectDrawClipper clipper, IntPtr reserved);
		UInt32 CreatePalette(UInt32 dwFlags, IntPtr paletteentry, IntPtr directdrawpalette, IntPtr reserved);
		/// <summary>
		/// surfaceDesc needs dwSize and dwFlags set first. For example, CAPS|WIDTH|HEIGHT with
		/// OFFSCREENPLAIN in ddsCaps.dwCaps requests an off-screen surface of the given size.
		/// </summary>
		UInt32 CreateSurface(ref DDSURFACEDESC2 surfaceDesc, ref IDirectDrawSurface7 surface, IntPtr reserved);
		UInt32 DuplicateSurface(IDirectDrawSurface7 surfaceSrc, out IDirectDrawSurface7 surface);
		UInt32 EnumDisplayModes();
		UInt32 EnumSurfaces();
		UInt32 FlipToGDISurface();
		UInt32 GetCaps();
		UInt32 GetDisplayMode();
		UInt32 GetFourCCCodes(out UInt32 numCodes, IntPtr codes);
		UInt32 GetGDISurface();
		UInt32 GetMonitorFrequency();
		UInt32 GetScanLine();
		UInt32 GetVerticalBlankStatus();
		UInt32 Initialize(ref Guid guid);
		UInt32 RestoreDisplayMode();
		UInt32 SetCooperativeLevel(IntPtr hwnd, CooperativeLevel flags);
		UInt32 SetDisplayMode();
		UInt32 WaitForVerticalBlank();
		/// <summary>
		/// DDSCaps selects which memory kind to measure, for example VIDEOMEMORY|LOCALVIDMEM. Total
		/// and free come back through the out parameters.
		/// </summary>
		UInt32 GetAvailableVidMem(ref DDSCAPS2 DDSCaps, out UInt32 total, out UInt32 free);
		UInt32 GetSurfaceFromDC();
		UInt32 RestoreAllSurfaces();
		UInt32 TestCooperativeLevel();
		UInt32 GetDeviceIdentifier(ref DDDEVICEIDENTIFIER2 lpDDDeviceIdentifier, UInt32 dwFlags);
		UInt32 StartModeTest();
		UInt32 EvaluateMode();
	}
	/// <summary>
	/// A clipper bound to a window with SetHWnd limits blits on the surface that holds it to the
	/// window's visible region. The GetClipList size argument is passed by reference so the callee
	/// can report the size it needs.
	/// </summary>
	[ComImport, Guid( "6C14DB85-A733-11CE-A521-0020AF0BE560" )]
		[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
		public interface IDirectDrawClipper {
		UInt32 GetClipList(ref RECT rect, IntPtr rgnData, ref UInt32 size);
		UInt32 GetHWnd(ref IntPtr hwnd);
		UInt32 Initialize(IDirectDraw7 directDraw, UInt32 flags);
		UInt32 IsClipListChanged(out bool changed);
		UInt32 SetClipList(IntPtr rgnData, UInt32 flags);
		UInt32 SetHWnd(UInt32 flags, IntPtr HWND);
	}
	[ComImport, Guid( "06675A80-3B9B-11D2-B92F-00609797EA5B" )]
		[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
		public interface IDirectDrawSurface7 {
		UInt32 AddAttachedSurface();
		UInt32 AddOverlayDirtyRect();
		/// <summary>
		/// Both rectangles are passed by reference and may differ in size. fx is a raw pointer, so
		/// a DDBLTFX must first be placed in unmanaged memory with dwSize set.
		/// </summary>
		UInt32 Blt(ref RECT destRect, IDirectDrawSurface7 srcSurface, ref RECT srcRect, BltFlags flags, IntPtr fx);
		UInt32 BltBatch();
		/// <summary>
		/// Copies srcRect to the position x,y on this surface.
		/// </summary>
		UInt32 BltFast(Int32 x, Int32 y, IDirectDrawSurface7 srcSurface, ref RECT srcRect, BltFastFlags flags);
		UInt32 DeleteAttachedSurface();
		UInt32 EnumAttachedSurfaces();
		UInt32 EnumOverlayZOrders();
		UInt32 Flip();
		UInt32 GetAttachedSurface();
		UInt32 GetBltStatus(UInt32 flags);
		UInt32 GetCaps(out DDSCAPS2 ddsCaps);
		UInt32 GetClipper(out IDirectDrawClipper clipper);
		UInt32 GetColorKey(UInt32 flags, out DDCOLORKEY colorKey);
		UInt32 GetDC(out IntPtr hdc);
		UInt32 GetFlipStatus(UInt32 flags);
		UInt32 GetOverlayPosition();
		UInt32 GetPalette();
		UInt32 GetPixelFormat(out DDPIXELFORMAT pixelFormat);
		UInt32 GetSurfaceDesc(out DDSURFACEDESC2 surfaceDesc);
		UInt32 Initialize(IDirectDraw7 directDraw, ref DDSURFACEDESC2 surfaceDesc);
		/// <summary>
		/// Surface memory can be lost. Restore reallocates it, but its contents must then be drawn
		/// again.
		/// </summary>
		UInt32 IsLost();
		/// <summary>
		/// Pass IntPtr.Zero as destRect to lock the whole surface. The description then supplies
		/// lpSurface and lPitch; a 32-bit pixel (x,y) is at lpSurface + y*lPitch + 4*x. Every
		/// successful Lock must be matched by Unlock.
		/// </summary>
		UInt32 Lock(IntPtr destRect, ref DDSURFACEDESC2 surfaceDesc, LockFlags flags, IntPtr hEvent);
		UInt32 ReleaseDC(IntPtr hdc);
		UInt32 Restore();
		UInt32 SetClipper(IDirectDrawClipper clipper);
		UInt32 SetColorKey(ColorKeyFlags flags, ref DDCOLORKEY colorKey);
		UInt32 SetOverlayPosition(Int32 x, Int32 y);
		UInt32 SetPalette();
		UInt32 Unlock(IntPtr rect);
		UInt32 UpdateOverlay();
		UInt32 UpdateOverlayDisplay();
		UInt32 UpdateOverlayZOrder();
		UInt32 GetDDInterface(ref IntPtr iUnknown);
		UInt32 PageLock(UInt32 flags);
		UInt32 PageUnlock(UInt32 flags);
		UInt32 SetSurfaceDesc(ref DDSURFACEDESC2 surfaceDesc, UInt32 flags);
		UInt32 SetPrivateData();
		UInt32 GetPrivateData();
		UInt32 FreePrivateData();
		/// <summary>
		/// The value changes whenever the surface content changes, so comparing two readings shows
		/// whether it was modified in between.
		/// </summary>
		UInt32 GetUniquenessValue(out UInt32 uniquenessValue);
		UInt32 ChangeUniquenessValue();
		UInt32 SetPriority(UInt32 value);
		UInt32 GetPriority(out UInt32 value);
		UInt32 SetLOD(UInt32 value);
		UInt32 GetLOD(ref UInt32 value);
	}
}
