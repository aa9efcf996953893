// Stand-in of the video server: its PRO mode (--pro 1), a server with PRO-25 capture boards as the client's code
// knows one: version 1.3.0 or later with more than two audio inputs (ВерсияСервера.IsPROorHL), inputs of board
// type 1 (ВидеоКлиент Видеовход.ПлатаPRO25: a camera that carries its sound, with the PRO rows of its work modes), the cameras'
// live and recorded video as PRO frames (ptPROIFrame, ptPRODeltaFrame) and their sound as ptPROAudioFrame.
// A PRO frame holds an H.264 access unit (Annex B) of the stand-in's own moving picture, encoded by libx264 through
// the native helper stubs/native/h264enc (Debian's libavcodec): what the client's MPEG4 decoders hand to HikPlayM4.dll
// (whose stand-in decodes it with ffmpeg) and what its H.264 export writes after its file header (003/011 ЗаписьH264).
// An I frame (IDR with SPS and PPS, at each second's first frame) opens with the board's picture header, an SEI message
// of registered user data (T.35) that ends with the picture's size where the writer reads it (bytes 21 and 22: the
// width in 352-pixel steps, the height in 288-line rows times 32), which a decoder passes by; a sound frame holds
// 200 ms of the tone as G.711 u-law (which the HikPlayM4 stand-in decodes). Recorded frames: the
// player's zoom camera (COMMAND_PLAYER_ZOOMCAM: -2 every frame, -1 the I frames only, N camera N's delta frames too)
// chooses the delta frames sent, in forward play only.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using packetParser;

namespace VideoServer
{
    public partial class Сервер
    {
        /// <summary>The audio inputs of the PRO mode's board.</summary>
        public const int ЗвуковPRO = 4;

        /// <summary>The PRO mode: the cameras' frames are H.264 (see PRO.cs).</summary>
        public bool PRO { get; }
    }

    partial class Воспроизведение
    {
        /// <summary>The camera whose delta frames the player asks for (COMMAND_PLAYER_ZOOMCAM): -2 all, -1 none.</summary>
        public sbyte КамераСДельтами = -1;

        /// <summary>The PRO mode: delta frames of the camera go (forward play, its deltas asked for).</summary>
        public bool Дельты(int камера) => (Направление == 3 || Направление == 1) && (КамераСДельтами == -2 || КамераСДельтами == камера);
    }

    /// <summary>One connection's H.264 streams in the PRO mode, one a camera.</summary>
    sealed class ПотокиPRO : IDisposable
    {
        const string Помощник = "libh264enc-stub.so";
        [DllImport(Помощник)] static extern IntPtr h264enc_open(int width, int height, int fps);
        [DllImport(Помощник)] static extern int h264enc_encode(IntPtr encoder, IntPtr bgr, int stride, int key, byte[] output, int capacity);
        [DllImport(Помощник)] static extern void h264enc_close(IntPtr encoder);

        /// <summary>The board's picture header: an SEI NAL unit, registered user data (type 4) of 16 bytes (a country code, then
        /// "PRO-25 image:" and the picture's size, bytes 21 and 22 of the frame), the stop bit.</summary>
        static readonly byte[] заголовок = new byte[] { 0, 0, 0, 1, 6, 4, 16, 0xB5 }.Concat(Протокол.Кодировка.GetBytes("PRO-25 image:"))
            .Concat(new[] { (byte)(Картинка.Ширина / 352), (byte)(Картинка.Высота / 288 * 32), (byte)0x80 }).ToArray();

        readonly int кадровВСекунду;
        readonly IntPtr[] кодеры = new IntPtr[Сервер.ЧислоКамер];
        readonly long[] предыдущий = Enumerable.Repeat(-1L, Сервер.ЧислоКамер).ToArray();
        bool закрыт;

        public ПотокиPRO(int кадровВСекунду)
        {
            this.кадровВСекунду = кадровВСекунду;
        }

        /// <summary>The camera's frame number номер: an I frame at each second's first frame and, where delta frames go,
        /// wherever the stream does not go on from the frame before (a new connection, a rewind); else a delta frame, or
        /// null where delta frames do not go.</summary>
        public byte[] Кадр(int камера, uint номер, DateTime время, bool изАрхива, bool дельты)
        {
            lock (this)
            {
                bool опорный = номер % кадровВСекунду == 0 || дельты && номер != предыдущий[камера] + 1;
                предыдущий[камера] = номер;
                if (закрыт || !опорный && !дельты)
                    return null;
                if (кодеры[камера] == IntPtr.Zero && (кодеры[камера] = h264enc_open(Картинка.Ширина, Картинка.Высота, кадровВСекунду)) == IntPtr.Zero)
                    throw new InvalidOperationException("libx264 did not open");
                var данные = Картинка.Кадр(камера, номер, время, изАрхива, картинка => Сжать(картинка, кодеры[камера], опорный));
                return Протокол.Кадр(опорный ? EPacketType.ptPROIFrame : EPacketType.ptPRODeltaFrame, камера, номер,
                    Utils.TimeConverter.time2timeIndex(время), время.Millisecond, данные);
            }
        }

        static byte[] Сжать(Bitmap картинка, IntPtr кодер, bool опорный)
        {
            var выход = new byte[Картинка.Ширина * Картинка.Высота * 2];
            var точки = картинка.LockBits(new Rectangle(0, 0, картинка.Width, картинка.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int размер;
            try
            {
                размер = h264enc_encode(кодер, точки.Scan0, точки.Stride, опорный ? 1 : 0, выход, выход.Length);
            }
            finally
            {
                картинка.UnlockBits(точки);
            }
            if (размер < 0)
                throw new InvalidOperationException("libx264 did not encode the picture");
            return (опорный ? заголовок : new byte[0]).Concat(выход.Take(размер)).ToArray();
        }

        public void Dispose()
        {
            lock (this)
            {
                закрыт = true;
                for (int i = 0; i < кодеры.Length; i++)
                    if (кодеры[i] != IntPtr.Zero)
                        h264enc_close(кодеры[i]);
                Array.Clear(кодеры, 0, кодеры.Length);
            }
        }
    }
}
