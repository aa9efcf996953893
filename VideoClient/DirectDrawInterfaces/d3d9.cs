/*
 * Mirrors the native DirectDraw structures and flag sets that the surface and blit calls exchange
 * with unmanaged code. Explicit FieldOffset layouts rebuild the native unions: several fields
 * share one offset, and which one is meaningful depends on flags the caller or driver sets. A
 * surface description carries a pixel format and a caps block inside it. The flag enums are bit
 * masks that are combined with | before they are stored in those structures.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
namespace DirectDrawInterfaces
{
	/// <summary>
	/// Blit effects block. Fields that share an offset are alternatives of one native union, so
	/// writing one overwrites the others.
	/// </summary>
	[StructLayout( LayoutKind.Explicit, Pack = 2 )]
	public struct DDBLTFX
	{
		[FieldOffset( 0 )]
		public Int32 dwSize;
		[FieldOffset( 4 )]
		public UInt32 dwDDFX;
		[FieldOffset( 8 )]
		public UInt32 dwROP;
		[FieldOffset( 12 )]
		public UInt32 dwDDROP;
		[FieldOffset( 16 )]
		public UInt32 dwRotationAngle;
		[FieldOffset( 20 )]
		public UInt32 dwZBufferOpCode;
		[FieldOffset( 24 )]
		public UInt32 dwZBufferLow;
		[FieldOffset( 28 )]
		public UInt32 dwZBufferHigh;
		[FieldOffset( 32 )]
		public UInt32 dwZBufferBaseDest;
		[FieldOffset( 36 )]
		public UInt32 dwZDestConstBitDepth;
		[FieldOffset( 40 )]
		public UInt32 dwZDestConst;
		/// <summary>
		/// dwZDestConst and this pointer overlay the same four bytes at offset 40. The pointer
		/// field is private, so only the constant form can be set from managed code.
		/// </summary>
		[FieldOffset( 40 )]
		private IntPtr lpDDSZBufferDest;
		[FieldOffset( 44 )]
		public UInt32 dwZSrcConstBitDepth;
		[FieldOffset( 48 )]
		public UInt32 dwZSrcConst;
		[FieldOffset( 48 )]
		private IntPtr lpDDSZBufferSrc;
		[FieldOffset( 52 )]
		public UInt32 dwAlphaEdgeBlendBitDepth;
		[FieldOffset( 56 )]
		public UInt32 dwAlphaEdgeBlend;
		[FieldOffset( 60 )]
		public UInt32 dwReserved;
		[FieldOffset( 64 )]
		public UInt32 dwAlphaDestConstBitDepth;
		[FieldOffset( 68 )]
		public UInt32 dwAlphaDestConst;
		[FieldOffset( 68 )]
		private IntPtr lpDDSAlphaDest;
		[FieldOffset( 72 )]
		public UInt32 dwAlphaSrcConstBitDepth;
		[FieldOffset( 76 )]
		public UInt32 dwAlphaSrcConst;
		[FieldOffset( 76 )]
		private IntPtr lpDDSAlphaSrc;
		/// <summary>
		/// Fill colour, fill depth, fill pixel and pattern pointer are four views of one slot at
		/// offset 80. Set only the one the blit uses.
		/// </summary>
		[FieldOffset( 80 )]
		public UInt32 dwFillColor;
		[FieldOffset( 80 )]
		public UInt32 dwFillDepth;
		[FieldOffset( 80 )]
		public UInt32 dwFillPixel;
		[FieldOffset( 80 )]
		private IntPtr lpDDSPattern;
		/// <summary>
		/// Each DDCOLORKEY is two ints, 8 bytes, so the two keys sit at 84 and 92 and the block
		/// ends at 100.
		/// </summary>
		[FieldOffset( 84 )]
		public DDCOLORKEY ddckDestColorkey;
		[FieldOffset( 92 )]
		public DDCOLORKEY ddckSrcColorkey;
	}
	/// <summary>
	/// The native low/high colour key range, laid out sequentially as 8 bytes.
	/// </summary>
	public struct DDCOLORKEY
	{
		public int dwColorSpaceLowValue;
		public int dwColorSpaceHighValue;
	}
	/// <summary>
	/// Uses sequential layout. With no CharSet given, each char element is marshaled as one byte,
	/// so each fixed array spans 512 bytes natively.
	/// </summary>
	public struct DDDEVICEIDENTIFIER2
	{
		public const int MAX_DDDEVICEID_STRING = 512;
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = MAX_DDDEVICEID_STRING )]
		public char[] szDriver;
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = MAX_DDDEVICEID_STRING )]
		public char[] szDescription;
		public UInt64 liDriverVersion;
		public UInt32 dwVendorId;
		public UInt32 dwDeviceId;
		public UInt32 dwSubSysId;
		public UInt32 dwRevision;
		public Guid guidDeviceIdentifier;
		public UInt32 dwWHQLLevel;
	}
	/// <summary>
	/// When DDPF_FOURCC is set in dwFlags, dwFourCC at offset 8 holds the format code, and the
	/// bit-count and mask fields are read accordingly.
	/// </summary>
	[Flags]
	public enum PixelFormatFlags : uint
	{
		DDPF_FOURCC = 0x00000004
	}
	/// <summary>
	/// 32 bytes in all. Offsets 12 to 28 are unions whose meaning follows dwFlags: RGB masks, YUV
	/// masks, depth or bump data.
	/// </summary>
	[StructLayout( LayoutKind.Explicit, Pack = 2 )]
	public struct DDPIXELFORMAT
	{
		[FieldOffset( 0 )]
		public Int32 dwSize;
		[FieldOffset( 4 )]
		public PixelFormatFlags dwFlags;
		[FieldOffset( 8 )]
		public Int32 dwFourCC;
		[FieldOffset( 12 )]
		public Int32 dwRGBBitCount;
		[FieldOffset( 12 )]
		public UInt32 dwYUVBitCount;
		[FieldOffset( 12 )]
		public UInt32 dwZBufferBitDepth;
		[FieldOffset( 12 )]
		public UInt32 dwAlphaBitDepth;
		[FieldOffset( 12 )]
		public UInt32 dwLuminanceBitCount;
		[FieldOffset( 12 )]
		public UInt32 dwBumpBitCount;
		[FieldOffset( 12 )]
		public UInt32 dwPrivateFormatBitCount;
		[FieldOffset( 16 )]
		public Int32 dwRBitMask;
		[FieldOffset( 16 )]
		public UInt32 dwYBitMask;
		[FieldOffset( 16 )]
		public UInt32 dwStencilBitDepth;
		[FieldOffset( 16 )]
		public UInt32 dwLuminanceBitMask;
		[FieldOffset( 16 )]
		public UInt32 dwBumpDuBitMask;
		[FieldOffset( 16 )]
		public UInt32 dwOperations;
		[FieldOffset( 20 )]
		public Int32 dwGBitMask;
		[FieldOffset( 20 )]
		public UInt32 dwUBitMask;
		[FieldOffset( 20 )]
		public UInt32 dwZBitMask;
		[FieldOffset( 20 )]
		public UInt32 dwBumpDvBitMask;
		/// <summary>
		/// MULTISAMPLECAPS is two UInt16 values, so it covers exactly the four bytes at offset 20.
		/// </summary>
		[FieldOffset( 20 )]
		public MULTISAMPLECAPS MultiSampleCaps;
		[FieldOffset( 24 )]
		public Int32 dwBBitMask;
		[FieldOffset( 24 )]
		public UInt32 dwVBitMask;
		[FieldOffset( 24 )]
		public UInt32 dwStencilBitMask;
		[FieldOffset( 24 )]
		public UInt32 dwBumpLuminanceBitMask;
		[FieldOffset( 28 )]
		public UInt32 dwRGBAlphaBitMask;
		[FieldOffset( 28 )]
		public UInt32 dwYUVAlphaBitMask;
		[FieldOffset( 28 )]
		public UInt32 dwLuminanceAlphaBitMask;
		[FieldOffset( 28 )]
		public UInt32 dwRGBZBitMask;
		[FieldOffset( 28 )]
		public UInt32 dwYUVZBitMask;
	}
	/// <summary>
	/// 16 bytes. dwCaps4 and dwVolumeDepth share offset 12.
	/// </summary>
	[StructLayout( LayoutKind.Explicit, Pack = 2 )]
	public struct DDSCAPS2
	{
		[FieldOffset( 0 )]
		public DirectDrawSurfaceCapsFlags dwCaps;
		[FieldOffset( 4 )]
		public UInt32 dwCaps2;
		[FieldOffset( 8 )]
		public UInt32 dwCaps3;
		[FieldOffset( 12 )]
		public UInt32 dwCaps4;
		[FieldOffset( 12 )]
		public UInt32 dwVolumeDepth;
	}
	/// <summary>
	/// The fixed offsets give lpSurface four bytes before offset 40, which matches the native
	/// layout in a 32-bit process. The pixel format spans 72 to 104 and the caps 104 to 120, giving
	/// 124 bytes in all.
	/// </summary>
	[StructLayout( LayoutKind.Explicit, Pack = 2 )]
	public struct DDSURFACEDESC2
	{
		/// <summary>
		/// DirectDraw reads this as the structure size, so callers set it before passing the
		/// description in.
		/// </summary>
		[FieldOffset( 0 )]
		public Int32 dwSize;
		/// <summary>
		/// Tells the callee which fields are valid. For example, CAPS|WIDTH|HEIGHT is 0x7.
		/// </summary>
		[FieldOffset( 4 )]
		public DirectDrawSurfaceDescriptionFlags dwFlags;
		[FieldOffset( 8 )]
		public Int32 dwHeight;
		[FieldOffset( 12 )]
		public Int32 dwWidth;
		/// <summary>
		/// Bytes per row, which can exceed width times bytes per pixel. Row y starts at lpSurface +
		/// y*lPitch. A 640-wide, 32-bit surface has a pitch of at least 2560.
		/// </summary>
		[FieldOffset( 16 )]
		public Int32 lPitch;
		[FieldOffset( 16 )]
		public UInt32 dwLinearSize;
		[FieldOffset( 20 )]
		public UInt32 dwBackBufferCount;
		[FieldOffset( 20 )]
		public UInt32 dwDepth;
		[FieldOffset( 24 )]
		public UInt32 dwMipMapCount;
		[FieldOffset( 24 )]
		public UInt32 dwRefreshRate;
		[FieldOffset( 24 )]
		public UInt32 dwSrcVBHandle;
		[FieldOffset( 28 )]
		public UInt32 dwAlphaBitDepth;
		[FieldOffset( 32 )]
		public UInt32 dwReserved;
		/// <summary>
		/// Meaningful only while the surface is locked.
		/// </summary>
		[FieldOffset( 36 )]
		public IntPtr lpSurface;
		[FieldOffset( 40 )]
		public DDCOLORKEY ddckCKDestOverlay;
		[FieldOffset( 40 )]
		public UInt32 dwEmptyFaceColor;
		[FieldOffset( 48 )]
		public DDCOLORKEY ddckCKDestBlt;
		[FieldOffset( 56 )]
		public DDCOLORKEY ddckCKSrcOverlay;
		[FieldOffset( 64 )]
		public DDCOLORKEY ddckCKSrcBlt;
		/// <summary>
		/// Overlays dwFVF, so only one of the two views applies to a given surface.
		/// </summary>
		[FieldOffset( 72 )]
		public DDPIXELFORMAT ddpfPixelFormat;
		[FieldOffset( 72 )]
		public UInt32 dwFVF;
		[FieldOffset( 104 )]
		public DDSCAPS2 ddsCaps;
		[FieldOffset( 120 )]
		public UInt32 dwTextureStage;
	}
	/// <summary>
	/// Bit masks meant to be combined. For example, OFFSCREENPLAIN|SYSTEMMEMORY gives 0x840.
	/// </summary>
	[Flags]
	public enum DirectDrawSurfaceCapsFlags : uint
	{
		OFFSCREENPLAIN = 0x00000040,
		PRIMARYSURFACE = 0x00000200,
		SYSTEMMEMORY = 0x00000800,
		VIDEOMEMORY = 0x00004000,
		LOCALVIDMEM = 0x10000000,
		NONLOCALVIDMEM = 0x20000000
	}
	[Flags]
	public enum DirectDrawSurfaceDescriptionFlags : uint
	{
		CAPS = 0x00000001,
		HEIGHT = 0x00000002,
		WIDTH = 0x00000004,
		PITCH = 0x00000008,
		PIXELFORMAT = 0x00001000
	}
	/// <summary>
	/// SURFACEMEMORYPTR is zero, so or-ing it adds nothing and HasFlag(SURFACEMEMORYPTR) is always
	/// true. WAIT|WRITEONLY gives 0x21.
	/// </summary>
	[Flags]
	public enum LockFlags : uint
	{
		SURFACEMEMORYPTR = 0x00000000, // default
		WAIT = 0x00000001,
		READONLY = 0x00000010,
		WRITEONLY = 0x00000020,
		NOSYSLOCK = 0x00000800,
		DONOTWAIT = 0x00004000
	}
	/// <summary>
	/// Two UInt16 values laid out sequentially, four bytes in all.
	/// </summary>
	public struct MULTISAMPLECAPS
	{
		public UInt16 wFlipMSTypes; /* Multisample methods supported for flipping */
		public UInt16 wBltMSTypes;  /* Multisample methods supported for blts */
	}
}
