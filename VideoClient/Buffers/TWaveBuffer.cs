/*
 * Defines the audio buffer shape that decoders fill and players read: the bytes, the count of
 * valid bytes, a segment size and a sample rate. The fixed-size subclasses expose an array whose
 * full length is both size and segment size. DahuaSoundBuf keeps a growable array with a separate
 * valid length, and G726SoundBuffer exposes the backing array of a MemoryStream.
 */
using NLog;

using vi;

namespace Buffers
{
    /// <summary>
    /// Класс для буферизации данных аудиопотока
    /// </summary>
    public abstract class TWaveBuffer
    {
        public abstract int size { get; }
        public abstract byte[] data { get; }
        public abstract short SegmentSize { get; }
        public abstract short SamplesPerSecond { get; }
    }

    /// <summary>
    /// size and SegmentSize are the whole array length; SegmentSize is cast to short, so it is
    /// meaningful only for arrays under 32768 bytes.
    /// </summary>
    public abstract class FixedSizeWaveBuffer : TWaveBuffer
    {
        protected byte[] m_data;
        public override int size
        {
            get { return m_data.Length; }
        }
        public override byte[] data
        {
            get { return m_data; }
        }
        public override short SegmentSize
        {
            get { return (short)m_data.Length; }
        }
    }
    /// <summary>
    /// Empty placeholder with size 0, used when no sound buffer is active.
    /// </summary>
    public class NullWaveBuffer : FixedSizeWaveBuffer
    {
        public override short SamplesPerSecond
        {
            get { return 8000; }
        }

        public NullWaveBuffer()
        {
            m_data = new byte[0];
        }
    }

    public class GSMBuffer : FixedSizeWaveBuffer
    {
        public override short SamplesPerSecond
        {
            get { return 16000; }
        }

        public GSMBuffer()
        {
            m_data = new byte[3200];
        }
    }

    public class MPEG4SoundBuffer : FixedSizeWaveBuffer 
    {
        public override short SamplesPerSecond
        {
            get { return 16000; }
        }
        public MPEG4SoundBuffer()
	    {
		    m_data = new byte[1280];
	    }
    }

    public class DahuaSoundBuf : TWaveBuffer
    {
        protected byte[] m_data;
        protected int dataSize;
        public override int size
        {
            get { return dataSize; }
        }
        public override byte[] data
        {
            get { return m_data; }
        }
        public override short SegmentSize
        {
            get { return 1024; }
        }
        public override short SamplesPerSecond
        {
            get { return 8000; }
        }

        public void SetSize(int size)
        {
            // Grows the array when needed and never shrinks it, so data can be longer than size;
            // old contents are not kept when it grows.
            if (size > m_data.Length)
                m_data = new byte[size];
            dataSize = size;
        }

        public DahuaSoundBuf()
        {
            m_data = new byte[1024];
            dataSize = 1024;
        }
    }

    public class G726SoundBuffer : TWaveBuffer
    {
        private System.IO.MemoryStream memoryStream;
        public System.IO.MemoryStream MemoryStream
        {
            get { return memoryStream; }
        }
        public override int size
        {
            get { return (int)memoryStream.Length; }
        }
        public override byte[] data
        {
            // GetBuffer returns the stream's whole backing array, which may be longer than size;
            // only the first size bytes are valid.
            get { return memoryStream.GetBuffer(); }
        }
        public override short SegmentSize
        {
            get { return 1024; }
        }
        public override short SamplesPerSecond
        {
            get { return 8000; }
        }
        public G726SoundBuffer()
        {
            // The capacity of 240 is only the starting size; the stream grows as it is written.
            memoryStream = new System.IO.MemoryStream(240);
        }
    }


}
