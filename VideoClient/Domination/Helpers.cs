/*
 * Helper types for an ffmpeg-based video wrapper. Frame describes a planar YUV image through raw
 * pointers and strides. CodecDll frees its native library handles, and VideoCodec and VideoDecoder
 * run their close steps when disposed. VideoCodec keeps its instances in a static list and passes
 * muxed output to a MuxStreamCallback, which must be set before use. Native failures are stored in
 * exceptionCode and rethrown as managed exceptions by RaiseException.
 */
using System;
using System.Collections.Generic;

namespace Domination
{
    /// <summary>
    /// Frame only holds plane pointers and frees nothing. strideCRCB is the row stride shared by
    /// both the U and V planes.
    /// </summary>
    public class Frame
    {
        public unsafe byte* Y;
        public unsafe byte* U;
        public unsafe byte* V;
        public int width;
        public int height;
        public int strideY;
        public int strideCRCB;
    }

    public partial class CodecDll : IDisposable
    {
        unsafe private HINSTANCE__* dll_avcodec;
        unsafe private HINSTANCE__* dll_avutil;
        unsafe private HINSTANCE__* dll_avformat;
        unsafe private sbyte* dll_name_avcodec;
        unsafe private sbyte* dll_name_avutil;
        unsafe private sbyte* dll_name_avformat;
        private void Release()
        {
            Unload();
        }

        /// <summary>
        /// Each handle is freed only when it is non-null and is then set to null, so a second call
        /// to Unload frees nothing twice.
        /// </summary>
        unsafe public void Unload()
        {
            if (dll_avcodec != null)
            {
                Module1.FreeLibrary(dll_avcodec);
                dll_avcodec = null;
                
            }
            if (dll_avutil != null)
            {
                Module1.FreeLibrary(dll_avutil);
                dll_avutil = null;
            }
            if (dll_avformat != null)
            { 
                Module1.FreeLibrary(dll_avformat);
                dll_avformat = null;
                
            }
            if (dll_swscale != null)
            {
                Module1.FreeLibrary(dll_swscale);
                dll_swscale = null;
            }
        }
 
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) { Release(); }
        }
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already released the native resources, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
    public class UnhandledException : System.ApplicationException
    {
        public UInt32 exceptionCode;
        public string lastOperation;

        public UnhandledException(UInt32 exceptionCode, string lastOperation)
        {
            this.exceptionCode = exceptionCode; this.lastOperation = lastOperation;
        }
    }
    public partial class VideoCodec : IDisposable
    {
        /// <summary>
        /// This counter is static, so all VideoCodec instances share it.
        /// </summary>
        static int currentID = 0;
        public static List<VideoCodec> codecsList = new List<VideoCodec>();

        CodecDll ffmpeg;
        // encoder part
        unsafe AVCodec* encoder;
        unsafe AVCodecContext* eContext;
        unsafe AVFrame* eFrame;
        unsafe AVPacket* ePacket;
        unsafe AVOutputFormat* eFormat;
        unsafe AVFormatContext* eFormatContext;
        unsafe AVStream* eStream;
        unsafe byte* eStreamBuffer;
        private MuxStreamCallback muxDel;
        UInt32 exceptionCode = 0;
        string lastOperation;
        string exceptionMessage;
        public int codecID;
        public object state;
        /// <summary>
        /// A code of 0 means no failure. The one listed code becomes an ApplicationException
        /// carrying exceptionMessage. Any other nonzero code becomes an UnhandledException with the
        /// code and lastOperation.
        /// </summary>
        private void RaiseException()
        {
            switch (exceptionCode)
            {
                case 0: break;
                case 0xe0434352: throw new ApplicationException(exceptionMessage);
                default: throw new UnhandledException(exceptionCode, lastOperation);
            }

        }

        private void Release()
        {
            // The instance is taken out of the shared static list before the native encoder and
            // stream are closed.
            codecsList.Remove(this);
            CloseEncoder();
            CloseStream();
        }

        /// <summary>
        /// Unlike Release, this closes the encoder and stream but keeps the instance in codecsList.
        /// </summary>
        public void CloseAll()
        {
            CloseEncoder();
            CloseStream();
        }

        public void SetMuxStreamCallback(MuxStreamCallback del)
        {
            muxDel = del;
        }

        /// <summary>
        /// muxDel is null until SetMuxStreamCallback has been called. The callback receives this
        /// instance as its codec argument.
        /// </summary>
        public unsafe void CallCallbackDelegate(byte* buf, int buf_size)
        {
            muxDel(this, buf, buf_size);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {

                // List.Remove does nothing when the instance is absent, so repeated disposal is
                // harmless here.
                codecsList.Remove(this);
                CloseEncoder();
                CloseStream();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class VideoDecoder : IDisposable
    {
        CodecDll ffmpeg;
        int codecID;
        unsafe AVCodec* decoder;
        unsafe AVCodecContext* dContext;
        unsafe AVFrame* dFrame;
        unsafe AVPacket* dPacket;

        private void Release()
        {
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The buffer is a raw native pointer of size bytes.
    /// </summary>
    unsafe public delegate void MuxStreamCallback(object codec, void* buffer, int size);
}
