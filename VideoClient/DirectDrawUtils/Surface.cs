/*
 * Wraps one DirectDraw surface: either the primary display, or an offscreen plain surface holding
 * RGB or YV12 pixels. Blt and BltFast copy rectangles between Surface objects, COLORFILL blits
 * paint RGB areas, and GDI+ draws on a DC taken with GetDc and returned with ReleaseDc. That
 * drawing uses the pen and font state set through write-only properties. YV12 data is written
 * directly after a lock: a Y plane of Pitch*Height bytes, then two chroma planes a quarter that
 * size, with one chroma byte per 2x2 block. Each Lock call must be matched by Unlock.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using DirectDrawInterfaces;
using System.Runtime.InteropServices;
using Codecs;
using commonUtils;

namespace DirectDrawUtils
{
    public class Surface : System.IDisposable
	{
        /// <summary>
        /// The underlying DirectDraw surface; every blit, lock, DC and color-key call goes through
        /// it.
        /// </summary>
        private IDirectDrawSurface7 surface;
		// если поверхность представляет RGBA, то флаг false. 
        // Для поверхностей хранящих YUV данные, необходимо указывать, что это YUV, чтобы корректно использовать методы Blt
        private bool isYUV;
        /// <summary>
        /// Surface size as reported back by the driver after creation, not as requested.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// HRESULT that IsLost returns when the surface memory has been lost.
        /// </summary>
        public const uint DDERR_SURFACELOST = 0x887601C2;

        /// <summary>
        /// Drawing state read by the GDI methods below; it is set only through the write-only
        /// properties, so unset values keep their defaults and Font stays null.
        /// </summary>
        private Color foreColor;
        private Color fillColor;
        private DashStyle drawStyle;
        private int drawWidth;
        private Font font;

        /// <summary>
        /// Used for the primary surface; isYUV stays false.
        /// </summary>
        protected Surface(IDirectDrawSurface7 surface, ref DDSURFACEDESC2 desc)
		{
			this.surface = surface;

            setSurfaceBounds( ref desc );
		}

        /// <summary>
        /// videoMemory is both input and output: false on input adds the system-memory cap, and on
        /// return it is true only if the created surface lacks that cap.
        /// </summary>
        public static Surface createPrimarySurface(Device device, ref bool videoMemory, 
            out Color red, out Color green, out Color blue, out int rgbBitCount)
        {
            DDSURFACEDESC2 surfaceDesc = new DDSURFACEDESC2();
            surfaceDesc.dwSize = Marshal.SizeOf(surfaceDesc);
            surfaceDesc.dwFlags = DirectDrawSurfaceDescriptionFlags.CAPS;
            surfaceDesc.ddsCaps.dwCaps = DirectDrawSurfaceCapsFlags.PRIMARYSURFACE;
            if (!videoMemory)
            {
                surfaceDesc.ddsCaps.dwCaps |= DirectDrawSurfaceCapsFlags.SYSTEMMEMORY;
            }

            IDirectDrawSurface7 surfaceInterface = null;
            // The request carries only caps; the full description, including the size, is read
            // back from the surface afterwards.
            Marshal.ThrowExceptionForHR((int)device.internalDevice.CreateSurface(ref surfaceDesc, ref surfaceInterface, IntPtr.Zero));

            surfaceInterface.GetSurfaceDesc( out surfaceDesc );

            videoMemory = ( surfaceDesc.ddsCaps.dwCaps & DirectDrawSurfaceCapsFlags.SYSTEMMEMORY ) == 0;

            // извлекаем формат пиксела
            DDPIXELFORMAT pixelFormat = new DDPIXELFORMAT();
            pixelFormat.dwSize = Marshal.SizeOf( pixelFormat );
            surfaceInterface.GetPixelFormat( out pixelFormat );

            // Each channel mask gets a full alpha byte so it becomes an opaque Color whose ARGB
            // value equals the mask; for example, a mask 0x00FF0000 gives R 255, G 0, B 0.
            int alphaMask = unchecked( (int)0xFF000000 );
            red = Color.FromArgb( alphaMask | pixelFormat.dwRBitMask );
            blue = Color.FromArgb( alphaMask | pixelFormat.dwBBitMask );
            green = Color.FromArgb( alphaMask | pixelFormat.dwGBitMask );
            rgbBitCount = pixelFormat.dwRGBBitCount;

            return new Surface( surfaceInterface, ref surfaceDesc );
        }

		/// <summary>
		/// Creates an offscreen plain surface; with YUV set the pixel format is the YV12 FourCC,
		/// otherwise no pixel format is requested.
		/// </summary>
		public Surface(Device device, int width, int height, ref bool videoMemory, bool YUV)
		{
			DDSURFACEDESC2 surfaceDesc = new DDSURFACEDESC2();
			surfaceDesc.dwSize = Marshal.SizeOf( surfaceDesc );
			surfaceDesc.dwFlags = DirectDrawSurfaceDescriptionFlags.CAPS |
				DirectDrawSurfaceDescriptionFlags.HEIGHT | DirectDrawSurfaceDescriptionFlags.WIDTH;
			surfaceDesc.dwWidth = width;
			surfaceDesc.dwHeight = height;
			surfaceDesc.ddsCaps.dwCaps = DirectDrawSurfaceCapsFlags.OFFSCREENPLAIN;
            if ( !videoMemory )
            {
                surfaceDesc.ddsCaps.dwCaps |= DirectDrawSurfaceCapsFlags.SYSTEMMEMORY;
            }

            if (YUV)
			{
				surfaceDesc.dwFlags |= DirectDrawSurfaceDescriptionFlags.PIXELFORMAT;
				surfaceDesc.ddpfPixelFormat.dwFourCC = Device.YV12;
				surfaceDesc.ddpfPixelFormat.dwFlags = PixelFormatFlags.DDPF_FOURCC;
			}

			surface = null;
            Marshal.ThrowExceptionForHR( (int)device.internalDevice.CreateSurface( ref surfaceDesc, ref surface, IntPtr.Zero ) );

            surface.GetSurfaceDesc( out surfaceDesc );

            // As in createPrimarySurface, videoMemory reports where the surface was actually
            // placed.
            videoMemory = ( surfaceDesc.ddsCaps.dwCaps & DirectDrawSurfaceCapsFlags.SYSTEMMEMORY ) == 0;
            isYUV = YUV;

            setSurfaceBounds( ref surfaceDesc );
		}

        private void setSurfaceBounds(ref DDSURFACEDESC2 desc)
        {
            width = desc.dwWidth;
            height = desc.dwHeight;
        }

		/// <summary>
		/// Passing null detaches any clipper.
		/// </summary>
		public Clipper Clipper
		{
			set
			{
				surface.SetClipper( value != null ? value.internalClipper : null );
			}
		}

		public bool IsYUV
		{
			get
			{
				return isYUV;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// Only the exact DDERR_SURFACELOST code counts as lost; any other return reads as false.
		/// </summary>
		public bool IsLost
		{
			get
			{
                return surface.IsLost() == DDERR_SURFACELOST;
            }
		}

		public void Restore()
		{
			surface.Restore();
		}
        public Color ForeColor
        {
            set
            {
                foreColor = value;
            }
        }

        public Color FillColor
        {
            set
            {
                fillColor = value;
            }
        }

        public DashStyle DrawStyle
        {
            set
            {
                drawStyle = value;
            }
        }

        public int DrawWidth
        {
            set
            {
                drawWidth = value;
            }
        }

        public Font Font
        {
            set
            {
                font = value;
            }
        }

        /// <summary>
        /// Sets the source color key that Draw uses when transparent is true, so it belongs on the
        /// source surface.
        /// </summary>
        public void SetColorKey(DDCOLORKEY colorKey)
        {
            surface.SetColorKey(ColorKeyFlags.SRCBLT, ref colorKey);
        }

        public void SetColorKey(Color color)
        {
            DDCOLORKEY colorKey = new DDCOLORKEY();
            // Low and high get the same value, so exactly one color is keyed; the value is the raw
            // ARGB int, alpha byte included.
            colorKey.dwColorSpaceHighValue = colorKey.dwColorSpaceLowValue = color.ToArgb();
            SetColorKey(colorKey);
        }

        /// <summary>
        /// Copies sourceRectangle of sourceSurface into destRectangle, waiting while the hardware
        /// is busy; with transparent set, source pixels matching the source's color key are
        /// skipped.
        /// </summary>
        public void Draw(Rectangle destRectangle, Surface sourceSurface, Rectangle sourceRectangle, bool transparent)
        {
            BltFlags fillFlag = BltFlags.WAIT;
            if (transparent)
            {
                fillFlag |= BltFlags.KEYSRC;
            }

            RECT destRect = new RECT(destRectangle);
            RECT sourceRect = new RECT(sourceRectangle);

            int hr = (int)surface.Blt(ref destRect, sourceSurface.surface, ref sourceRect, fillFlag, IntPtr.Zero);

            // Only negative HRESULTs are failures; positive success codes pass silently.
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }

        /// <summary>
        /// Both rectangles are cut to their common size while keeping their top-left corners: a
        /// 100x50 destination and an 80x60 source both become 80x50.
        /// </summary>
        public void DrawRotation90(Rectangle destRectangle, Surface sourceSurface, Rectangle sourceRectangle)
        {
            int width = Math.Min(destRectangle.Width, sourceRectangle.Width);
            int height = Math.Min(destRectangle.Height, sourceRectangle.Height);

            destRectangle.Width = sourceRectangle.Width = width;
            destRectangle.Height = sourceRectangle.Height = height;

            RECT destRect = new RECT(destRectangle);
            RECT sourceRect = new RECT(sourceRectangle);

            DDBLTFX surfaceFxStruct = new DDBLTFX();
            surfaceFxStruct.dwSize = Marshal.SizeOf(surfaceFxStruct);
            // A single effect flag is passed; the DDBLTFX copy lives in unmanaged memory that the
            // finally block frees even when Blt throws.
            surfaceFxStruct.dwDDFX = 0x40;

            IntPtr surfaceFx = Marshal.AllocHGlobal(surfaceFxStruct.dwSize);
            Marshal.StructureToPtr(surfaceFxStruct, surfaceFx, false);

            uint hr = 0;
            try
            {
                hr = surface.Blt(ref destRect, sourceSurface.surface, ref sourceRect, BltFlags.DDFX, surfaceFx);
            }
            finally
            {
                Marshal.FreeHGlobal(surfaceFx);
            }

            int res = (int)hr;
            if (res < 0)
            {
                Marshal.ThrowExceptionForHR(res);
            }
        }

        /// <summary>
        /// Blits the whole source onto the whole destination, with the two full-surface rectangles
        /// given to Blt.
        /// </summary>
        public void Draw(Surface sourceSurface, bool transparent)
        {
            BltFlags fillFlag = BltFlags.WAIT;
            if (transparent)
            {
                fillFlag |= BltFlags.KEYSRC;
            }

            RECT sourceRect = new RECT(0, 0, sourceSurface.Width, sourceSurface.Height);
            RECT destRect = new RECT(0, 0, Width, Height);

            surface.Blt(ref destRect, sourceSurface.surface, ref sourceRect, fillFlag, IntPtr.Zero);
        }

        /// <summary>
        /// Copies the source's top-left part to (x,y), cut so it ends at this surface's right and
        /// bottom edges: at (500,400) on a 640x480 surface, a 200x100 source gives a 140x80
        /// rectangle.
        /// </summary>
        public void DrawFast(int x, int y, Surface sourceSurface)
        {
            RECT sourceRect = new RECT(0, 0,
                Math.Min(Width - x, sourceSurface.Width), Math.Min(Height - y, sourceSurface.Height));

            surface.BltFast(x, y, sourceSurface.surface, ref sourceRect, BltFastFlags.WAIT);
        }

        /// <summary>
        /// Locks the whole surface through the null rectangle and returns its memory; every
        /// successful lock must be followed by Unlock.
        /// </summary>
        public LockedData Lock()
        {
            DDSURFACEDESC2 surfaceDescription = new DDSURFACEDESC2();
            surfaceDescription.dwSize = Marshal.SizeOf(surfaceDescription);
            Marshal.ThrowExceptionForHR((int)surface.Lock(IntPtr.Zero, ref surfaceDescription,
                LockFlags.NOSYSLOCK, IntPtr.Zero));

            return new LockedData(surfaceDescription.lpSurface, surfaceDescription.lPitch, 
                surfaceDescription.dwWidth, surfaceDescription.dwHeight);
        }

        /// <summary>
        /// Same as Lock, but tells the driver the memory will only be read.
        /// </summary>
        public LockedData LockReadOnly()
        {
            DDSURFACEDESC2 surfaceDescription = new DDSURFACEDESC2();
            surfaceDescription.dwSize = Marshal.SizeOf(surfaceDescription);
            Marshal.ThrowExceptionForHR((int)surface.Lock(IntPtr.Zero, ref surfaceDescription,
                LockFlags.READONLY | LockFlags.NOSYSLOCK, IntPtr.Zero));

            return new LockedData(surfaceDescription.lpSurface, surfaceDescription.lPitch,
                surfaceDescription.dwWidth, surfaceDescription.dwHeight);
        }

        /// <summary>
        /// Same as Lock, but tells the driver the memory will only be written.
        /// </summary>
        public LockedData LockWriteOnly()
        {
            DDSURFACEDESC2 surfaceDescription = new DDSURFACEDESC2();
            surfaceDescription.dwSize = Marshal.SizeOf(surfaceDescription);
            Marshal.ThrowExceptionForHR((int)surface.Lock(IntPtr.Zero, ref surfaceDescription,
                LockFlags.WRITEONLY | LockFlags.NOSYSLOCK, IntPtr.Zero));

            return new LockedData(surfaceDescription.lpSurface, surfaceDescription.lPitch,
                surfaceDescription.dwWidth, surfaceDescription.dwHeight);
        }

        public void Unlock()
        {
            surface.Unlock(IntPtr.Zero);
        }

        /// <summary>
        /// Draws through GDI+ on the surface's DC; the inner using disposes the Graphics before the
        /// outer wrapper built from hdc and ReleaseDc is disposed.
        /// </summary>
        public void DrawImage(int x, int y, Image icon, int imageWidth, int imageHeight)
        {
            IntPtr hdc = GetDc();
            using (DisposableWrapperExtensions.WhenOutOfScope(hdc, ReleaseDc))
            {
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    graphics.DrawImage(icon, x, y, imageWidth, imageHeight);
                }
            }
        }

        /// <summary>
        /// Draws text in ForeColor with Font and returns its size as measured by the same Graphics;
        /// Font must be set first because DrawString rejects a null font.
        /// </summary>
        public SizeF DrawTextAndMeasure(int x, int y, string text)
        {
            IntPtr hdc = GetDc();
            using (DisposableWrapperExtensions.WhenOutOfScope(hdc, ReleaseDc))
            {
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    using (SolidBrush brush = new SolidBrush(foreColor))
                    {
                        graphics.DrawString(text, font, brush, x, y);
                        return graphics.MeasureString(text, font);
                    }
                }
            }
        }

        /// <summary>
        /// Same drawing as DrawTextAndMeasure without the measurement; the finally returns the DC
        /// even when drawing throws, after the Graphics is disposed.
        /// </summary>
        public void DrawText(int x, int y, string text)
        {
            IntPtr hdc = GetDc();
            try
            {
                using (Graphics graphics = System.Drawing.Graphics.FromHdc(hdc))
                {
                    using (Brush brush = new SolidBrush(foreColor))
                    {
                        graphics.DrawString(text, font, brush, x, y);
                    }
                }
            }
            finally
            {
                ReleaseDc(hdc);
            }
        }

        /// <summary>
        /// The pen takes its color, width and dash style from ForeColor, DrawWidth and DrawStyle.
        /// </summary>
        public void DrawLine(int x1, int y1, int x2, int y2)
        {
            IntPtr hdc = GetDc();
            try
            {
                using (Graphics graphics = System.Drawing.Graphics.FromHdc(hdc))
                {
                    using (Pen pen = new Pen(foreColor, drawWidth))
                    {
                        pen.DashStyle = drawStyle;
                        graphics.DrawLine(pen, x1, y1, x2, y2);
                    }
                }
            }
            finally
            {
                ReleaseDc(hdc);
            }
        }

        /// <summary>
        /// Paints a vertical band directly into YV12 memory and returns false for non-YUV surfaces
        /// or on any exception. Rows advance two at a time toward y2 while more than one row
        /// remains: y1 0 and y2 5 write rows 0 to 3, and equal or adjacent y1 and y2 write nothing.
        /// </summary>
        public bool DrawVertLineOnYUV12(Color color, int lineWidth, int x1, int y1, int y2)
        {
            if (!IsYUV)
            {
                return false;
            }

            byte Ybyte;
            byte Ubyte;
            byte Vbyte;
            RGBToYUV(color, out Ybyte, out Ubyte, out Vbyte);

            bool surfaceLocked = false;
            try
            {
                LockedData destLocked = LockWriteOnly();
                surfaceLocked = true;
                for (int i = y1; Math.Abs(y2 - i) > 1; i += 2 * Math.Sign(y2 - y1))
                {
                    // Each step covers a 2x2 luma block; the chroma row for luma row i is i/2 at
                    // half the pitch, hence i*Pitch/4 past the Y plane. With pitch 640 and height
                    // 480 the Y plane is 307200 bytes, row 10 maps to 308800, and the second
                    // chroma plane starts 76800 bytes later.
                    int position = i * destLocked.Pitch;
                    int posColor = destLocked.Pitch * Height + i * destLocked.Pitch / 4;
                    int posColor2 = posColor + destLocked.Pitch * Height / 4;

                    // Columns go in pairs from x1 across lineWidth bytes; each pair shares one
                    // byte in each chroma plane at column j/2.
                    for (int j = x1; j < x1 + lineWidth; j += 2)
                    {
                        Marshal.WriteByte(destLocked.Data, position + j, Ybyte);
                        Marshal.WriteByte(destLocked.Data, position + j + 1, Ybyte);
                        Marshal.WriteByte(destLocked.Data, position + j + destLocked.Pitch, Ybyte);
                        Marshal.WriteByte(destLocked.Data, position + j + destLocked.Pitch + 1, Ybyte);

                        Marshal.WriteByte(destLocked.Data, posColor + (j / 2), Ubyte);
                        Marshal.WriteByte(destLocked.Data, posColor2 + (j / 2), Vbyte);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Unlocks only if the lock succeeded, so a failed lock is not followed by an
                // unmatched Unlock.
                if (surfaceLocked)
                {
                    Unlock();
                }
            }

            return true;
        }

        public void DrawBox(Rectangle rect)
        {
            IntPtr hdc = GetDc();
            try
            {
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    using (Pen pen = new Pen(foreColor, drawWidth))
                    {
                        pen.DashStyle = drawStyle;
                        graphics.DrawRectangle(pen, rect);
                    }
                }
            }
            finally
            {
                ReleaseDc(hdc);
            }
        }

        /// <summary>
        /// Every GetDc must be paired with ReleaseDc.
        /// </summary>
        public IntPtr GetDc()
        {
            IntPtr hdc;
            surface.GetDC(out hdc);

            return hdc;
        }

        public void ReleaseDc(IntPtr hDC)
        {
            surface.ReleaseDC(hDC);
        }

		/// <summary>
		/// Releases the COM surface, or disposes a managed implementation if it is IDisposable.
		/// </summary>
		public void Dispose()
		{
			if (Marshal.IsComObject(surface))
				Marshal.ReleaseComObject( surface );
			else
				(surface as IDisposable)?.Dispose();
		}

        /// <summary>
        /// RGB surfaces are filled with a COLORFILL blit; YV12 surfaces are filled in memory with
        /// the converted bytes. With pitch 640 and height 480 the Y plane takes 307200 bytes and
        /// each chroma plane 76800, the second one starting at 384000. Exceptions on the YUV path
        /// are ignored.
        /// </summary>
        public void ColorFill(Color fillColor)
        {
            if (!IsYUV)
            {
                RECT rect = new RECT(0, 0, Width, Height);
                colorFillRGB(ref rect, fillColor);
            }
            else
            {
                try
                {
                    LockedData destLocked = LockWriteOnly();

                    byte Ybyte;
                    byte Ubyte;
                    byte Vbyte;
                    RGBToYUV(fillColor, out Ybyte, out Ubyte, out Vbyte);

                    int YPlaneLength = destLocked.Pitch * Height;
                    int UPlaneLength = destLocked.Pitch * Height / 4;

                    TJpeg.j_fill(destLocked.Data, 0, YPlaneLength, Ybyte);
                    TJpeg.j_fill(destLocked.Data, YPlaneLength, UPlaneLength, Ubyte);
                    TJpeg.j_fill(destLocked.Data, YPlaneLength + UPlaneLength, UPlaneLength, Vbyte);
                    Unlock();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Integer RGB to YUV with coefficients scaled by 1000, a luma offset of 16 and chroma
        /// centered on 128: white gives Y 235, U 128, V 128, and black gives Y 16, U 128, V 128. U
        /// and V are clamped to 0..255, Y only from above.
        /// </summary>
        internal static void RGBToYUV(Color color, out Byte Y, out Byte U, out Byte V)
        {
            Y = (byte)Math.Min((257 * color.R + 504 * color.G + 98 * color.B) / 1000 + 16, 255);
            int workU = (439 * color.R - 368 * color.G - 71 * color.B) / 1000 + 128;
            U = (byte)Math.Min(Math.Max(workU, 0), 255);
            int workV = (-148 * color.R - 291 * color.G + 439 * color.B) / 1000 + 128;
            V = (byte)Math.Min(Math.Max(workV, 0), 255);
        }

        /// <summary>
        /// Same conversion as the Color overload, taking the channels as bytes.
        /// </summary>
        internal static void RGBToYUV(byte R, byte G, byte B, out Byte Y, out Byte U, out Byte V)
        {
            Y = (byte)Math.Min((257 * R + 504 * G + 98 * B) / 1000 + 16, 255);
            int workU = (439 * R - 368 * G - 71 * B) / 1000 + 128;
            U = (byte)Math.Min(Math.Max(workU, 0), 255);
            int workV = (-148 * R - 291 * G + 439 * B) / 1000 + 128;
            V = (byte)Math.Min(Math.Max(workV, 0), 255);
        }

        /// <summary>
        /// Inverse conversion in 8.8 fixed point, rounding by adding 128 before the shift: Y 235
        /// with U and V at 128 gives 298*219+128 = 65390, which shifts to 255 for each channel.
        /// </summary>
        internal static void YUVToRGB(byte Y, byte U, byte V, out Byte R, out Byte G, out Byte B)
        {
            int C = Y - 16;
            int D = U - 128;
            int E = V - 128;

            int r = ((298 * C           + 409 * E + 128) >> 8);
            int g = ((298 * C - 100 * D - 208 * E + 128) >> 8);
            int b = ((298 * C + 516 * D           + 128) >> 8);

            R = (byte)Math.Min(Math.Max(r, 0), 255);
            G = (byte)Math.Min(Math.Max(g, 0), 255);
            B = (byte)Math.Min(Math.Max(b, 0), 255);
        }

        /// <summary>
        /// Clamps to 0..255 before the byte cast so out-of-range values don't wrap.
        /// </summary>
        internal static byte clip(int value)
        {
            return (byte)Math.Min(Math.Max(value, 0), 255);
        }

        /// <summary>
        /// Always uses the COLORFILL blit, even on a YUV surface.
        /// </summary>
        public void ColorFill(Rectangle rect, Color fillColor)
        {
            RECT destRECT = new RECT(rect);
            colorFillRGB(ref destRECT, fillColor);
        }


        /// <summary>
        /// The fill value is the Color's ARGB int passed unchanged, and the same rectangle is given
        /// as source and destination with no source surface. Exceptions from Blt are ignored, and
        /// the unmanaged DDBLTFX copy is always freed.
        /// </summary>
        private void colorFillRGB(ref RECT destRect, Color fillColor)
        {
            DDBLTFX surfaceFxStruct = new DDBLTFX();
            surfaceFxStruct.dwSize = Marshal.SizeOf(surfaceFxStruct);
            surfaceFxStruct.dwFillColor = (uint)fillColor.ToArgb();

            IntPtr surfaceFx = Marshal.AllocHGlobal(surfaceFxStruct.dwSize);
            Marshal.StructureToPtr(surfaceFxStruct, surfaceFx, false);

            try
            {
                surface.Blt(ref destRect, null, ref destRect, BltFlags.COLORFILL, surfaceFx);
            }
            catch
            {
            }
            finally
            {
                Marshal.FreeHGlobal(surfaceFx);
            }

        }
        /// <summary>
        /// Converts this RGB surface into yuvSurface, turning 2x2 blocks that are entirely colorKey
        /// into black.
        /// </summary>
        public bool BlitRGBToYUV12(Surface yuvSurface, Color colorKey)
        {
            return BlitRGBToYUV12(yuvSurface, colorKey, true);
        }

        /// <summary>
        /// Converts without any color key.
        /// </summary>
        internal bool BlitRGBToYUV12(Surface yuvSurface)
        {
            return BlitRGBToYUV12(yuvSurface, Color.Empty, false);
        }

        /// <summary>
        /// Reads this surface at 4 bytes per pixel and writes YV12 into yuvSurface one 2x2 block
        /// per step: four luma bytes and one byte in each chroma plane. The loop size comes from
        /// this surface's Width and Height, while destination offsets come from the target's own
        /// pitch and height. Returns false when this surface is YUV or anything throws.
        /// </summary>
        internal bool BlitRGBToYUV12(Surface yuvSurface, Color colorKey, bool useColorKey)
        {
            if (IsYUV)
            {
                return false;
            }

            bool sourceSurfaceLocked = false;
            bool destSurfaceLocked = false;

            try
            {
                LockedData sourceLocked = LockReadOnly();
                sourceSurfaceLocked = true;
                LockedData destLocked = yuvSurface.LockWriteOnly();
                destSurfaceLocked = true;

                // The loop variables height and width hide the fields of the same names; Height
                // and Width here still read the fields through the properties.
                for (int height = 0; height < Height; height += 2)
                {
                    int sourceModPosition = height * sourceLocked.Pitch;
                    int destModPosition = height * destLocked.Pitch;
                    int destColorPosition1 = destLocked.Pitch * yuvSurface.Height + (height * destLocked.Pitch / 4);
                    int destColorPosition2 = destColorPosition1 + (destLocked.Pitch * yuvSurface.Height / 4);

                    for (int width = 0; width < Width; width += 2)
                    {
                        //0x00RRGGBB
                        Color color1 = Color.FromArgb(Marshal.ReadInt32(sourceLocked.Data, sourceModPosition));
                        Color color2 = Color.FromArgb(Marshal.ReadInt32(sourceLocked.Data, sourceModPosition + 4));
                        Color color3 = Color.FromArgb(Marshal.ReadInt32(sourceLocked.Data, sourceModPosition + sourceLocked.Pitch));
                        Color color4 = Color.FromArgb(Marshal.ReadInt32(sourceLocked.Data, sourceModPosition + sourceLocked.Pitch + 4));

                        // A block is replaced only when all four pixels equal the key; black then
                        // converts to Y 16, U 128, V 128.
                        if ( useColorKey && color1 == colorKey && color2 == colorKey && color3 == colorKey && color4 == colorKey )
                        {
                            Color colorKeyBB = Color.Black;
                            color4 = colorKeyBB;
                            color3 = colorKeyBB;
                            color2 = colorKeyBB;
                            color1 = colorKeyBB;
                        }

                        byte Y1byte = (byte)Math.Min((257 * color1.R + 504 * color1.G + 98 * color1.B) / 1000 + 16, 255);
                        byte Y2byte = (byte)Math.Min((257 * color2.R + 504 * color2.G + 98 * color2.B) / 1000 + 16, 255);
                        byte Y3byte = (byte)Math.Min((257 * color3.R + 504 * color3.G + 98 * color3.B) / 1000 + 16, 255);
                        byte Y4byte = (byte)Math.Min((257 * color4.R + 504 * color4.G + 98 * color4.B) / 1000 + 16, 255);

                        int U1 = (439 * color1.R - 368 * color1.G - 71 * color1.B) / 1000 + 128;
                        int U2 = (439 * color2.R - 368 * color2.G - 71 * color2.B) / 1000 + 128;
                        int U3 = (439 * color3.R - 368 * color3.G - 71 * color3.B) / 1000 + 128;
                        int U4 = (439 * color4.R - 368 * color4.G - 71 * color4.B) / 1000 + 128;
                        // Chroma is the average of the four unclamped per-pixel values, clamped
                        // once after averaging.
                        byte Ubyte = (byte)Math.Min(Math.Max((U1 + U2 + U3 + U4) / 4, 0), 255);

                        int V1 = (-148 * color1.R - 291 * color1.G + 439 * color1.B) / 1000 + 128;
                        int V2 = (-148 * color2.R - 291 * color2.G + 439 * color2.B) / 1000 + 128;
                        int V3 = (-148 * color3.R - 291 * color3.G + 439 * color3.B) / 1000 + 128;
                        int V4 = (-148 * color4.R - 291 * color4.G + 439 * color4.B) / 1000 + 128;
                        byte Vbyte = (byte)Math.Min(Math.Max((V1 + V2 + V3 + V4) / 4, 0), 255);

                        Marshal.WriteByte(destLocked.Data, destModPosition, Y1byte);
                        Marshal.WriteByte(destLocked.Data, destModPosition + 1, Y2byte);
                        Marshal.WriteByte(destLocked.Data, destModPosition + destLocked.Pitch, Y3byte);
                        Marshal.WriteByte(destLocked.Data, destModPosition + destLocked.Pitch + 1, Y4byte);

                        Marshal.WriteByte(destLocked.Data, destColorPosition1, Ubyte);
                        Marshal.WriteByte(destLocked.Data, destColorPosition2, Vbyte);

                        // Each step advances by two 4-byte source pixels, two luma bytes and one
                        // byte per chroma plane.
                        sourceModPosition += 4 * 2;
                        destModPosition += 2;
                        destColorPosition1 += 1;
                        destColorPosition2 += 1;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Each surface is unlocked only if its own lock succeeded; Unlock here releases
                // this source surface.
                if (sourceSurfaceLocked)
                {
                    Unlock();
                }

                if (destSurfaceLocked)
                {
                    yuvSurface.Unlock();
                }
            }

            return true;
        }
	}
}
