/*
 * Converts between GDI+ bitmaps and WPF bitmap sources in several ways: through a GDI HBITMAP, by
 * copying locked pixels, by decoding encoded bytes, by a PNG round trip, and back to GDI+ through
 * BMP encoding. AnalyticsGetter uses ConvertToBitmapSource for frame images. The methods are
 * independent and share only the DeleteObject import used by the handle wrapper.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using Microsoft.Win32.SafeHandles;

namespace DominationAnalytics
{
    public static class BitmapToBitmapSource
    {

        /// <summary>
        /// P/Invoke to DeleteObject
        /// </summary>
        [DllImport("gdi32")]
        static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Converts a <see cref="System.Drawing.Bitmap"/> into a WPF <see cref="BitmapSource"/>.
        /// </summary>
        /// <remarks>Uses GDI to do the conversion. Hence the call to the marshalled DeleteObject.
        /// </remarks>
        /// <param name="source">The source bitmap.</param>
        /// <returns>A BitmapSource</returns>
        public static BitmapSource ToBitmapSource(this Bitmap source)
        {
            // The wrapper deletes the GDI bitmap made by GetHbitmap once WPF has copied it, even
            // if creation throws.
            using (var handle = new SafeHBitmapHandle(source.GetHbitmap()))
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    handle.DangerousGetHandle(),
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
        }


        public static BitmapSource ConvertToBitmapSource(this Bitmap bitmap)
        {
            // Null in gives null out, whereas ConvertToBitmapSourceFast throws instead.
            if (bitmap == null)
            {
                return null;
            }

            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locks the pixels as premultiplied 32bpp ARGB, matching the premultiplied BGRA
            // format that WPF reads.
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

            try
            {
                // BitmapSource.Create copies Stride * Height bytes from the locked buffer, so
                // unlocking afterwards leaves the result valid. The DPI is taken from the source
                // bitmap.
                return BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution,
                    PixelFormats.Pbgra32, null, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height, bitmapData.Stride);

            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }



        }

        /// <summary>
        /// Decodes any format BitmapDecoder recognises, not only JPEG, and returns the first frame
        /// frozen so it can cross threads. Null input or a decode failure gives null, and a failure
        /// is traced.
        /// </summary>
        public static BitmapSource DecodeJpeg(byte[] encodedImage)
        {
            if (encodedImage == null)
            {
                return null;
            }
            try
            {
                var encodedStream = new MemoryStream(encodedImage);
                var decoder = BitmapDecoder.Create(encodedStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                var bmpSource = decoder.Frames[0];
                bmpSource.Freeze();
                return bmpSource;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return null;
            }


        }

        public static BitmapSource ConvertToBitmapSourceFast(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new System.ArgumentNullException("bitmap");
            }
            using (MemoryStream memory = new MemoryStream())
            {
                try
                {
                    // Round trip through PNG. OnLoad reads the whole stream before the using block
                    // disposes it, and Single requires exactly one frame.
                    bitmap.Save(memory, ImageFormat.Png);
                    memory.Seek(0, SeekOrigin.Begin);
                    var bitmapSource = new System.Windows.Media.Imaging.WriteableBitmap(
                        System.Windows.Media.Imaging.BitmapDecoder.Create(memory, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad).Frames.Single());
                    
                    bitmapSource.Freeze();

                    return bitmapSource;
                }
                catch (System.Exception)
                {
                    // Any failure gives null without a trace, unlike DecodeJpeg.
                    return null;
                }

            }



        }

        /// <summary>
        /// Encodes to BMP, then copies the decoded bitmap, because a GDI+ bitmap read from a stream
        /// needs that stream alive and this one is disposed on return.
        /// </summary>
        public static Bitmap ToBitmap(this BitmapSource bitmapImage)
        {

            using (var outStream = new MemoryStream())
            {
                var enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                var bitmap = new Bitmap(outStream);

                return new Bitmap(bitmap);

            }
        }

        /// <summary>
        /// A wrapper around a safe handle as returned by extern calls
        /// </summary>
        /// <remarks>More complex extern calls that fill buffers are often passed pre-allocated
        /// SafeHandles from the caller, but simpler extern calls often use this kind of safe handle</remarks>
        class SafeHBitmapHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// ownsHandle is true, so the runtime calls ReleaseHandle once to delete the GDI
            /// object; it reports success only when DeleteObject returns a positive value.
            /// </summary>
            [System.Security.SecurityCritical]
            public SafeHBitmapHandle(System.IntPtr preexistingHandle)
                : base(true)
            {
                base.SetHandle(preexistingHandle);
            }

            protected override bool ReleaseHandle()
            {
                return DeleteObject(base.handle) > 0;
            }
        }
    }
}
