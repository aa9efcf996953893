// Stand-in of the video server: what its cameras and microphone "see" and "hear" — a generated picture (camera name,
// time, a moving frame counter) encoded as JPEG, which the client's JPEG decoder path takes (ptMSJpeg), or as H.264 in
// the PRO mode (PRO.cs), and a tone as G.711 u-law samples, which the client's camera-audio decoder takes by default
// (ptAxisAudio).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace VideoServer
{
    public static class Картинка
    {
        public const int Ширина = 352, Высота = 288;
        public const int ЧастотаЗвука = 8000;

        static readonly object syncRoot = new object();
        static readonly ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
        static readonly Color[] фоны = { Color.FromArgb(30, 60, 110), Color.FromArgb(40, 100, 50), Color.FromArgb(110, 60, 30) };

        /// <summary>The picture, encoded as JPEG, or by the encoder given (the PRO mode's H.264).</summary>
        public static byte[] Кадр(int камера, uint номер, DateTime время, bool изАрхива, Func<Bitmap, byte[]> сжать = null)
        {
            lock (syncRoot)
                using (var bmp = new Bitmap(Ширина, Высота, PixelFormat.Format24bppRgb))
                using (var g = Graphics.FromImage(bmp))
                using (var шрифт = new Font(FontFamily.GenericSansSerif, 18f, FontStyle.Bold, GraphicsUnit.Pixel))
                using (var поток = new MemoryStream())
                {
                    g.Clear(фоны[камера % фоны.Length]);
                    int x = (int)(номер * 8 % (Ширина - 40));
                    g.FillRectangle(Brushes.Yellow, x, Высота - 60, 40, 40);
                    g.DrawString("Камера " + (камера + 1) + (изАрхива ? " (архив)" : ""), шрифт, Brushes.White, 10, 10);
                    g.DrawString(время.ToString("dd.MM.yyyy HH:mm:ss.f"), шрифт, Brushes.White, 10, 40);
                    g.DrawString("кадр " + номер, шрифт, Brushes.White, 10, 70);
                    if (сжать != null)
                        return сжать(bmp);
                    var параметры = new EncoderParameters(1);
                    параметры.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 70L);
                    bmp.Save(поток, jpeg, параметры);
                    return поток.ToArray();
                }
        }

        /// <summary>A 440 Hz tone (every other second: silence) as G.711 u-law bytes, from sample number "начало".</summary>
        public static byte[] Звук(long начало, int отсчётов)
        {
            var данные = new byte[отсчётов];
            for (int i = 0; i < отсчётов; i++)
            {
                long n = начало + i;
                bool тишина = n / ЧастотаЗвука % 2 == 1;
                int pcm = тишина ? 0 : (int)(8000 * Math.Sin(2 * Math.PI * 440 * n / ЧастотаЗвука));
                данные[i] = МюЗакон(pcm);
            }
            return данные;
        }

        static byte МюЗакон(int pcm)
        {
            const int BIAS = 0x84, CLIP = 32635;
            int знак = pcm < 0 ? 0x80 : 0;
            if (pcm < 0)
                pcm = -pcm;
            if (pcm > CLIP)
                pcm = CLIP;
            pcm += BIAS;
            int порядок = 7;
            for (int маска = 0x4000; (pcm & маска) == 0 && порядок > 0; порядок--, маска >>= 1) { }
            int мантисса = (pcm >> (порядок + 3)) & 0x0F;
            return (byte)~(знак | (порядок << 4) | мантисса);
        }
    }
}
