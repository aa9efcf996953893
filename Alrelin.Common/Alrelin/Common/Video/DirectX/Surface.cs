/*
 * Wraps a DirectDraw IDirectDrawSurface7. It creates primary and offscreen surfaces, copies
 * between surfaces with Blt and BltFast, fills colors, locks raw memory and draws with GDI+.
 * Native results go through HResultHelper.CheckHresult, so failures become DDException, apart from
 * the few calls that ignore or swallow them. GDI+ drawing needs CreateContext first: it takes the
 * surface DC, wraps it in a Graphics with one reusable pen and brush, and FreeContext must follow
 * to release the DC. The write-only color, width, style and font properties only store values;
 * each draw call copies them onto the shared pen or brush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using DirectDrawInterfaces;

namespace Alrelin.Common.Video.DirectX
{
	/// <summary>
	/// Summary description for Surface.
	/// </summary>
	public class Surface : IDisposable
	{
		private IDirectDrawSurface7 surface;
		/// <summary>
		/// Equals HResultHelper.MAKE_DDHRESULT(450); IsLost compares the native result against it.
		/// </summary>
		public const uint DDERR_SURFACELOST = 0x887601C2;

		// Контекст
		private SurfaceContext _currentContex = null;

		private bool isYUV;
		/// <summary>
		/// Taken from the description the driver returns after creation, not from the requested
		/// size.
		/// </summary>
		private	int width;
		private	int height;

		/// <summary>
		/// Drawing state read by the GDI+ routines on each call, and by SurfaceContext once when it
		/// is built.
		/// </summary>
		private Color foreColor; 
		private Color fillColor;
		private DashStyle drawStyle;
		private int drawWidth;
		private Font font;

		/// <param name="surface">IDirectDrawSurface7</param>
		protected Surface(IDirectDrawSurface7 surface, ref DDSURFACEDESC2 desc)
		{
			this.surface = surface;
			this.setSurfaceBounds(ref desc);
		}

		/// <summary>
		/// Creates the screen's primary surface. videoMemory is in and out: false on entry forces
		/// system memory, and on return it reports where the driver actually placed the surface.
		/// Each color output is a channel mask with alpha forced to 0xFF. For example, a 565 format
		/// with red mask 0xF800 gives red 0xFF00F800.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public static Surface CreatePrimarySurface(Device device, ref bool videoMemory, out Color red, out Color green, out Color blue, out int rgbBitCount)
		{
			DDSURFACEDESC2 desc = new DDSURFACEDESC2();
			desc.dwSize = Marshal.SizeOf(desc);
			desc.dwFlags = DirectDrawSurfaceDescriptionFlags.CAPS;
			desc.ddsCaps.dwCaps = DirectDrawSurfaceCapsFlags.PRIMARYSURFACE;
			if(!videoMemory)
				desc.ddsCaps.dwCaps |= DirectDrawSurfaceCapsFlags.SYSTEMMEMORY;

			IDirectDrawSurface7 surface = null;
			HResultHelper.CheckHresult(device.internalDevice.CreateSurface(ref desc, ref surface, IntPtr.Zero));
			// The driver fills in the real caps and size, so videoMemory and the cached bounds
			// come from this read-back, not from the request.
			HResultHelper.CheckHresult(surface.GetSurfaceDesc(out desc));
			videoMemory = (desc.ddsCaps.dwCaps & DirectDrawSurfaceCapsFlags.SYSTEMMEMORY) == 0;

			DDPIXELFORMAT pixelFormat = new DDPIXELFORMAT();
			pixelFormat.dwSize = Marshal.SizeOf(pixelFormat);
			HResultHelper.CheckHresult(surface.GetPixelFormat(out pixelFormat));
			
			// unchecked is needed because 0xFF000000 does not fit in a signed int.
			int alpha = unchecked((int)0xFF000000);
			red = Color.FromArgb(unchecked(alpha | pixelFormat.dwRBitMask));
			blue = Color.FromArgb(unchecked(alpha | pixelFormat.dwBBitMask));
			green = Color.FromArgb(unchecked(alpha | pixelFormat.dwGBitMask));
			rgbBitCount = pixelFormat.dwRGBBitCount;

			return new Surface(surface, ref desc);
		}

		/// <summary>
		/// Creates an offscreen plain surface. videoMemory works as in CreatePrimarySurface.
		/// </summary>
		public Surface(Device device, int width, int height, ref bool videoMemory, bool YUV)
		{
			DDSURFACEDESC2 desc = new DDSURFACEDESC2();
			desc.dwSize = Marshal.SizeOf(desc);
			desc.dwFlags = DirectDrawSurfaceDescriptionFlags.CAPS | DirectDrawSurfaceDescriptionFlags.HEIGHT | DirectDrawSurfaceDescriptionFlags.WIDTH;
			desc.dwWidth = width;
			desc.dwHeight = height;
			desc.ddsCaps.dwCaps = DirectDrawSurfaceCapsFlags.OFFSCREENPLAIN;
			if(!videoMemory)
				desc.ddsCaps.dwCaps |= DirectDrawSurfaceCapsFlags.SYSTEMMEMORY;

			// Asks for the YV12 FourCC format instead of the display format. If the driver refuses
			// it, CreateSurface fails and CheckHresult throws.
			if(YUV)
			{
				desc.dwFlags |= DirectDrawSurfaceDescriptionFlags.PIXELFORMAT;
				desc.ddpfPixelFormat.dwFourCC = Device.YV12;
				desc.ddpfPixelFormat.dwFlags = PixelFormatFlags.DDPF_FOURCC;

			}


			surface = null;
			HResultHelper.CheckHresult(device.internalDevice.CreateSurface(ref desc, ref surface, IntPtr.Zero));
			HResultHelper.CheckHresult(surface.GetSurfaceDesc(out desc));
			videoMemory = (desc.ddsCaps.dwCaps & DirectDrawSurfaceCapsFlags.SYSTEMMEMORY) == 0;
			isYUV = YUV;

			this.setSurfaceBounds(ref desc);
		}

		private void setSurfaceBounds(ref DDSURFACEDESC2 desc)
		{
			width = desc.dwWidth;
			height = desc.dwHeight;
		}

		public Clipper Clipper
		{
			set
			{
				// Passing null detaches any clipper from the surface.
				this.surface.SetClipper(value != null ? value.internalClipper : null);
			}
		}

		
		/// <summary>
		/// Pair each call with FreeContext, which releases the DC. DrawText and the drawing
		/// routines read _currentContex and need it set.
		/// </summary>
		public void CreateContext()
		{
			_currentContex = new SurfaceContext( this);
		}

		public void FreeContext()
		{
			if( _currentContex != null)
			{
				_currentContex.Dispose();
				_currentContex = null;
			}
		}

		public bool IsYUV
		{
			get { return this.isYUV; }
		}
		public int Width
		{
			get{return this.width;}
		}

		public int Height
		{
			get{return this.height;}
		}

		public bool IsLost
		{
			// IsLost returns an HRESULT; only the surface-lost code counts as lost, so any other
			// failure reads as not lost.
			get {return this.surface.IsLost() == DDERR_SURFACELOST;}
		}

		public void Restore()
		{
			// The result of Restore is not checked. Restore brings back the memory but not the
			// pixels, which must be drawn again.
			this.surface.Restore();
		}

		public Color ForeColor
		{
			set { this.foreColor = value;}
		}

		public Color FillColor
		{
			set { this.fillColor = value;}
		}

		public DashStyle DrawStyle
		{
			set { this.drawStyle = value;}
		}

		public int DrawWidth
		{
			set { this.drawWidth = value;}
		}

		public Font Font
		{
			set { this.font = value;}
		}

		public void SetColorKey(DDCOLORKEY colorKey)
		{
			// SRCBLT keys apply only to Blt calls that pass KEYSRC, as the Draw overloads do when
			// transparent is true.
			HResultHelper.CheckHresult(surface.SetColorKey(ColorKeyFlags.SRCBLT, ref colorKey));
		}

		public void SetColorKey(Color color)
		{
			DDCOLORKEY colorKey = new DDCOLORKEY();
			// Low and high get the same value, so exactly one value is keyed. The ARGB integer,
			// alpha included, is passed as is and not converted to the surface pixel format.
			colorKey.dwColorSpaceHighValue = colorKey.dwColorSpaceLowValue = color.ToArgb();
			this.SetColorKey(colorKey);
		}

		public void Draw(Rectangle destRectangle, Surface sourceSurface, Rectangle sourceRectangle, bool transparent)
		{
			// WAIT makes Blt wait while the blitter is busy instead of failing. The two rectangles
			// may differ in size, in which case the copy is stretched.
			BltFlags flags = BltFlags.WAIT;
			if(transparent)
				flags |= BltFlags.KEYSRC;

			RECT rcDest = new RECT(destRectangle);
			RECT rcSrc = new RECT(sourceRectangle);

			HResultHelper.CheckHresult(this.surface.Blt(
				ref rcDest, 
				sourceSurface.surface, 
				ref rcSrc, 
				flags, 
				IntPtr.Zero));
		}

		/// <summary>
		/// Stretches the whole source into destRectangle without color keying. An ArgumentException
		/// from the call is caught and ignored, so that blit is silently skipped.
		/// </summary>
		public void Draw(Rectangle destRectangle, Surface sourceSurface)
		{
			BltFlags flags = BltFlags.WAIT;
			RECT rcDest = new RECT(destRectangle);
			RECT rcSrc = new RECT(0, 0, sourceSurface.Width, sourceSurface.Height);
			try
			{
				HResultHelper.CheckHresult(this.surface.Blt(
					ref rcDest, 
					sourceSurface.surface, 
					ref rcSrc, 
					flags, 
					IntPtr.Zero));
			}
			catch ( ArgumentException)
			{
			}
		}

		/// <summary>
		/// Stretches the whole source over the whole of this surface.
		/// </summary>
		public void Draw(Surface sourceSurface, bool transparent)
		{
			BltFlags flags = BltFlags.WAIT;
			if(transparent)
				flags |= BltFlags.KEYSRC;

			RECT rcSrc = new RECT(0, 0, sourceSurface.Width, sourceSurface.Height);
			RECT rcDest = new RECT(0, 0, this.Width, this.Height);

			HResultHelper.CheckHresult(
				this.surface.Blt(
				ref rcDest, 
				sourceSurface.surface, 
				ref rcSrc, 
				flags, 
				IntPtr.Zero));
		}

		public void DrawFast(int x, int y, Surface sourceSurface)
		{
			// The source is clipped to the target area left from x and y, e.g. a 800x600 source at
			// 0,0 onto a 640x480 target copies 640x480 from the origin.
			RECT rcSrc = new RECT(0, 0, Math.Min(this.Width - x, sourceSurface.Width), Math.Min(this.Height - y, sourceSurface.Height));
			// BltFast copies at the source size without stretching.
			HResultHelper.CheckHresult(surface.BltFast(x, y, sourceSurface.surface, ref rcSrc, BltFastFlags.WAIT));
		}

		/// <summary>
		/// Locks the whole surface. Data is valid only until Unlock, and each successful lock needs
		/// one matching Unlock.
		/// </summary>
		public LockedData Lock()
		{
			DDSURFACEDESC2 surfaceDesc = new DDSURFACEDESC2();
			surfaceDesc.dwSize = Marshal.SizeOf(surfaceDesc);
			HResultHelper.CheckHresult(surface.Lock(IntPtr.Zero, ref surfaceDesc, LockFlags.NOSYSLOCK, IntPtr.Zero));
			return new LockedData(surfaceDesc.lpSurface, surfaceDesc.lPitch, surfaceDesc.dwWidth, surfaceDesc.dwHeight);
		}

		/// <summary>
		/// Same as Lock, but it declares read-only access, so the surface must not be written
		/// through Data.
		/// </summary>
		public LockedData LockReadOnly()
		{
			DDSURFACEDESC2 surfaceDesc = new DDSURFACEDESC2();
			surfaceDesc.dwSize = Marshal.SizeOf(surfaceDesc);
			HResultHelper.CheckHresult(surface.Lock(IntPtr.Zero, ref surfaceDesc, LockFlags.READONLY | LockFlags.NOSYSLOCK, IntPtr.Zero));
			return new LockedData(surfaceDesc.lpSurface, surfaceDesc.lPitch, surfaceDesc.dwWidth, surfaceDesc.dwHeight);
		}

		/// <summary>
		/// Same as Lock, but it declares write-only access, so the existing contents should not be
		/// read through Data.
		/// </summary>
		public LockedData LockWriteOnly()
		{
			DDSURFACEDESC2 surfaceDesc = new DDSURFACEDESC2();
			surfaceDesc.dwSize = Marshal.SizeOf(surfaceDesc);
			HResultHelper.CheckHresult(surface.Lock(IntPtr.Zero, ref surfaceDesc, LockFlags.WRITEONLY | LockFlags.NOSYSLOCK, IntPtr.Zero));
			return new LockedData(surfaceDesc.lpSurface, surfaceDesc.lPitch, surfaceDesc.dwWidth, surfaceDesc.dwHeight);
		}

		public void Unlock()
		{
			HResultHelper.CheckHresult(surface.Unlock(IntPtr.Zero));
		}

		/// <summary>
		/// Needs an active context and a Font set beforehand; DrawString throws when the font is
		/// null. The shared brush takes the current ForeColor on each call.
		/// </summary>
		public void DrawText(int x, int y, string text)
		{
			Graphics g = _currentContex.Graphics;
			
			SolidBrush b = _currentContex.TextBrush;
			b.Color = this.foreColor;

			g.DrawString(text, this.font, b, x, y);
		}

		#region drawing routines
		/// <summary>
		/// Reconfigures the single shared pen from the current state, so settings changed after
		/// CreateContext still apply.
		/// </summary>
		private Pen GetCurrentContextPen()
		{
			Pen pen = _currentContex.Pen;
			
			pen.Color = this.foreColor;
			pen.Width = this.drawWidth;
			pen.DashStyle = this.drawStyle;

			return pen;
		}

		public void DrawLine(int x1, int y1, int x2, int y2)
		{
			Graphics g = _currentContex.Graphics;
			Pen pen = this.GetCurrentContextPen();
			g.DrawLine(pen, x1, y1, x2, y2);
		}

		public void DrawBox(ref Rectangle rect)
		{
			Graphics g = _currentContex.Graphics;
			Pen pen = this.GetCurrentContextPen();
			g.DrawRectangle(pen, rect);
		}

		public void DrawLines(Point[] points)
		{
			Graphics g = _currentContex.Graphics;
			Pen pen = this.GetCurrentContextPen();
			g.DrawLines(pen, points);
		}

		public void DrawPolygon(Point[] points)
		{
			Graphics g = _currentContex.Graphics;
			Pen pen = this.GetCurrentContextPen();
			g.DrawPolygon(pen, points);
		}

		public void DrawRectangles(Rectangle[] rects)
		{
			Graphics g = _currentContex.Graphics;
			Pen pen = this.GetCurrentContextPen();
			g.DrawRectangles(pen, rects);
		}
		#endregion //drawing routines

		/// <summary>
		/// DirectDraw keeps the surface locked while its DC is out, so each GetDc needs a matching
		/// ReleaseDc before blits or locks on this surface.
		/// </summary>
		public IntPtr GetDc()
		{
			IntPtr hDC;
			HResultHelper.CheckHresult(surface.GetDC(out hDC));
			return hDC;
		}

		public void ReleaseDc(IntPtr hDC)
		{
			HResultHelper.CheckHresult(surface.ReleaseDC(hDC));
		}

		/// <summary>
		/// Used by SurfaceContext.Dispose so that cleanup does not throw. The HRESULT is ignored
		/// and exceptions are swallowed.
		/// </summary>
		public void ReleaseDcSafe(IntPtr hDC)
		{
			try
			{
				surface.ReleaseDC(hDC);
			}
			catch 
			{ 
			}
		
		}

		public void Dispose()
		{
			// Releases only the COM surface. An open context is not freed here, so call
			// FreeContext before this.
			Marshal.ReleaseComObject(this.surface);
		}

		public void ColorFill(Color fillColor)
		{
			RECT rect = new RECT(0, 0, this.Width, this.Height);
			this.colorFillRGB(ref rect, fillColor);
		}

		public void ColorFill(Rectangle rect, Color fillColor)
		{
			RECT rc = new RECT(rect);
			this.colorFillRGB(ref rc, fillColor);
		}

		/// <summary>
		/// Passes a DDBLTFX through unmanaged memory to a COLORFILL Blt. There is no source
		/// surface, and the same rectangle is given as source and destination. The fill value is
		/// the raw ARGB integer. Any failure, including DDException, is swallowed, so a failed fill
		/// leaves the surface unchanged without notice.
		/// </summary>
		private void colorFillRGB(ref RECT destRect, Color fillColor)
		{
			DDBLTFX colorFiller = new DDBLTFX();
			colorFiller.dwSize = Marshal.SizeOf(colorFiller);
			colorFiller.dwFillColor = (uint)fillColor.ToArgb();
			IntPtr buffer = Marshal.AllocHGlobal(colorFiller.dwSize);
			try
			{
				Marshal.StructureToPtr(colorFiller, buffer, false);
				HResultHelper.CheckHresult(this.surface.Blt(ref destRect, null, ref destRect, BltFlags.COLORFILL, buffer));
			}
			catch(Exception)
			{
			
			}
			finally
			{
				if(buffer != IntPtr.Zero)
					Marshal.FreeHGlobal(buffer);
			}

		}


		#region SurfaceContext
		/// <summary>
		/// Внутренний класс, для работы с контекстом.
		/// Это сделано для того, чтобы иметь возможность вызывать функцию Flip(), которая
		/// запрашивает контекст в потоке обработки изображений.
		/// </summary>
		public class SurfaceContext : IDisposable
		{
			Surface _owner = null;
			Graphics _graphics;
			Pen _pen;
			SolidBrush _textBrush;
			IntPtr _hdc = IntPtr.Zero;

			#region properties
			public Graphics Graphics
			{
				get	{ return _graphics;}
			}

			public Pen Pen
			{
				get { return _pen; }
			}

			public SolidBrush TextBrush
			{
				get { return _textBrush;}
			}
			#endregion

			#region ctors
			/// <summary>
			/// Takes the DC first because Graphics.FromHdc needs it. The pen and brush start from
			/// the owner's current color and width, and the draw calls overwrite them.
			/// </summary>
			public SurfaceContext(Surface surface)
			{
				_owner = surface;

				_hdc = _owner.GetDc();
				_graphics = Graphics.FromHdc(_hdc);
				_pen = new Pen(_owner.foreColor, _owner.drawWidth);
				_textBrush = new SolidBrush(_owner.foreColor);
			}
			#endregion

		
			#region Dispose
			/// <summary>
			/// Disposes the Graphics before releasing the DC it was made from. Each field is
			/// nulled, so a second Dispose does nothing.
			/// </summary>
			public void Dispose()
			{
				if(_graphics != null)
				{
					_graphics.Dispose();
					_graphics = null;
				}

				if(_pen != null)
				{
					_pen.Dispose();
					_pen = null;
				}

				if(_textBrush != null)
				{
					_textBrush.Dispose();
					_textBrush = null;
				}
				
				if(_hdc != IntPtr.Zero)
				{
					_owner.ReleaseDcSafe(_hdc);
					_hdc = IntPtr.Zero;
				}
			}
			#endregion
			
		}
		#endregion
	}
}
