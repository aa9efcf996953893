/*
 * Decoders that turn encoded audio and image payloads into raw buffers. The two PCM decoders copy
 * a stream two bytes at a time: one swaps each byte pair and the other keeps the order. TGSM owns
 * a handle from the native GSM library and decodes a fixed block of ten frames. The two JPEG
 * codecs both fill a TBitmapBuffer. One goes through a System.Drawing Bitmap and TJpeg.j_copy; the
 * other calls J.dll, header first and then output, under a lock on shared native state.
 * CodecSetting stores brightness, contrast and gamma, and rebuilds a 256-entry lookup table only
 * when one of them changes.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using vi;
using Buffers;
using System.Drawing;

namespace Codecs
{
    public class PCM_16bit_MSB_Decoder
    {
        protected ILogSystem logSystem;

        public PCM_16bit_MSB_Decoder(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
        }

        /// <summary>
        /// Scratch pair reused on every loop pass of this instance.
        /// </summary>
        byte[] in_byte = new byte[2];
        public void decode(System.IO.Stream inputData, System.IO.Stream decodedData)
        {//MSB !!!
            // The loop ends as soon as Read returns fewer than two bytes, so a trailing odd byte
            // is never written. For example, input 01 02 03 04 05 comes out as 02 01 04 03.
            while (inputData.Read(in_byte, 0, 2) == 2)
            {
                decodedData.WriteByte(in_byte[1]);
                decodedData.WriteByte(in_byte[0]);
            }
        }
    }

    public class PCM_16bit_LSB_Decoder
    {
        protected ILogSystem logSystem;

        public PCM_16bit_LSB_Decoder(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
        }

        byte[] in_byte = new byte[2];
        public void decode(System.IO.Stream inputData, System.IO.Stream decodedData)
        {//LSB !!!
            // The bytes are copied in the same order they are read, so for input 01 02 03 the
            // output is 01 02.
            while (inputData.Read(in_byte, 0, 2) == 2)
            {
                decodedData.WriteByte(in_byte[0]);
                decodedData.WriteByte(in_byte[1]);
            }
        }
    }

    public class TGSM
    {
        /// <summary>
        /// Comes from gsm_create in the constructor and is passed to gsm_destroy by the finalizer.
        /// </summary>
        private int gsmHandle;

        [DllImport("gsmlib.dll")]
        static extern int gsm_create();
        [DllImport("gsmlib.dll")]
        static extern void gsm_destroy(int gsm);

        [DllImport("gsmlib.dll")]
        unsafe static extern int gsm_decode(int gsm, byte* data, ushort* output);

        public TGSM()
        {
            gsmHandle = gsm_create();
        }

        ~TGSM()
        {
            gsm_destroy(gsmHandle);
        }

        unsafe public bool Decode(byte[] data, int datasize, TWaveBuffer Buffer)
        {
            const int frameCount = 10;
            const int frameSize = 33;
            const int samplesPerFrame = 160;
            // The input needs at least 10*33 = 330 bytes, and the output buffer needs 10*160*2 =
            // 3200 bytes. If either is too small, or anything is null, the method returns false
            // without decoding.
            if (data == null || Buffer == null || Buffer.data == null ||
                datasize < frameCount * frameSize || data.Length < frameCount * frameSize ||
                Buffer.data.Length < frameCount * samplesPerFrame * sizeof(short))
                return false;

            bool OK = true;
            fixed (byte* ptr = data)
            {
                fixed (byte* Outptr = Buffer.data)
                {
                    // Decoding stops at the first frame whose gsm_decode result is nonzero. The
                    // frames before it are already written to the buffer when false is returned.
                    for (int i = 0; OK && i < 10; i++)
                    {
                        // The output pointer is cast to short* so that adding i*160 skips 320
                        // bytes per frame. Frame 3, for instance, reads input bytes 99..131 and
                        // writes from output byte 960.
                        OK = (0 == gsm_decode(gsmHandle, ptr + i * 33, (ushort*)((short *)Outptr + i * 160)));
                    }
                }
            }
            return OK;

        }
    }

    public class MSJpegSafeCodec : ICodec, IDisposable
    {
        private ILogSystem logSystem;
        private MemoryWatcher memoryWatcher;
        public MSJpegSafeCodec(ILogSystem logSystem, MemoryWatcher memoryWatcher)
        {
            this.logSystem = logSystem;
            this.memoryWatcher = memoryWatcher;
        }

        /// <summary>
        /// Nothing is held between calls, because each Decode releases its own bitmap and stream.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        public unsafe void Decode(byte[] data, int datasize, TBitmapBuffer InBmp)
        {
            MemoryStream ms = new MemoryStream(data, 0, datasize);
            Bitmap bitmap = null;
            try
            {
                // If the data does not parse as an image, the stream is closed and the exception
                // is rethrown to the caller.
                bitmap = new Bitmap(ms, false);
            }
            catch (Exception e)
            {
                ms.Close();
                throw e;
            }

            try
            {
                // The buffer is sized from the decoded bitmap and always as RGB, whatever the
                // source format. On out of memory, the watcher is notified, the error is logged,
                // the bitmap and stream are released, and the exception is rethrown.
                InBmp.SetResolution(bitmap.Width, bitmap.Height, J_COLOR_SPACE.JCS_RGB);
            }
            catch (System.OutOfMemoryException e)
            {
                memoryWatcher.OnOutOfMemoryException();
                string ошибка = "Ошибка декодирования JPEG-потока : недостаточно памяти для создания буфера.";
                logSystem.log_добавитьСобытие(
                    new Событие(
                    ошибка,
                    ТипСобытияEnum.ОшибкаВСистеме));
                bitmap.Dispose();
                ms.Close();
                throw e;
            }

            Rectangle rc = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // The bitmap is locked as 32-bit ARGB so each pixel is 4 bytes, which matches the
            // 4*width row length given to j_copy.
            System.Drawing.Imaging.BitmapData bmpdata = bitmap.LockBits(rc, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                             System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            fixed (byte* bits = InBmp.data)
            {
                // Copies height rows of 4*width bytes. The destination rows are packed at 4*width
                // apart, and the source rows are bmpdata.Stride apart.
                TJpeg.j_copy(bits, bmpdata.Scan0.ToPointer(),
                    4 * bitmap.Width, bitmap.Height, 4 * bitmap.Width, bmpdata.Stride, 1);
            }
            bitmap.UnlockBits(bmpdata);

            bitmap.Dispose();
            ms.Close();
        }
    }

    public class CodecSetting : ICodecSetting
    {
        sbyte ICodecSetting.Brightness
        {
            get
            {
                return this.Brightness;
            }
            set
            {
                this.Brightness = value;
            }
        }

        sbyte ICodecSetting.Contrast
        {
            get
            {
                return this.Contrast;
            }
            set
            {
                this.Contrast = value;
            }
        }

        double ICodecSetting.Gamma
        {
            get
            {
                return this.Gamma;
            }
            set
            {
                this.Gamma = value;
            }
        }

        int[] ICodecSetting.Gistogram
        {
            get
            {
                return this.gistogram;
            }
            set
            {
                this.gistogram = value;
            }
        }
        NamedObject ICodecSetting.MotionGraph_SyncRoot
        {
            get
            {
                return motionGraph_SyncRoot;
            }
        }
        byte[] ICodecSetting.MotionGraph
        {
            get
            {
                return this.motionGraph;
            }
            set
            {
                this.motionGraph = value;
            }
        }

        /// <summary>
        /// The table is rebuilt only when it does not exist yet or when brightness, contrast or
        /// gamma differ from the values it was last built with. Otherwise the cached array is
        /// returned.
        /// </summary>
        byte[] ICodecSetting.LUT
        {
            get
            {
                if (LUT == null ||
                LUTBrightness != Brightness ||
                LUTContrast != Contrast ||
                LUTGamma != Gamma)
                    calculateLUT();

                return LUT;
            }
        }

        private sbyte Brightness;
        private sbyte Contrast;
        private double Gamma = 1;
        private int[] gistogram;
        private byte[] motionGraph;
        private NamedObject motionGraph_SyncRoot = new NamedObject("motionGraph_SyncRoot");

        private sbyte LUTBrightness;
        private sbyte LUTContrast;
        private double LUTGamma = 1;
        private byte[] LUT;
        private void calculateLUT()
        {
            // The array is allocated once and then rewritten in place. A reference a caller
            // already holds therefore sees later rebuilds.
            if (LUT == null)
                LUT = new byte[256];

            // This snapshot is what the LUT getter compares against to detect changes.
            LUTBrightness = Brightness;
            LUTContrast = Contrast;
            LUTGamma = Gamma;

            // Contrast scales the input and brightness shifts it. With Contrast 50 and Brightness
            // -10, k = 1.5, so i=100 maps to 140 and i=200 gives 290, which is clamped to 255.
            // With Contrast -100, k = 0 and every entry becomes the clamped brightness.
            double k = (LUTContrast + 100.0) / 100.0;
            for (int i = 0; i < 256; i++)
            {
                int j = (int)(i * k + LUTBrightness);
                if (j < 0)
                    j = 0;
                else if (j > 255)
                    j = 255;

                LUT[i] = (byte)j;
            }

            // Gamma is applied after the clamping, and the cast truncates. With Gamma 2, the value
            // 128 becomes 255*(128/255)^2 ≈ 64.25, which is stored as 64.
            if (LUTGamma != 1)
            {
                for (int i = 0; i < 256; i++)
                    LUT[i] = (byte)(255 * Math.Pow(LUT[i] / 255.0, LUTGamma));
            }
        }
    }

    public class MSJpegCodec : ICodec, IDisposable
    {
        /// <summary>
        /// Every Decode runs under this lock because my_info is one native state shared by all
        /// calls on this instance.
        /// </summary>
        private readonly NamedObject SyncRoot = new NamedObject("Jpeg.SyncRoot");

        /// <summary>
        /// Passed by ref to each J.dll call. Its buffer pointers are set inside fixed blocks and
        /// point to pinned memory only while those blocks run.
        /// </summary>
        decompress_struct my_info;
        public bool ColorOutput;
        private Rectangle rect;
        private ILogSystem logSystem;
        private MemoryWatcher memoryWatcher;
        private bool disposed = false;

        [DllImport("J.dll")]
        internal static extern int J_create(ref decompress_struct my_info);
        [DllImport("J.dll")]
        internal static extern int J_free(ref decompress_struct my_info);
        [DllImport("J.dll")]
        private static extern int J_header(ref decompress_struct my_info);
        [DllImport("J.dll")]
        private static extern int J_output(ref decompress_struct my_info);

        public MSJpegCodec(ILogSystem logSystem, MemoryWatcher memoryWatcher)
        {
            this.logSystem = logSystem;
            this.memoryWatcher = memoryWatcher;
            ColorOutput = true;
            // Starting size only; each Decode overwrites the width and height with the values read
            // from the JPEG header.
            rect = new Rectangle(0, 0, 768, 576);
            J_create(ref my_info);
        }

        unsafe public void Decode(byte[] data, int datasize, TBitmapBuffer InBmp)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                fixed (byte* p = data)
                {
                    // J_header must run before J_output, because it fills image_width,
                    // image_height and jpeg_color_space from this input.
                    my_info.input_buf = p;
                    my_info.datasize = datasize;
                    int res = J_header(ref my_info);
                    if (res < 0)
                        throw new Exception("J_header returns " + res);

                    int width = my_info.image_width;
                    int height = my_info.image_height;

                    rect.Width = width;
                    rect.Height = height;

                    try
                    {
                        // The buffer is sized from the header's dimensions and colour space.
                        // Output is then requested as JCS_YUVH2V2 further down.
                        InBmp.SetResolution(width, height, my_info.jpeg_color_space);
                    }
                    catch (System.OutOfMemoryException)
                    {
                        memoryWatcher.OnOutOfMemoryException();
                        string ошибка = "Ошибка декодирования JPEG-потока : недостаточно памяти для создания буфера.";
                        logSystem.log_добавитьСобытие(
                            new Событие(
                            ошибка,
                            ТипСобытияEnum.ОшибкаВСистеме));
                        // Unlike the Bitmap-based codec, out of memory here is logged and the
                        // method returns without rethrowing, so the caller gets no exception and
                        // no decoded image.
                        return;
                    }

                    fixed (byte* p1 = InBmp.data)
                    {
                        my_info.output_buf = p1;
                        my_info.out_color_space = J_COLOR_SPACE.JCS_YUVH2V2;

                        res = J_output(ref my_info);
                    }
                    // The J_output result is checked after the output buffer is unpinned; a
                    // negative value throws.
                    if (res < 0)
                        throw new Exception("J_output returns " + res);
                }
            }
        }

        public void Dispose()
        {
            // The flag makes J_free run at most once per instance.
            if (!disposed)
            {
                J_free(ref my_info);
                disposed = true;
            }
        }
    }
}
