using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Codecs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// jpeglib.dll's stand-in (stubs/native/jpeglib) through the project's own declarations (Codecs.TJpeg):
    /// a JPEG made by System.Drawing is decoded to YV12 and turned back into 32-bit pixels. TJpeg is not in the
    /// build yet, so its declarations are repeated here; the dllmap that turns "jpeglib.dll" into the stand-in
    /// serves VideoClient.dll only, so these name the stand-in's file.
    /// </summary>
    public class CodecJpegTests
    {
        const string Lib = "libjpeglib-stub.so";
        [DllImport(Lib)] static extern int j_create(ref decompress_struct my_info);
        [DllImport(Lib)] static extern int j_free(ref decompress_struct my_info);
        [DllImport(Lib)] static extern int j_header(ref decompress_struct my_info);
        [DllImport(Lib)] static extern int j_output(ref decompress_struct my_info);
        [DllImport(Lib)]
        static extern int j_yuv_output(IntPtr input_buf, IntPtr output_buf, int use_width, int use_height, int real_height, int inpitch,
            int outpitch, int scalefactor);

        static byte[] RedBlueJpeg()
        {
            using (var bmp = new Bitmap(32, 16))
            using (var g = Graphics.FromImage(bmp))
            using (var stream = new MemoryStream())
            {
                g.FillRectangle(Brushes.Red, 0, 0, 16, 16);
                g.FillRectangle(Brushes.Blue, 16, 0, 16, 16);
                bmp.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        [Fact]
        public unsafe void JpegRoundTripsThroughYV12()
        {
            var jpeg = RedBlueJpeg();
            var info = new decompress_struct();
            Assert.Equal(0, j_create(ref info));
            try
            {
                var yuv = new byte[32 * 16 * 3 / 2];
                fixed (byte* input = jpeg)
                fixed (byte* output = yuv)
                {
                    info.input_buf = input;
                    info.datasize = jpeg.Length;
                    Assert.True(j_header(ref info) >= 0);
                    Assert.Equal(32, info.image_width);
                    Assert.Equal(16, info.image_height);
                    Assert.Equal(J_COLOR_SPACE.JCS_YUVH2V2, info.jpeg_color_space);
                    info.output_buf = output;
                    info.out_color_space = J_COLOR_SPACE.JCS_YUVH2V2;
                    info.output_gamma = 1.0;
                    Assert.True(j_output(ref info) >= 0);
                }
                using (var back = new Bitmap(32, 16, PixelFormat.Format32bppArgb))
                {
                    var bits = back.LockBits(new Rectangle(0, 0, 32, 16), ImageLockMode.WriteOnly, back.PixelFormat);
                    fixed (byte* data = yuv)
                        j_yuv_output((IntPtr)data, bits.Scan0, 32, 16, 16, 32, bits.Stride, 1);
                    back.UnlockBits(bits);
                    var red = back.GetPixel(4, 8);
                    var blue = back.GetPixel(28, 8);
                    Assert.True(red.R > 220 && red.G < 40 && red.B < 40, red.ToString());
                    Assert.True(blue.B > 220 && blue.R < 40 && blue.G < 40, blue.ToString());
                }

                fixed (byte* garbage = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })
                {
                    info.input_buf = garbage;
                    info.datasize = 8;
                    Assert.True(j_header(ref info) < 0);
                }
            }
            finally
            {
                j_free(ref info);
            }
        }

        /// <summary>
        /// A 4:2:2 (H2V1) frame as the cells convert it without the native helper: the Y plane, then two
        /// chroma planes of half the Y plane each (Cr, then Cb); a red frame stays red on every row.
        /// </summary>
        [Fact]
        public unsafe void H2V1FrameConvertsWithBothChromaPlanes()
        {
            const int width = 16, height = 8;
            var yuv = new byte[width * height * 2];
            for (int i = 0; i < yuv.Length; i++)
                yuv[i] = i < width * height ? (byte)128 : i < width * height * 3 / 2 ? (byte)240 : (byte)16;
            var rgb = new byte[width * height * 4];
            fixed (byte* input = yuv)
            fixed (byte* output = rgb)
                YUV2ColorConverter.ConvertH2V1Safe((IntPtr)input, width, height, width, (IntPtr)output, width * 4);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int b = rgb[(y * width + x) * 4], r = rgb[(y * width + x) * 4 + 2];
                    Assert.True(r > 220 && b < 40, "pixel " + x + "," + y + ": R " + r + ", B " + b);
                }
        }
    }
}
