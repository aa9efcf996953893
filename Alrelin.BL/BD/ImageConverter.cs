using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// статический класс упаковывания картинок
    /// </summary>
    public abstract class ImageConverter
    {
        /// <summary>
        /// JPEG quality 0..100 used by GetBytes(Bitmap); shared static, so changing Quality affects
        /// every later call.
        /// </summary>
        private static int defaultQuality = 40;
        /// <summary>
        /// Offset added to both output digits; 48 keeps every output byte at or above 48.
        /// </summary>
        private static byte codeOffset = 48;

        /// <summary>
        /// качество кодирования в формате jpeg. по умолчанию - 40
        /// всегда применяется перед закириптвкой в linearBlobCodec - т.е кодировка 2%
        /// </summary>
        /// <param name="quality">[0..100]</param>
        /// <returns></returns>
        public static int Quality
        {
            get
            {
                return defaultQuality;
            }
            set
            {
                defaultQuality = value;
            }
        }

        /// <summary>
        /// получить байты из растрового изображения
        /// </summary>
        /// <param name="bmp">картинка</param>
        /// <returns></returns>
        public static byte[] GetBytes(Bitmap bmp)
        {
            return GetBytes(bmp, defaultQuality);
        }

        /// <summary>
        /// получить байты из растрового изображения
        /// </summary>
        /// <param name="bmp">картинка</param>
        /// <param name="quality">качество сжатия jpeg</param>
        /// <returns></returns>
        public static byte[] GetBytes(Bitmap bmp, int quality)
        {
            byte[] decoded;
            using (MemoryStream str = new MemoryStream())
            {
                // The codec is taken by position in the decoder list, so the output format depends
                // on the order GDI+ returns.
                ImageCodecInfo codecInfo = ImageCodecInfo.GetImageDecoders()[1];
                EncoderParameter parm = new EncoderParameter(Encoder.Quality, (long)quality);
                EncoderParameters prms = new EncoderParameters(1);
                prms.Param[0] = parm;

                bmp.Save(str, codecInfo, prms);

                int length = (int)str.Length;
                str.Position = 0;

                decoded = new byte[length];

                str.Read(decoded, 0, length);
            }
            // The JPEG bytes are always passed through ConvertBytes, so readers must use GetBitmap
            // with decoded set to false.
            return ConvertBytes(decoded);
        }
        /// <summary>
        /// получить растровое изображение из байтов
        /// </summary>
        /// <param name="bytes">массив байт</param>
        /// <param name="decoded">декодировать байты перед использованием или нет</param>
        /// <returns></returns>
        public static Bitmap GetBitmap(byte[] bytes, bool decoded)

        {
            // decoded = true means the bytes are already a raw image and skip DeconvertBytes.
            byte[] decoded2;
            if (decoded)
            {
                decoded2 = bytes;
            }
            else
            {
                decoded2 = DeconvertBytes(bytes);
            }

            Bitmap bmp;
            // The stream is left open for the lifetime of the bitmap, since GDI+ reads from it later.
            MemoryStream str = new MemoryStream(decoded2);
            {
                str.Position = 0;
                bmp = (Bitmap)Bitmap.FromStream(str);
            }
            return bmp;
        }

        /// <summary>
        /// кодировка байтов одного байта в два с целью удобного сохранения в БД (1% увеличения размера)
        /// </summary>
        /// <param name="bytes">оригинальный массив байтов</param>
        /// <returns>раскодированные байты</returns>
        public static byte[] ConvertBytes(byte[] bytes)
        {
            // Output is always twice the input length.
            int count = bytes.Length * 2;
            byte[] result = new byte[count];

            for (int i = 0; i < count; i += 2)
            {
                // Each byte becomes two: b / 127 and b % 127, each plus 48. Example: 200 gives 1
                // and 73, stored as 49 and 121; 255 gives 50 and 49. First bytes fall in 48..50,
                // second in 48..174.
                result[i] = (byte)((bytes[i / 2] / 127) + codeOffset);
                result[i + 1] = (byte)((bytes[i / 2] % 127) + codeOffset);
            }
            return result;
        }
        /// <summary>
        /// декодировка байтов двух байтов в один с целью удобного сохранения в БД (1% увеличения размера)
        /// </summary>
        /// <param name="bytes">оригинальный массив байтов</param>
        /// <returns>раскодированные байты</returns>
        public static byte[] DeconvertBytes(byte[] bytes)
        {
            // Packed data always has even length; an odd length means it was not produced by
            // ConvertBytes.
            if (bytes.Length % 2 != 0)
            {
                throw new Exception("нечетное количество байтов, раскодировка невозможна");
            }

            int length = bytes.Length;

            byte[] result = new byte[length / 2];

            for (int i = 0; i < length; i += 2)
            {
                // Reverses ConvertBytes: (49 - 48) * 127 + (121 - 48) = 200.
                result[i / 2] = (byte)(((bytes[i] - codeOffset) * 127) + bytes[i + 1] - codeOffset);
            }
            return result;
        }
    }
}
