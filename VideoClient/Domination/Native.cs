// Stands in for the native half of the C++/CLI ffmpeg wrapper whose bodies are gone: loading the ffmpeg
// libraries (CodecDll), the decoder (VideoDecoder) and the encoder's release (VideoCodec). It hands on to
// Debian's ffmpeg 5.1 shared libraries (libavcodec59, libavutil57, libavformat59, libswscale6), loaded with
// the system loader and called through the entry points that Link resolves.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Domination
{
    /// <summary>
    /// Loads the ffmpeg shared libraries through the system dynamic loader, binds their exported
    /// functions to delegate fields by field name, and uses them to decode compressed video into
    /// the planes of a Frame and to free the encoder's and muxer's native objects. The empty
    /// structs here are only ever used behind pointers, and AVFrame and AVPacket expose just the
    /// fields this code reads or writes. A CodecDll must be constructed and then linked before a
    /// VideoDecoder is given it, because every call goes through the delegates that Link fills. The
    /// decoder keeps its context, frame, packet, scaler and conversion buffer between calls, and
    /// Close frees all of them.
    /// </summary>
    public struct HINSTANCE__ { }
    public struct AVCodec { }
    public struct AVCodecContext { }
    public struct AVOutputFormat { }
    public struct AVFormatContext { }
    public struct AVStream { }
    public struct SwsContext { }

    /// <summary>The leading fields of ffmpeg 5.1's AVFrame (libavutil 57, 64-bit layout).</summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVFrame
    {
        /// <summary>
        /// Each plane pointer is held as a 64-bit integer, and these offsets must match the loaded
        /// library's struct, or every read returns unrelated memory.
        /// </summary>
        [FieldOffset(0)] public fixed long data[8];
        [FieldOffset(64)] public fixed int linesize[8];
        [FieldOffset(104)] public int width;
        [FieldOffset(108)] public int height;
        /// <summary>
        /// Decode compares this pixel format number with its AV_PIX_FMT constants to decide whether
        /// conversion is needed.
        /// </summary>
        [FieldOffset(116)] public int format;
    }

    /// <summary>The leading fields of ffmpeg 5.1's AVPacket (libavcodec 59, 64-bit layout).</summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVPacket
    {
        /// <summary>
        /// Only data and size are written; the rest of the packet keeps what av_packet_alloc put
        /// there.
        /// </summary>
        [FieldOffset(24)] public byte* data;
        [FieldOffset(32)] public int size;
    }

    /// <summary>The module's loader imports: the system's dynamic loader.</summary>
    internal static unsafe class Module1
    {
        [DllImport("libdl.so.2")] static extern HINSTANCE__* dlopen(sbyte* file, int mode);
        [DllImport("libdl.so.2")] static extern IntPtr dlerror();
        [DllImport("libdl.so.2", EntryPoint = "dlclose")] public static extern int FreeLibrary(HINSTANCE__* module);
        /// <summary>
        /// The name is marshalled as an ANSI string, and a symbol that is not found comes back as
        /// IntPtr.Zero, which Link checks for.
        /// </summary>
        [DllImport("libdl.so.2", EntryPoint = "dlsym")] public static extern IntPtr GetProcAddress(HINSTANCE__* module, string name);

        /// <summary>
        /// A null handle from dlopen becomes a DllNotFoundException carrying the loader's own error
        /// text.
        /// </summary>
        public static HINSTANCE__* LoadLibraryA(sbyte* name)
        {
            var module = dlopen(name, 2 /* RTLD_NOW */);
            if (module == null)
                throw new DllNotFoundException(Marshal.PtrToStringAnsi(dlerror()));
            return module;
        }
    }

    public partial class CodecDll
    {
        unsafe private HINSTANCE__* dll_swscale;
        /// <summary>
        /// These unmanaged ANSI copies are made once, when the class is initialised, and the sbyte*
        /// fields of every instance point into them.
        /// </summary>
        static readonly IntPtr name_avcodec = Marshal.StringToHGlobalAnsi("libavcodec.so.59");
        static readonly IntPtr name_avutil = Marshal.StringToHGlobalAnsi("libavutil.so.57");
        static readonly IntPtr name_avformat = Marshal.StringToHGlobalAnsi("libavformat.so.59");
        static readonly IntPtr name_swscale = Marshal.StringToHGlobalAnsi("libswscale.so.6");

        /// <summary>Loads the libraries; a missing one throws DllNotFoundException.</summary>
        public unsafe CodecDll()
        {
            dll_name_avcodec = (sbyte*)name_avcodec;
            dll_name_avutil = (sbyte*)name_avutil;
            dll_name_avformat = (sbyte*)name_avformat;
            try
            {
                dll_avutil = Module1.LoadLibraryA(dll_name_avutil);
                dll_avcodec = Module1.LoadLibraryA(dll_name_avcodec);
                dll_avformat = Module1.LoadLibraryA(dll_name_avformat);
                dll_swscale = Module1.LoadLibraryA((sbyte*)name_swscale);
            }
            catch
            {
                // If a later load fails, Unload frees the handles already loaded and skips the
                // null ones, then the original exception is rethrown.
                Unload();
                throw;
            }
        }

        /// <summary>Resolves every entry point below; a missing one throws EntryPointNotFoundException.</summary>
        public unsafe void Link()
        {
            // Every non-public instance field of a delegate type is bound, so each field name must
            // equal an exported symbol exactly, and any new delegate field becomes required.
            foreach (var field in typeof(CodecDll).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                    continue;
                var address = IntPtr.Zero;
                // The libraries are searched in this order and the first hit wins.
                foreach (var module in new[] { dll_avcodec, dll_avutil, dll_avformat, dll_swscale })
                    if (address == IntPtr.Zero && module != null)
                        address = Module1.GetProcAddress(module, field.Name);
                if (address == IntPtr.Zero)
                    throw new EntryPointNotFoundException("Не найдена функция " + field.Name + " в библиотеках ffmpeg");
                // The Cdecl attribute on each delegate type decides how the native function is
                // called.
                field.SetValue(this, Marshal.GetDelegateForFunctionPointer(address, field.FieldType));
            }
        }

        /// <summary>
        /// These signatures must match the C prototypes; ffmpeg enums such as the codec ID and
        /// pixel formats are passed as int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate AVCodec* FindDecoder(int id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate AVCodecContext* AllocContext(AVCodec* codec);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate int OpenCodec(AVCodecContext* context, AVCodec* codec, void* options);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void FreeContext(AVCodecContext** context);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate AVFrame* AllocFrame();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void FreeFrame(AVFrame** frame);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate AVPacket* AllocPacket();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void FreePacket(AVPacket** packet);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate int SendPacket(AVCodecContext* context, AVPacket* packet);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate int ReceiveFrame(AVCodecContext* context, AVFrame* frame);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void FreeFormat(AVFormatContext* context);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void Free(void* pointer);
        /// <summary>
        /// sws_getCachedContext returns the given context when the parameters match, otherwise it
        /// frees it and returns a new one.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate SwsContext* GetScaler(SwsContext* context, int srcW, int srcH, int srcFormat,
            int dstW, int dstH, int dstFormat, int flags, void* srcFilter, void* dstFilter, double* param);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate int Scale(SwsContext* context, long* src, int* srcStride, int srcSliceY, int srcSliceH,
            long* dst, int* dstStride);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] internal unsafe delegate void FreeScaler(SwsContext* context);

        internal FindDecoder avcodec_find_decoder;
        internal AllocContext avcodec_alloc_context3;
        internal OpenCodec avcodec_open2;
        internal FreeContext avcodec_free_context;
        internal AllocFrame av_frame_alloc;
        internal FreeFrame av_frame_free;
        internal AllocPacket av_packet_alloc;
        internal FreePacket av_packet_free;
        internal SendPacket avcodec_send_packet;
        internal ReceiveFrame avcodec_receive_frame;
        internal FreeFormat avformat_free_context;
        internal Free av_free;
        internal GetScaler sws_getCachedContext;
        internal Scale sws_scale;
        internal FreeScaler sws_freeContext;
    }

    public partial class VideoDecoder
    {
        /// <summary>
        /// AVERROR_EAGAIN is the negated errno value for EAGAIN that ffmpeg returns on this
        /// platform.
        /// </summary>
        const int AV_PIX_FMT_YUV420P = 0, AV_PIX_FMT_YUVJ420P = 12, SWS_BILINEAR = 2, AVERROR_EAGAIN = -11;
        unsafe SwsContext* scaler;
        /// <summary>
        /// Unmanaged conversion buffer reused across frames; convertedSize is its capacity, and it
        /// only grows.
        /// </summary>
        IntPtr converted;
        int convertedSize;

        /// <summary>Opens a decoder of the given AVCodecID (ffmpeg's numbering); the CodecDll must be linked.</summary>
        public VideoDecoder(CodecDll ffmpeg, int codecID)
        {
            this.ffmpeg = ffmpeg;
            this.codecID = codecID;
            Open();
        }

        unsafe void Open()
        {
            // All three allocations happen before the single check, so Close frees whichever of
            // them succeeded.
            decoder = ffmpeg.avcodec_find_decoder(codecID);
            if (decoder == null)
                throw new ApplicationException("ffmpeg: нет декодера " + codecID);
            dContext = ffmpeg.avcodec_alloc_context3(decoder);
            dFrame = ffmpeg.av_frame_alloc();
            dPacket = ffmpeg.av_packet_alloc();
            int error = ffmpeg.avcodec_open2(dContext, decoder, null);
            if (dContext == null || dFrame == null || dPacket == null || error < 0)
            {
                Close();
                throw new ApplicationException("ffmpeg: декодер " + codecID + " не открыт (" + error + ")");
            }
        }

        /// <summary>
        /// Decodes one compressed frame and points frame at its planes (4:2:0, U is Cb, V is Cr), which stay
        /// valid until the next call. Throws when the data is refused or gives no picture.
        /// </summary>
        public unsafe void Decode(byte* data, int size, Frame frame)
        {
            if (dContext == null)
                throw new ObjectDisposedException("VideoDecoder");
            // The packet only borrows the caller's buffer and is cleared right after sending, so
            // it never keeps a pointer to that memory, even when the call throws.
            dPacket->data = data;
            dPacket->size = size;
            int error = ffmpeg.avcodec_send_packet(dContext, dPacket);
            dPacket->data = null;
            dPacket->size = 0;
            // EAGAIN on send means the decoder has output waiting and did not take this data; that
            // is tolerated, and a frame is still requested.
            if (error < 0 && error != AVERROR_EAGAIN)
                throw new ApplicationException("ffmpeg: ошибка декодирования (" + error + ")");
            // One frame is taken per call; a decoder that needs more input before producing a
            // picture returns EAGAIN here, and this throws.
            error = ffmpeg.avcodec_receive_frame(dContext, dFrame);
            if (error < 0)
                throw new ApplicationException("ffmpeg: нет кадра (" + error + ")");

            int width = dFrame->width, height = dFrame->height;
            // These point into dFrame's own buffers, which the next receive_frame call replaces.
            long* planes = dFrame->data;
            int* strides = dFrame->linesize;
            if (dFrame->format != AV_PIX_FMT_YUV420P && dFrame->format != AV_PIX_FMT_YUVJ420P)
            {
                // other layouts (4:2:2, 4:4:4, 10 bit, grey) are converted to 4:2:0 into a buffer of our own
                scaler = ffmpeg.sws_getCachedContext(scaler, width, height, dFrame->format, width, height, AV_PIX_FMT_YUV420P,
                    SWS_BILINEAR, null, null, null);
                // Chroma is half size, rounded up. For a 5x3 frame: chromaStride 3, chromaHeight
                // 2, needed = 15 + 2*3*2 = 27 bytes.
                int chromaStride = (width + 1) / 2, chromaHeight = (height + 1) / 2;
                int needed = width * height + 2 * chromaStride * chromaHeight;
                if (convertedSize < needed)
                {
                    // FreeHGlobal does nothing on IntPtr.Zero, so the first allocation needs no
                    // special case.
                    Marshal.FreeHGlobal(converted);
                    converted = Marshal.AllocHGlobal(needed);
                    convertedSize = needed;
                }
                // These stack arrays vanish when Decode returns, which is why their values are
                // copied into frame before then.
                long* dst = stackalloc long[4];
                int* dstStride = stackalloc int[4];
                dst[0] = (long)converted;
                // The planes are packed back to back: Y, then U after width*height bytes, then V
                // after the U plane.
                dst[1] = dst[0] + width * height;
                dst[2] = dst[1] + chromaStride * chromaHeight;
                dst[3] = 0;
                dstStride[0] = width;
                dstStride[1] = dstStride[2] = chromaStride;
                dstStride[3] = 0;
                // sws_scale returns the height of the output slice it wrote, so zero or less
                // counts as failure.
                if (scaler == null || ffmpeg.sws_scale(scaler, planes, strides, 0, height, dst, dstStride) <= 0)
                    throw new ApplicationException("ffmpeg: формат кадра " + dFrame->format + " не преобразован");
                planes = dst;
                strides = dstStride;
            }
            frame.width = width;
            frame.height = height;
            frame.Y = (byte*)planes[0];
            frame.U = (byte*)planes[1];
            frame.V = (byte*)planes[2];
            frame.strideY = strides[0];
            // Taken from the U plane; V uses the same stride in both 4:2:0 layouts handled here.
            frame.strideCRCB = strides[1];
        }

        /// <summary>Closes and opens the decoder anew, dropping every reference frame it held.</summary>
        public void Restart()
        {
            // If Open throws, the decoder stays closed, and a later Close or Dispose still runs
            // without error.
            Close();
            Open();
        }

        /// <summary>Frees the decoder; safe to call more than once.</summary>
        public unsafe void Close()
        {
            // The free functions take the field's address and null it themselves, which is what
            // turns a second Close into a no-op.
            if (dContext != null)
                fixed (AVCodecContext** context = &dContext)
                    ffmpeg.avcodec_free_context(context);
            if (dFrame != null)
                fixed (AVFrame** frame = &dFrame)
                    ffmpeg.av_frame_free(frame);
            if (dPacket != null)
                fixed (AVPacket** packet = &dPacket)
                    ffmpeg.av_packet_free(packet);
            // sws_freeContext takes the pointer itself and cannot null the field, so it is cleared
            // by hand below.
            if (scaler != null)
                ffmpeg.sws_freeContext(scaler);
            scaler = null;
            decoder = null;
            // Frame planes that came from a converted frame point into this buffer and are invalid
            // after Close.
            Marshal.FreeHGlobal(converted);
            converted = IntPtr.Zero;
            convertedSize = 0;
        }
    }

    public partial class VideoCodec
    {
        /// <summary>Frees the encoder's context, frame and packet; safe to call more than once.</summary>
        public unsafe void CloseEncoder()
        {
            // Same address-passing pattern as VideoDecoder.Close, so ffmpeg nulls each field.
            if (eContext != null)
                fixed (AVCodecContext** context = &eContext)
                    ffmpeg.avcodec_free_context(context);
            if (eFrame != null)
                fixed (AVFrame** frame = &eFrame)
                    ffmpeg.av_frame_free(frame);
            if (ePacket != null)
                fixed (AVPacket** packet = &ePacket)
                    ffmpeg.av_packet_free(packet);
            encoder = null;
        }

        /// <summary>Frees the muxer's context and its stream buffer; safe to call more than once.</summary>
        public unsafe void CloseStream()
        {
            // avformat_free_context also frees the context's streams, so eStream is only nulled,
            // and the field is cleared by hand since only its value is passed.
            if (eFormatContext != null)
                ffmpeg.avformat_free_context(eFormatContext);
            eFormatContext = null;
            eStream = null;
            eFormat = null;
            // The stream buffer is freed on its own with av_free, apart from the format context.
            if (eStreamBuffer != null)
                ffmpeg.av_free(eStreamBuffer);
            eStreamBuffer = null;
        }
    }
}
