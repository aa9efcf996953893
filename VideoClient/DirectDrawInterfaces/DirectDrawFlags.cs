using System;

namespace DirectDrawInterfaces
{
	/// <summary>
	/// DDSCL_* flags of IDirectDraw7.SetCooperativeLevel.
	/// </summary>
	[Flags]
	public enum CooperativeLevel : uint
	{
		FULLSCREEN = 0x1,
		ALLOWREBOOT = 0x2,
		NOWINDOWCHANGES = 0x4,
		NORMAL = 0x8,
		EXCLUSIVE = 0x10,
		MULTITHREADED = 0x400,
	}

	/// <summary>
	/// DDBLT_* flags of IDirectDrawSurface7.Blt.
	/// </summary>
	[Flags]
	public enum BltFlags : uint
	{
		ASYNC = 0x200,
		COLORFILL = 0x400,
		DDFX = 0x800,
		KEYDEST = 0x2000,
		KEYSRC = 0x8000,
		WAIT = 0x1000000,
		DONOTWAIT = 0x8000000,
	}

	/// <summary>
	/// DDBLTFAST_* flags of IDirectDrawSurface7.BltFast.
	/// </summary>
	[Flags]
	public enum BltFastFlags : uint
	{
		NOCOLORKEY = 0x0,
		SRCCOLORKEY = 0x1,
		DESTCOLORKEY = 0x2,
		WAIT = 0x10,
		DONOTWAIT = 0x20,
	}

	/// <summary>
	/// DDCKEY_* flags of IDirectDrawSurface7.SetColorKey.
	/// </summary>
	[Flags]
	public enum ColorKeyFlags : uint
	{
		COLORSPACE = 0x1,
		DESTBLT = 0x2,
		DESTOVERLAY = 0x4,
		SRCBLT = 0x8,
		SRCOVERLAY = 0x10,
	}

	/// <summary>
	/// Device types of IDirect3D9.GetDeviceCaps.
	/// </summary>
	public enum D3DDEVTYPE : uint
	{
		D3DDEVTYPE_HAL = 1,
		D3DDEVTYPE_REF = 2,
		D3DDEVTYPE_SW = 3,
		D3DDEVTYPE_NULLREF = 4,
	}
}

namespace DirectDrawInterfaces
{
	/// <summary>
	/// Capabilities of a Direct3D 9 device; the native structure is 304 bytes, of which the
	/// texture size limits are read.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 304)]
	public struct D3DCAPS9
	{
		public D3DDEVTYPE DeviceType;
		public uint AdapterOrdinal;
		public uint Caps;
		public uint Caps2;
		public uint Caps3;
		public uint PresentationIntervals;
		public uint CursorCaps;
		public uint DevCaps;
		public uint PrimitiveMiscCaps;
		public uint RasterCaps;
		public uint ZCmpCaps;
		public uint SrcBlendCaps;
		public uint DestBlendCaps;
		public uint AlphaCmpCaps;
		public uint ShadeCaps;
		public uint TextureCaps;
		public uint TextureFilterCaps;
		public uint CubeTextureFilterCaps;
		public uint VolumeTextureFilterCaps;
		public uint TextureAddressCaps;
		public uint VolumeTextureAddressCaps;
		public uint LineCaps;
		public uint MaxTextureWidth;
		public uint MaxTextureHeight;
	}
}
