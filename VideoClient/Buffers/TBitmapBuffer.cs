/*
 * Holds one decoded image: its width, height, color space and a byte array sized for that layout.
 * SetResolution records the dimensions and grows the array when the layout needs more bytes, while
 * Pitch reports the bytes per row for the current color space. Sync_Root is exposed so that
 * callers can coordinate access; nothing in this class takes it.
 */
using NLog;

using Codecs;

using vi;

namespace Buffers
{
    /// <summary>
    /// класс буфера для хранения графических данных
    /// </summary>
    public class TBitmapBuffer
    {
        protected NamedReaderWriterLock sync_Root = new NamedReaderWriterLock("TBitmapBuffer.sync_Root", false);
        public NamedReaderWriterLock Sync_Root
        {
            get { return sync_Root; }
        }

        protected byte[] m_data;
        public byte[] data
        {
            get { return m_data; }
        }

        protected J_COLOR_SPACE colorSpace;

        protected int height;
        public int Height
        {
            get { return height; }
        }

        protected int width;
        public int Width
        {
            get { return width; }
        }
        public int Pitch
        {
            get
            {
                // Grayscale and the listed YUV layouts use one byte per pixel per row; RGB and any
                // unlisted space use four.
                switch (colorSpace)
                {
                    case J_COLOR_SPACE.JCS_GRAYSCALE:
                    case J_COLOR_SPACE.JCS_YUVH2V2:
                    case J_COLOR_SPACE.JCS_YUVH2V1:
                    case J_COLOR_SPACE.JCS_IYUV:
                        return width;
                    case J_COLOR_SPACE.JCS_RGB:
                        return width * 4;
                }
                return width * 4;
            }
        }
        public J_COLOR_SPACE ColorSpace
        {
            get { return colorSpace; }
        }

        /// <summary>
        /// установка размеров изображения и выделение буфера под него
        /// </summary>
        public int SetResolution(int width, int height, J_COLOR_SPACE colorSpace)
        {
            // A zero dimension is only logged, together with the calling stack, and the buffer is
            // still set up.
            if (width == 0 || height == 0)
                log_Debug("width = " + width + ", height = " + height + ", from :" + new System.Diagnostics.StackTrace(true));
            this.height = height;
            this.width = width;
            this.colorSpace = colorSpace;

            // Whole-image byte count: 640x480 in JCS_IYUV gives 307200 + 153600 = 460800 bytes,
            // JCS_YUVH2V1 doubles the pixel count, and RGB and unknown spaces take four bytes per
            // pixel.
            int pitch = width * height;

            switch (colorSpace)
            {
                case J_COLOR_SPACE.JCS_RGB:
                    pitch *= 4;
                    break;
                case J_COLOR_SPACE.JCS_YUVH2V2: 
                case J_COLOR_SPACE.JCS_IYUV: 
                    pitch += pitch / 2;
                    break;
                case J_COLOR_SPACE.JCS_YUVH2V1: 
                    pitch *= 2;
                    break;
                case J_COLOR_SPACE.JCS_GRAYSCALE: 
                    break;
                default:
                    pitch *= 4;
                    break;
            }
            // The array only grows, so after a smaller resolution data.Length can exceed the size
            // returned here.
            if (m_data == null || m_data.Length < pitch)
                m_data = new byte[pitch];
            return pitch;
        }

        internal static void log_Debug(string msg)
        {
            mLog.Debug(msg);
        }
        private static readonly Logger mLog = LogManager.GetCurrentClassLogger();
    }
}
