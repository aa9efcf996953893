// Stand-in for DirectDraw (ddraw.dll, its COM classes DirectDraw7, surfaces and clippers), which this
// machine has not got: surfaces are plain memory (RGB32, or YV12 planes), Blt copies and scales
// (YV12 turned into RGB on the way), fills and honours the source colour key; what is drawn on the
// primary surface is shown in the clipper's window. No hardware, no overlays, no flipping.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DirectDrawInterfaces
{
	/// <summary>
	/// The DirectDraw object: creates surfaces and clippers.
	/// </summary>
	public class DirectDraw7 : IDirectDraw7
	{
		internal const UInt32 DD_OK = 0;
		internal const UInt32 DDERR_UNSUPPORTED = 0x80004001;
		internal const UInt32 DDERR_INVALIDPARAMS = 0x80070057;

		private static char[] pad(string text)
		{
			var chars = new char[DDDEVICEIDENTIFIER2.MAX_DDDEVICEID_STRING];
			text.CopyTo(0, chars, 0, Math.Min(text.Length, chars.Length - 1));
			return chars;
		}

		UInt32 IDirectDraw7.Compact()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.CreateClipper(UInt32 dwFlags, ref IDirectDrawClipper clipper, IntPtr reserved)
		{
			clipper = new DirectDrawClipperStandin();
			return DD_OK;
		}

		UInt32 IDirectDraw7.CreatePalette(UInt32 dwFlags, IntPtr paletteentry, IntPtr directdrawpalette, IntPtr reserved)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.CreateSurface(ref DDSURFACEDESC2 surfaceDesc, ref IDirectDrawSurface7 surface, IntPtr reserved)
		{
			bool primary = (surfaceDesc.ddsCaps.dwCaps & DirectDrawSurfaceCapsFlags.PRIMARYSURFACE) != 0;
			// Only a YV12 FourCC request gets a YV12 surface. Any other requested pixel format,
			// such as 16-bit RGB, still gives 32-bit RGB in this stub, whereas DirectDraw creates
			// the format asked for or fails.
			bool yv12 = (surfaceDesc.dwFlags & DirectDrawSurfaceDescriptionFlags.PIXELFORMAT) != 0
				&& (surfaceDesc.ddpfPixelFormat.dwFlags & PixelFormatFlags.DDPF_FOURCC) != 0
				&& surfaceDesc.ddpfPixelFormat.dwFourCC == DirectDrawSurfaceStandin.YV12;
			// Width and height are taken even when the DDSD_WIDTH and DDSD_HEIGHT flags are not
			// set, which DirectDraw requires for an offscreen surface.
			int width = surfaceDesc.dwWidth, height = surfaceDesc.dwHeight;
			if (primary)
			{
				var screen = Screen.PrimaryScreen.Bounds;
				width = screen.Width;
				height = screen.Height;
			}
			if (width <= 0 || height <= 0)
				return DDERR_INVALIDPARAMS;
			surface = new DirectDrawSurfaceStandin(width, height, yv12, primary);
			return DD_OK;
		}

		UInt32 IDirectDraw7.DuplicateSurface(IDirectDrawSurface7 surfaceSrc, out IDirectDrawSurface7 surface)
		{
			surface = default(IDirectDrawSurface7);
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.EnumDisplayModes()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.EnumSurfaces()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.FlipToGDISurface()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetCaps()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetDisplayMode()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetFourCCCodes(out UInt32 numCodes, IntPtr codes)
		{
			// Always reports the one code YV12, whatever the hardware supports; DirectDraw lists
			// the driver's codes.
			numCodes = 1;
			if (codes != IntPtr.Zero)
				Marshal.WriteInt32(codes, DirectDrawSurfaceStandin.YV12);
			return DD_OK;
		}

		UInt32 IDirectDraw7.GetGDISurface()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetMonitorFrequency()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetScanLine()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetVerticalBlankStatus()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.Initialize(ref Guid guid)
		{
			return DD_OK;
		}

		UInt32 IDirectDraw7.RestoreDisplayMode()
		{
			return DDERR_UNSUPPORTED;
		}

		/// <summary>
		/// Window and flags are ignored and every combination succeeds, whereas DirectDraw checks
		/// them and rejects invalid ones.
		/// </summary>
		UInt32 IDirectDraw7.SetCooperativeLevel(IntPtr hwnd, CooperativeLevel flags)
		{
			return DD_OK;
		}

		UInt32 IDirectDraw7.SetDisplayMode()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.WaitForVerticalBlank()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.GetAvailableVidMem(ref DDSCAPS2 DDSCaps, out UInt32 total, out UInt32 free)
		{
			// Reports no video memory, where DirectDraw reports the card's total and free amounts.
			total = 0;
			free = 0;
			return DD_OK;
		}

		UInt32 IDirectDraw7.GetSurfaceFromDC()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.RestoreAllSurfaces()
		{
			return DD_OK;
		}

		UInt32 IDirectDraw7.TestCooperativeLevel()
		{
			return DD_OK;
		}

		UInt32 IDirectDraw7.GetDeviceIdentifier(ref DDDEVICEIDENTIFIER2 lpDDDeviceIdentifier, UInt32 dwFlags)
		{
			// Only the two strings are filled; the vendor, device and revision ids and the GUIDs
			// keep whatever the caller passed in.
			lpDDDeviceIdentifier.szDriver = pad("managed");
			lpDDDeviceIdentifier.szDescription = pad("DirectDraw stand-in (system memory)");
			return DD_OK;
		}

		UInt32 IDirectDraw7.StartModeTest()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDraw7.EvaluateMode()
		{
			return DDERR_UNSUPPORTED;
		}
	}

	/// <summary>
	/// A surface in memory: 4 bytes a pixel, or YV12 (Y plane, then V and U at a quarter each).
	/// </summary>
	public class DirectDrawSurfaceStandin : IDirectDrawSurface7, IDisposable
	{
		const UInt32 DD_OK = DirectDraw7.DD_OK;
		const UInt32 DDERR_UNSUPPORTED = DirectDraw7.DDERR_UNSUPPORTED;
		const UInt32 DDERR_INVALIDPARAMS = DirectDraw7.DDERR_INVALIDPARAMS;
		internal static readonly int YV12 = 'Y' | ('V' << 8) | ('1' << 16) | ('2' << 24);

		private readonly int width, height, pitch;
		private readonly bool yv12, primary;
		private readonly IntPtr memory;
		private DirectDrawClipperStandin clipper;
		private DDCOLORKEY colorKey;
		private bool hasColorKey;
		private Bitmap dcBitmap;
		private Graphics dcGraphics;

		public DirectDrawSurfaceStandin(int width, int height, bool yv12, bool primary)
		{
			this.width = width;
			this.height = height;
			this.yv12 = yv12;
			this.primary = primary;
			pitch = yv12 ? width : width * 4;
			int size = yv12 ? width * height * 3 / 2 : pitch * height;
			memory = Marshal.AllocHGlobal(size);
			for (int i = 0; i < size; i++)
				Marshal.WriteByte(memory, i, yv12 && i >= width * height ? (byte)128 : (byte)0);
		}

		internal int Width { get { return width; } }
		internal int Height { get { return height; } }

		private DirectDrawSurfaceCapsFlags caps()
		{
			return DirectDrawSurfaceCapsFlags.SYSTEMMEMORY |
				(primary ? DirectDrawSurfaceCapsFlags.PRIMARYSURFACE : DirectDrawSurfaceCapsFlags.OFFSCREENPLAIN);
		}

		private static DDPIXELFORMAT pixelFormatOf(bool yv12)
		{
			var format = new DDPIXELFORMAT();
			format.dwSize = Marshal.SizeOf(format);
			if (yv12)
			{
				format.dwFlags = PixelFormatFlags.DDPF_FOURCC;
				format.dwFourCC = YV12;
			}
			else
			{
				format.dwRGBBitCount = 32;
				format.dwRBitMask = 0xFF0000;
				format.dwGBitMask = 0xFF00;
				format.dwBBitMask = 0xFF;
			}
			return format;
		}

		private DDSURFACEDESC2 describe()
		{
			var desc = new DDSURFACEDESC2();
			desc.dwSize = Marshal.SizeOf(desc);
			desc.dwFlags = DirectDrawSurfaceDescriptionFlags.CAPS | DirectDrawSurfaceDescriptionFlags.WIDTH |
				DirectDrawSurfaceDescriptionFlags.HEIGHT | DirectDrawSurfaceDescriptionFlags.PITCH |
				DirectDrawSurfaceDescriptionFlags.PIXELFORMAT;
			desc.dwWidth = width;
			desc.dwHeight = height;
			desc.lPitch = pitch;
			desc.lpSurface = memory;
			desc.ddpfPixelFormat = pixelFormatOf(yv12);
			desc.ddsCaps.dwCaps = caps();
			return desc;
		}

		/// <summary>
		/// The pixel at x,y as 0x00RRGGBB (YV12 turned into RGB).
		/// </summary>
		internal int PixelAt(int x, int y)
		{
			if (!yv12)
				return Marshal.ReadInt32(memory, y * pitch + x * 4) & 0xFFFFFF;
			int Y = Marshal.ReadByte(memory, y * width + x);
			int chroma = (y / 2) * (width / 2) + x / 2;
			int V = Marshal.ReadByte(memory, width * height + chroma) - 128;
			int U = Marshal.ReadByte(memory, width * height + (width / 2) * (height / 2) + chroma) - 128;
			int r = clamp(Y + (1436 * V >> 10));
			int g = clamp(Y - ((352 * U + 731 * V) >> 10));
			int b = clamp(Y + (1815 * U >> 10));
			return (r << 16) | (g << 8) | b;
		}

		private static int clamp(int v)
		{
			return v < 0 ? 0 : v > 255 ? 255 : v;
		}

		private void setPixel(int x, int y, int rgb)
		{
			if (!yv12)
			{
				Marshal.WriteInt32(memory, y * pitch + x * 4, rgb);
				return;
			}
			int r = (rgb >> 16) & 0xFF, g = (rgb >> 8) & 0xFF, b = rgb & 0xFF;
			Marshal.WriteByte(memory, y * width + x, (byte)clamp((77 * r + 150 * g + 29 * b) >> 8));
			if ((x & 1) == 0 && (y & 1) == 0)
			{
				int chroma = (y / 2) * (width / 2) + x / 2;
				Marshal.WriteByte(memory, width * height + chroma, (byte)clamp(((128 * r - 107 * g - 21 * b) >> 8) + 128));
				Marshal.WriteByte(memory, width * height + (width / 2) * (height / 2) + chroma, (byte)clamp(((-43 * r - 85 * g + 128 * b) >> 8) + 128));
			}
		}

		private void fill(RECT rect, uint color)
		{
			for (int y = Math.Max(0, rect.top); y < Math.Min(height, rect.bottom); y++)
				for (int x = Math.Max(0, rect.left); x < Math.Min(width, rect.right); x++)
					setPixel(x, y, (int)color & 0xFFFFFF);
		}

		/// <summary>
		/// Scales srcRect of the source into destRect (nearest pixel); with the key, pixels of the
		/// source's colour key are left out.
		/// </summary>
		private void copy(RECT destRect, DirectDrawSurfaceStandin source, RECT srcRect, bool useKey)
		{
			int dw = destRect.right - destRect.left, dh = destRect.bottom - destRect.top;
			int sw = srcRect.right - srcRect.left, sh = srcRect.bottom - srcRect.top;
			if (dw <= 0 || dh <= 0 || sw <= 0 || sh <= 0)
				return;
			int key = source.colorKey.dwColorSpaceLowValue & 0xFFFFFF;
			useKey &= source.hasColorKey;
			for (int y = Math.Max(0, destRect.top); y < Math.Min(height, destRect.bottom); y++)
			{
				int sy = srcRect.top + (y - destRect.top) * sh / dh;
				if (sy < 0 || sy >= source.height)
					continue;
				for (int x = Math.Max(0, destRect.left); x < Math.Min(width, destRect.right); x++)
				{
					int sx = srcRect.left + (x - destRect.left) * sw / dw;
					if (sx < 0 || sx >= source.width)
						continue;
					int rgb = source.PixelAt(sx, sy);
					if (!useKey || rgb != key)
						setPixel(x, y, rgb);
				}
			}
			if (primary && clipper != null)
				clipper.Present(this);
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(memory);
		}

		UInt32 IDirectDrawSurface7.AddAttachedSurface()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.AddOverlayDirtyRect()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.Blt(ref RECT destRect, IDirectDrawSurface7 srcSurface, ref RECT srcRect, BltFlags flags, IntPtr fx)
		{
			// The fill colour is read as 0x00RRGGBB and converted for YV12, while DirectDraw
			// writes dwFillColor as a raw value in the destination's format. No clip list is
			// applied.
			if ((flags & BltFlags.COLORFILL) != 0)
			{
				var blt = (DDBLTFX)Marshal.PtrToStructure(fx, typeof(DDBLTFX));
				fill(destRect, blt.dwFillColor);
				return DD_OK;
			}
			var source = srcSurface as DirectDrawSurfaceStandin;
			if (source == null)
				return DDERR_INVALIDPARAMS;
			copy(destRect, source, srcRect, (flags & BltFlags.KEYSRC) != 0);
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.BltBatch()
		{
			return DDERR_UNSUPPORTED;
		}

		/// <summary>
		/// The copy goes ahead even with a clipper attached, where DirectDraw's BltFast fails with
		/// DDERR_BLTFASTCANTCLIP.
		/// </summary>
		UInt32 IDirectDrawSurface7.BltFast(Int32 x, Int32 y, IDirectDrawSurface7 srcSurface, ref RECT srcRect, BltFastFlags flags)
		{
			var source = srcSurface as DirectDrawSurfaceStandin;
			if (source == null)
				return DDERR_INVALIDPARAMS;
			var dest = new RECT(x, y, x + srcRect.right - srcRect.left, y + srcRect.bottom - srcRect.top);
			copy(dest, source, srcRect, (flags & BltFastFlags.SRCCOLORKEY) != 0);
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.DeleteAttachedSurface()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.EnumAttachedSurfaces()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.EnumOverlayZOrders()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.Flip()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetAttachedSurface()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetBltStatus(UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetCaps(out DDSCAPS2 ddsCaps)
		{
			ddsCaps = new DDSCAPS2();
			ddsCaps.dwCaps = caps();
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.GetClipper(out IDirectDrawClipper clipper)
		{
			// With no clipper attached this gives null and DD_OK; DirectDraw returns
			// DDERR_NOCLIPPERATTACHED.
			clipper = this.clipper;
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.GetColorKey(UInt32 flags, out DDCOLORKEY colorKey)
		{
			// Gives the last key set, whatever the flags ask for, and DD_OK even when none was
			// set, where DirectDraw answers DDERR_NOCOLORKEY.
			colorKey = this.colorKey;
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.GetDC(out IntPtr hdc)
		{
			hdc = IntPtr.Zero;
			if (yv12)
				return DDERR_UNSUPPORTED;
			dcBitmap = new Bitmap(width, height, pitch, PixelFormat.Format32bppRgb, memory);
			dcGraphics = Graphics.FromImage(dcBitmap);
			hdc = dcGraphics.GetHdc();
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.GetFlipStatus(UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetOverlayPosition()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetPalette()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetPixelFormat(out DDPIXELFORMAT pixelFormat)
		{
			pixelFormat = pixelFormatOf(yv12);
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.GetSurfaceDesc(out DDSURFACEDESC2 surfaceDesc)
		{
			surfaceDesc = describe();
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.Initialize(IDirectDraw7 directDraw, ref DDSURFACEDESC2 surfaceDesc)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.IsLost()
		{
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.Lock(IntPtr destRect, ref DDSURFACEDESC2 surfaceDesc, LockFlags flags, IntPtr hEvent)
		{
			// The rectangle and flags are ignored, so lpSurface always points at the whole
			// surface's top-left; DirectDraw points it at the locked rectangle's corner.
			surfaceDesc = describe();
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.ReleaseDC(IntPtr hdc)
		{
			if (dcGraphics == null)
				return DDERR_INVALIDPARAMS;
			dcGraphics.ReleaseHdc(hdc);
			dcGraphics.Dispose();
			dcBitmap.Dispose();
			dcGraphics = null;
			dcBitmap = null;
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.Restore()
		{
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.SetClipper(IDirectDrawClipper clipper)
		{
			this.clipper = clipper as DirectDrawClipperStandin;
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.SetColorKey(ColorKeyFlags flags, ref DDCOLORKEY colorKey)
		{
			this.colorKey = colorKey;
			hasColorKey = true;
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.SetOverlayPosition(Int32 x, Int32 y)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.SetPalette()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.Unlock(IntPtr rect)
		{
			if (primary && clipper != null)
				clipper.Present(this);
			return DD_OK;
		}

		UInt32 IDirectDrawSurface7.UpdateOverlay()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.UpdateOverlayDisplay()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.UpdateOverlayZOrder()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetDDInterface(ref IntPtr iUnknown)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.PageLock(UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.PageUnlock(UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.SetSurfaceDesc(ref DDSURFACEDESC2 surfaceDesc, UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.SetPrivateData()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetPrivateData()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.FreePrivateData()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetUniquenessValue(out UInt32 uniquenessValue)
		{
			uniquenessValue = default(UInt32);
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.ChangeUniquenessValue()
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.SetPriority(UInt32 value)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetPriority(out UInt32 value)
		{
			value = default(UInt32);
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.SetLOD(UInt32 value)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawSurface7.GetLOD(ref UInt32 value)
		{
			return DDERR_UNSUPPORTED;
		}
	}

	/// <summary>
	/// Ties the primary surface to a window: what is drawn there is painted into the window.
	/// </summary>
	public class DirectDrawClipperStandin : IDirectDrawClipper
	{
		const UInt32 DD_OK = DirectDraw7.DD_OK;
		const UInt32 DDERR_UNSUPPORTED = DirectDraw7.DDERR_UNSUPPORTED;
		private IntPtr hwnd;

		/// <summary>
		/// Paints the window's part of the primary surface (screen coordinates) into the window.
		/// </summary>
		internal void Present(DirectDrawSurfaceStandin primary)
		{
			Control control = hwnd == IntPtr.Zero ? null : Control.FromHandle(hwnd);
			if (control == null || control.IsDisposed || !control.IsHandleCreated)
				return;
			try
			{
				Rectangle bounds = control.RectangleToScreen(control.ClientRectangle);
				using (var bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppRgb))
				{
					for (int y = 0; y < bounds.Height; y++)
						for (int x = 0; x < bounds.Width; x++)
						{
							int sx = bounds.X + x, sy = bounds.Y + y;
							if (sx >= 0 && sy >= 0 && sx < primary.Width && sy < primary.Height)
								bitmap.SetPixel(x, y, Color.FromArgb(unchecked((int)0xFF000000) | primary.PixelAt(sx, sy)));
						}
					using (var graphics = control.CreateGraphics())
						graphics.DrawImageUnscaled(bitmap, 0, 0);
				}
			}
			catch (Exception)
			{
				// the window went away while drawing
			}
		}

		UInt32 IDirectDrawClipper.GetClipList(ref RECT rect, IntPtr rgnData, ref UInt32 size)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawClipper.GetHWnd(ref IntPtr hwnd)
		{
			hwnd = this.hwnd;
			return DD_OK;
		}

		UInt32 IDirectDrawClipper.Initialize(IDirectDraw7 directDraw, UInt32 flags)
		{
			return DD_OK;
		}

		UInt32 IDirectDrawClipper.IsClipListChanged(out bool changed)
		{
			changed = false;
			return DD_OK;
		}

		UInt32 IDirectDrawClipper.SetClipList(IntPtr rgnData, UInt32 flags)
		{
			return DDERR_UNSUPPORTED;
		}

		UInt32 IDirectDrawClipper.SetHWnd(UInt32 flags, IntPtr HWND)
		{
			hwnd = HWND;
			return DD_OK;
		}
	}
}
