using System;
using System.Runtime.InteropServices;

namespace DirectDrawInterfaces
{
    /// <summary>
    /// Two 16-bit masks packed into 4 bytes. They overlay the green/U/Z mask slot at offset 20 of
    /// DDPIXELFORMAT, so changing this struct's size would break that overlay.
    /// </summary>
    public struct MULTISAMPLECAPS
    {
        public ushort wFlipMSTypes;
        public ushort wBltMSTypes;
    }

    [Flags]
    public enum PixelFormatFlags : uint
    {
        DDPF_FOURCC = 0x00000004
    }

    /// <summary>
    /// Explicit offsets build the native unions. Fields that share an offset are alternative views
    /// of the same 4 bytes, and dwFlags decides which view holds the value. The struct spans 32
    /// bytes, and DDSURFACEDESC2 relies on that size when it places ddsCaps at 104.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 2)]
    public struct DDPIXELFORMAT
    {
        /// <summary>
        /// Set this to the struct size before handing it to DirectDraw, which checks it.
        /// </summary>
        [FieldOffset(0)] public int dwSize;
        [FieldOffset(4)] public PixelFormatFlags dwFlags;
        /// <summary>
        /// Meaningful only when dwFlags includes DDPF_FOURCC.
        /// </summary>
        [FieldOffset(8)] public int dwFourCC;
        [FieldOffset(12)] public int dwRGBBitCount;
        [FieldOffset(12)] public uint dwYUVBitCount;
        [FieldOffset(12)] public uint dwZBufferBitDepth;
        [FieldOffset(12)] public uint dwAlphaBitDepth;
        [FieldOffset(12)] public uint dwLuminanceBitCount;
        [FieldOffset(12)] public uint dwBumpBitCount;

        [FieldOffset(12)] public uint dwPrivateFormatBitCount;
        [FieldOffset(16)] public int dwRBitMask;
        [FieldOffset(16)] public uint dwYBitMask;
        [FieldOffset(16)] public uint dwStencilBitDepth;
        [FieldOffset(16)] public uint dwLuminanceBitMask;

        [FieldOffset(16)] public uint dwBumpDuBitMask;
        [FieldOffset(16)] public uint dwOperations;

        [FieldOffset(20)] public int dwGBitMask;
        [FieldOffset(20)] public uint dwUBitMask;
        [FieldOffset(20)] public uint dwZBitMask;
        [FieldOffset(20)] public uint dwBumpDvBitMask;

        [FieldOffset(20)] public MULTISAMPLECAPS MultiSampleCaps;

        [FieldOffset(24)] public int dwBBitMask;
        [FieldOffset(24)] public uint dwVBitMask;
        [FieldOffset(24)] public uint dwStencilBitMask;
        [FieldOffset(24)] public uint dwBumpLuminanceBitMask;


        [FieldOffset(28)] public uint dwRGBAlphaBitMask;
        [FieldOffset(28)] public uint dwYUVAlphaBitMask;
        [FieldOffset(28)] public uint dwLuminanceAlphaBitMask;
        [FieldOffset(28)] public uint dwRGBZBitMask;
        [FieldOffset(28)] public uint dwYUVZBitMask;

    };

