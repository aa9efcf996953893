/*
 * Turns decoded ImageInfo2 frames into 32-bit ARGB bitmaps and asks a shared image dispatcher for
 * frame buffer sizes. The dispatcher is static state set through SetImageDispather, and
 * GetBufferSize depends on it having been set first. Bitmap filling goes through a pointer-based
 * ConvertToRGB overload elsewhere in this partial class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Domination;
using NLog;

namespace Alrelin.DominationWrapper
{
    public abstract partial class Codec
    {
        private static IImageDispatcher6 _imageDisp;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void SetImageDispather(IImageDispatcher6 imageDisp)
        {
            _imageDisp = imageDisp;
        }

        public static unsafe void ConvertToRGB(ref ImageInfo2 image, BitmapData bmpData)
        {
            // Passes the start of the locked pixels and the stride, the byte length of one row
            // including padding, so each row is addressed correctly.
            ConvertToRGB(ref image, bmpData.Scan0.ToPointer(), bmpData.Stride);
        }

        public static Bitmap CreateBitmapUncompressed(ref ImageInfo2 image)
        {
            PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
            Bitmap bmp;
            try
            {
                // Bitmap rejects non-positive or too large sizes with ArgumentException; it is
                // logged and rethrown unchanged.
                bmp = new Bitmap(image.width, image.height, pixelFormat);
            }
            catch (ArgumentException ex)
            {
                Logger.Error(ex);
                throw;
            }

            Rectangle rect = new Rectangle(0, 0, image.width, image.height);
            // Pixels are locked write-only in the same 32bpp ARGB format the bitmap was created
            // with, and unlocked after conversion.
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.WriteOnly, pixelFormat);

            ConvertToRGB(ref image, bmpData);

            bmp.UnlockBits(bmpData);
            return bmp;
        }

        public static int GetBufferSize(ref ImageInfo2 imageInfo)
        {
            return _imageDisp.CalcBufferSize(imageInfo.colorModel, imageInfo.height, imageInfo.pitch);
        }
    }
}
