/*
 * Turns raw frames from the Domination codec into bitmaps, optionally passing them through a lossy
 * save and reload at the quality loaded from StoreImagesDispatcher, so the result carries the
 * compression; it can also cut a rectangle out of a frame. The static constructor loads the
 * quality and builds the codec parameters once, before any method first runs, and every save
 * shares them.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Alrelin.BL.BD;
using Alrelin.DominationWrapper;
using Domination;

namespace Alrelin.BL.DominationUtils
{
    public class BitmapCreator
    {
		//Параметры сжатия изображений
        static ImageCodecInfo jpegCodecInfo;
        static EncoderParameters codecParams;

		static BitmapCreator()
		{
			StoreImagesDispatcher.LoadQuality();

            var quality = StoreImagesDispatcher.QualityCar;
            
			jpegCodecInfo = ImageCodecInfo.GetImageDecoders()[1];
			var quali = new EncoderParameter(Encoder.Quality, (long)quality);
			codecParams = new EncoderParameters(1);
			codecParams.Param[0] = quali;
		}

        public static Bitmap CreateBitmapUncompressed(ref ImageInfo2 image)
        {
            return Codec.CreateBitmapUncompressed(ref image);
        }

        public static Bitmap CreateJpegBitmap(ref ImageInfo2 image)
        {
            // Saves the frame into memory with the shared settings and reads it back, so the clone
            // holds the compressed image. The temporary bitmaps and the stream are disposed, and
            // the caller owns the returned clone.
            using (Bitmap bmp = CreateBitmapUncompressed(ref image))
            {
                using (var m = new MemoryStream())
                {
                    bmp.Save(m, jpegCodecInfo, codecParams);
                    m.Position = 0;
                    using (Bitmap im = (Bitmap)Image.FromStream(m))
                    {
                        return (Bitmap)im.Clone();
                    }
                }
            }
        }

        /// <summary>
        /// Copies rect 1:1 into a new bitmap of the same pixel format, placed at the origin.
        /// Graphics.FromImage throws for indexed pixel formats, and the caller owns the new bitmap.
        /// </summary>
        public static Bitmap Crop(Bitmap image, Rectangle rect)
        {
            Bitmap newImage = new Bitmap(rect.Width, rect.Height, image.PixelFormat);
            
            using (Graphics g = Graphics.FromImage(newImage))
            {
                g.DrawImage(image, new Rectangle(Point.Empty, rect.Size),
                    rect, GraphicsUnit.Pixel);
            }

            return newImage;
        }

        /// <summary>
        /// Fills both outputs from a single compression pass, so the full image and the crop come
        /// from the same compressed data.
        /// </summary>
        public static void CreateJpegBitmap(ref ImageInfo2 image, Rectangle rect, ref Bitmap imageAll, ref Bitmap imageCrop)
        {
            using (Bitmap bmp = CreateBitmapUncompressed(ref image))
            {
                using (var m = new MemoryStream())
                {
                    bmp.Save(m, jpegCodecInfo, codecParams);
                    m.Position = 0;
                    using (Bitmap im = (Bitmap)Image.FromStream(m))
                    {
                        imageAll = (Bitmap)im.Clone();

                        // A crop is taken only when the rectangle lies strictly inside the frame;
                        // touching or passing an edge, or a negative origin, returns the whole
                        // image. For a 640-wide frame, X 600 with Width 40 reaches 640 and falls
                        // back to the full image, while Width 39 crops.
                        if (((rect.Width + rect.X) >= image.width) || ((rect.Height + rect.Y) >= image.height) || (rect.X < 0) || (rect.Y < 0))
                            imageCrop = (Bitmap)im.Clone();
                        else
                        imageCrop = Crop(im, rect);
                    }
                }
            }
        }
    }
}