    /// <summary>
    /// Like the other interfaces here, methods follow native vtable order and return raw HRESULTs.
    /// </summary>
    [ComImport]
    [Guid("6C14DB85-A733-11CE-A521-0020AF0BE560")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDirectDrawClipper
    {
        [PreserveSig]
        uint GetClipList(
            ref RECT rect, IntPtr rgnData, ref uint size);

        [PreserveSig]
        uint GetHWnd(
            ref IntPtr hwnd);

        [PreserveSig]
        uint Initialize(IDirectDraw7 directDraw, uint flags);

        [PreserveSig]
        uint IsClipListChanged(
            out bool changed);

        [PreserveSig]
        uint SetClipList(
            IntPtr rgnData, uint flags);
        // only use is to set window for clipper 
        [PreserveSig]
        uint SetHWnd(
            uint flags, IntPtr HWND);

    }

    /// <summary>
    /// Explicit layout is used because several members are unions sharing an offset. The offsets
    /// must match the native layout exactly: pixel format from 72 to 104 (32 bytes), then caps from
    /// 104 to 120 (16 bytes), with each DDCOLORKEY taking 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 2)]
    public struct DDSURFACEDESC2
    {
        /// <summary>
        /// Set this to the struct size before CreateSurface, Lock or GetSurfaceDesc.
        /// </summary>
        [FieldOffset(0)]
        public int dwSize;                 // size of the DDSURFACEDESC structure

        /// <summary>
        /// Only fields whose flag is set here are read on input. For example, CAPS|HEIGHT|WIDTH
        /// (0x7) asks for a sized surface with the given caps.
        /// </summary>
        [FieldOffset(4)]
        public DirectDrawSurfaceDescriptionFlags dwFlags;                // determines what fields are valid
     
        [FieldOffset(8)]
        public int dwHeight;               // height of surface to be created

        [FieldOffset(12)]
        public int dwWidth;                // width of input surface

        /// <summary>
        /// Shares its bytes with dwLinearSize. Row y starts at lpSurface + y * lPitch. The pitch
        /// can exceed width times bytes per pixel, so do not compute row offsets from the width.
        /// </summary>
        [FieldOffset(16)]
        public Int32 lPitch; // distance to start of next line (return value only)

        [FieldOffset(16)]
        public uint dwLinearSize; // Formless late-allocated optimized surface size

        [FieldOffset(20)]
        public uint dwBackBufferCount;   // number of back buffers requested

        [FieldOffset(20)]
        public uint dwDepth; // the depth if this is a volume texture

        [FieldOffset(24)]
        public uint dwMipMapCount; // number of mip-map levels requested
        // dwMipMapCount should be zeroed if DDSCAPS_MIPMAP is not set.
        // This field is only valid when DDSCAPS_MIPMAP is set.

        [FieldOffset(24)]
        public uint dwRefreshRate; // refresh rate (used when display mode is described)

        [FieldOffset(24)]
        public uint dwSrcVBHandle; // The source used in VB::Optimize

        [FieldOffset(28)]
        public uint dwAlphaBitDepth;     // depth of alpha buffer requested

        [FieldOffset(32)]
        public uint dwReserved;          // reserved

        /// <summary>
        /// Valid only between a successful Lock and the matching Unlock.
        /// </summary>
        [FieldOffset(36)]
        public IntPtr lpSurface; // pointer to the associated surface memory

        [FieldOffset(40)]
        public DDCOLORKEY ddckCKDestOverlay;  // color key for destination overlay use

        [FieldOffset(40)]
        public uint dwEmptyFaceColor; // Physical color for empty cubemap faces

        [FieldOffset(48)]
        public DDCOLORKEY ddckCKDestBlt;      // color key for destination blt use

        [FieldOffset(56)]
        public DDCOLORKEY ddckCKSrcOverlay;   // color key for source overlay use

        [FieldOffset(64)]
        public DDCOLORKEY ddckCKSrcBlt;       // color key for source blt use

        [FieldOffset(72)]
        public DDPIXELFORMAT ddpfPixelFormat;     // pixel format description of the surface

        [FieldOffset(72)]
        public uint dwFVF;   // direct3d flexible vertex format description

        [FieldOffset(104)]
        public DDSCAPS2 ddsCaps;        // direct draw surface capabilities

        [FieldOffset(120)]
        public uint dwTextureStage; // stage in multitexture cascade
    };

    /// <summary>
    /// Values are combined with OR. Each one marks the matching DDSURFACEDESC2 field as valid.
    /// </summary>
    [Flags]
    public enum DirectDrawSurfaceDescriptionFlags : uint
    {
        CAPS = 0x00000001,
        HEIGHT = 0x00000002,
        WIDTH = 0x00000004,
        PITCH = 0x00000008,
        PIXELFORMAT = 0x00001000
    };

    /// <summary>
    /// dwCaps4 and dwVolumeDepth share offset 12. The whole struct is 16 bytes, which keeps
    /// dwTextureStage at 120 in DDSURFACEDESC2.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 2)]
    public struct DDSCAPS2
    {
        [FieldOffset(0)]
        public DirectDrawSurfaceCapsFlags dwCaps;        // capabilities of surface wanted

        [FieldOffset(4)]
        public uint dwCaps2;
        [FieldOffset(8)]
        public uint dwCaps3;
        [FieldOffset(12)]
        public uint dwCaps4;

        [FieldOffset(12)]
        public uint dwVolumeDepth;

    };

    [Flags]
    public enum DirectDrawSurfaceCapsFlags : uint
    {
        OFFSCREENPLAIN = 0x00000040,
        PRIMARYSURFACE = 0x00000200,
        SYSTEMMEMORY = 0x00000800,
        VIDEOMEMORY = 0x00004000,
        LOCALVIDMEM = 0x10000000,
        NONLOCALVIDMEM = 0x20000000,
    };

    /// <summary>
    /// Method order must match the native vtable slot by slot. Each PreserveSig method returns the
    /// raw HRESULT as uint. Declarations with no parameters only hold their slot so that later
    /// methods land correctly, and removing or reordering any of them shifts every call below it.
    /// </summary>
    [ComImport]
    [Guid("15e65ec0-3b9c-11d2-b92f-00609797ea5b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDirectDraw7
    {
        [PreserveSig]
        uint Compact();

        /// <summary>
        /// Pass a null clipper. It receives the created interface when the call succeeds.
        /// </summary>
        [PreserveSig]
        uint CreateClipper(
            uint dwFlags,
            ref IDirectDrawClipper clipper,
            IntPtr reserved);

        [PreserveSig]
        uint CreatePalette(
            uint dwFlags,
            IntPtr paletteentry,
            IntPtr directdrawpalette,
            IntPtr reserved);

        // all surface requests
        [PreserveSig]
        uint CreateSurface(
            ref DDSURFACEDESC2 surfaceDesc,
            ref IDirectDrawSurface7 surface,
            IntPtr reserved);

        [PreserveSig]
        uint DuplicateSurface(IDirectDrawSurface7 surfaceSrc,
            ref IDirectDrawSurface7 surface);
 

        // just to have
        [PreserveSig]
        uint EnumDisplayModes();

        // just to have
        [PreserveSig]
        uint EnumSurfaces();

        // just to have
        [PreserveSig]
        uint FlipToGDISurface();

        // just to have
        [PreserveSig]
        uint GetCaps();

        // part of diagnostic mode set
        [PreserveSig]
        uint GetDisplayMode();

        // https://msdn.microsoft.com/en-us/library/windows/desktop/bb172627(v=vs.85).aspx can be useful
        [PreserveSig]
        uint GetFourCCCodes(
            out uint numCodes, IntPtr codes);

        // just to have
        [PreserveSig]
        uint GetGDISurface();

        // just to have
        [PreserveSig]
        uint GetMonitorFrequency();

        // just to have
        [PreserveSig]
        uint GetScanLine();

        // may be useful for synching blitting with display actions
        [PreserveSig]
        uint GetVerticalBlankStatus();

        [PreserveSig]
        uint Initialize(ref Guid guid);

        [PreserveSig]
        uint RestoreDisplayMode();

        [PreserveSig]
        uint SetCooperativeLevel(
            IntPtr hwnd, CooperativeLevel flags);

        // just to have --
        [PreserveSig]
        uint SetDisplayMode();

        // possible useful synchronization
        [PreserveSig]
        uint WaitForVerticalBlank();

        /// <summary>
        /// Fill DDSCaps with the kind of memory to ask about, such as VIDEOMEMORY or LOCALVIDMEM.
        /// </summary>
        [PreserveSig]
        uint GetAvailableVidMem(
            ref DDSCAPS2 DDSCaps,
            out uint total,
            out uint free);

        [PreserveSig]
        uint GetSurfaceFromDC();

        [PreserveSig]
        uint RestoreAllSurfaces();

        // just to have
        [PreserveSig]
        uint TestCooperativeLevel();

        [PreserveSig]
        uint GetDeviceIdentifier();

        // just to have
        [PreserveSig]
        uint StartModeTest();

        // just to have
        [PreserveSig]
        uint EvaluateMode();
    };

    /// <summary>
    /// SURFACEMEMORYPTR is zero, so OR-ing it in changes nothing, and HasFlag reports it as always
    /// present.
    /// </summary>
    [Flags]
    public enum LockFlags : uint
    {
        SURFACEMEMORYPTR = 0x00000000,
        WAIT = 0x00000001,
        READONLY = 0x00000010,
        WRITEONLY = 0x00000020,
        NOSYSLOCK = 0x00000800,
        DONOTWAIT = 0x00004000,

    }
 
    /// <summary>
    /// Like IDirectDraw7, the slot order here must match the native vtable. Placeholder
    /// declarations keep later methods such as Lock and Unlock on their correct slots.
    /// </summary>
    [ComImport]
    [Guid("06675a80-3b9b-11d2-b92f-00609797ea5b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDirectDrawSurface7
    {
        [PreserveSig]
        uint AddAttachedSurface();
    
        [PreserveSig]
        uint AddOverlayDirtyRect();
  
        [PreserveSig]
        uint Blt(ref RECT destRect,
            IDirectDrawSurface7 srcSurface, ref RECT srcRect,
            BltFlags flags, IntPtr fx);

        [PreserveSig]
        uint BltBatch();
   
        [PreserveSig]
        uint BltFast(int x, int y, IDirectDrawSurface7 srcSurface,
            ref RECT srcRect, BltFastFlags flags);
  
        [PreserveSig]
        uint DeleteAttachedSurface();
   
        [PreserveSig]
        uint EnumAttachedSurfaces();

        [PreserveSig]
        uint EnumOverlayZOrders();
    
        [PreserveSig]
        uint Flip();

        [PreserveSig]
        uint GetAttachedSurface();
    
        [PreserveSig]
        uint GetBltStatus(uint flags);

        [PreserveSig]
        uint GetCaps(out DDSCAPS2 ddsCaps);
 
        [PreserveSig]
        uint GetClipper(out IDirectDrawClipper clipper);

        [PreserveSig]
        uint GetColorKey(uint flags, out DDCOLORKEY colorKey);
   
        // not clear we will need this, but it is self-managing
        // and syncs with video device
        [PreserveSig]
        uint GetDC(out IntPtr hdc);

     
        [PreserveSig]
        uint GetFlipStatus(uint flags);
   
        [PreserveSig]
        uint GetOverlayPosition();

        [PreserveSig]
        uint GetPalette();

        [PreserveSig]
        uint GetPixelFormat(out DDPIXELFORMAT pixelFormat);

        [PreserveSig]
        uint GetSurfaceDesc(out DDSURFACEDESC2 surfaceDesc);

        [PreserveSig]
        uint Initialize(DirectDraw directDraw,
            ref DDSURFACEDESC2 surfaceDesc);

        // part of the various states the GPU could hand off
        [PreserveSig]
        uint IsLost();

        // usually dest rect is null
        [PreserveSig]
        uint Lock(IntPtr destRect, ref DDSURFACEDESC2 surfaceDesc,
            LockFlags flags, IntPtr hEvent);

        // another self-managing mechanism that keeps hdc in sync
        [PreserveSig]
        uint ReleaseDC(IntPtr hdc);
    
        [PreserveSig]
        uint Restore();
  
        // remember to check if the surface has a clipper already:
        // a surface can only have one clipper
        [PreserveSig]
        uint SetClipper(IDirectDrawClipper clipper);
  
        [PreserveSig]
        uint SetColorKey(ColorKeyFlags flags, ref DDCOLORKEY colorKey);
    
        // set position for overlay
        [PreserveSig]
        uint SetOverlayPosition(int x, int y);
    
        // surface specific palette setting
        [PreserveSig]
        uint SetPalette();
   
        // all locks are synchronized with the GPU core subsystems
        // that may be hardware accellerated
        [PreserveSig]
        uint Unlock(IntPtr rect);
  
        [PreserveSig]
        uint UpdateOverlay();

        [PreserveSig]
        uint UpdateOverlayDisplay();

        [PreserveSig]
        uint UpdateOverlayZOrder();

        // needed for backbuffer/primary surface
        [PreserveSig]
        uint GetDDInterface(ref IntPtr iUnknown);

        // need to synch memory with GPU core
        [PreserveSig]
        uint PageLock(uint flags);

        [PreserveSig]
        uint PageUnlock(uint flags);

        [PreserveSig]
        uint SetSurfaceDesc(ref DDSURFACEDESC2 surfaceDesc, uint flags);

        // attach frame level data
        [PreserveSig]
        uint SetPrivateData();

        [PreserveSig]
        uint GetPrivateData();

        [PreserveSig]
        uint FreePrivateData();
 
        [PreserveSig]
        uint GetUniquenessValue(out uint uniquenessValue);

        [PreserveSig]
        uint ChangeUniquenessValue();

        [PreserveSig]
        uint SetPriority(uint value);

        [PreserveSig]
        uint GetPriority(out uint value);

      [PreserveSig]
        uint SetLOD(uint value);

      [PreserveSig]
        uint GetLOD(ref uint value);
    }

}
