/*
 * Decodes MPEG4 audio with a 100 KiB source buffer. Only audio packets are accepted, and every one
 * of them may be deferred. Decoded samples are copied into the out buffer's sound buffer, cut to
 * that buffer's size. ResetBuffer clears the library's audio source buffer for this port. The test
 * subclass ignores decoded data and writes bytes taken from a fixed table and scaled by a changing
 * volume.
 */
using System;
using Buffers;
using Decoders;
using Connections;
using Codecs;
using packetParser;
using vi;

namespace Decoders
{
    public class MPEG4AsyncAudioDecoder : MPEG4AsyncDecoder
	{
        public MPEG4AsyncAudioDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(port, 1024 * 100, stopedDecodersController, logSystem, memoryWatcher)
        {
        }

        protected override bool packetTypeIsValid(EPacketType packetType, IStreamClient client)
        {
            return packetType == EPacketType.ptPROAudioFrame;
        }

        protected override bool пакетМожноОтложить(EPacketType packetType)
        {
            return true;
        }

        /// <summary>
        /// The copy length is capped at the sound buffer size. For example, nSize 4000 with a
        /// buffer size of 3200 copies 3200 bytes, and the rest of the decoded data is dropped.
        /// </summary>
        protected override unsafe void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
        {
            TWaveBuffer soundBuf = client.OutDecodedBuffer.MPEG4SoundBuf;
            if (soundBuf.size < nSize)
                nSize = soundBuf.size;
            fixed (byte* dataPtr = soundBuf.data)
            {
                TJpeg.j_copy(dataPtr, pBuf.ToPointer(), nSize, 1, 0, 0, 1);
            }
        }

        protected override void ResetBuffer()
        {
            ProPlay4Lib.PlayM4_ResetBuffer(Port, (uint)BUF_TYPE.BUF_AUDIO_SRC);
        }

        public override string ToString() { return "HikVisionAsyncAudioDecoder " + Port; }
   }

    public class MPEG4TestAsyncAudioDecoder : MPEG4AsyncAudioDecoder
    {
        public MPEG4TestAsyncAudioDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(port, stopedDecodersController, logSystem, memoryWatcher)
        {
        }

        byte[] values = { 0x00, 0x10, 0x38, 0x5d, 0x7F, 0x9F, 0xBF, 0xf0, 0xFF, 0xBF, 0x9f, 0x7f, 0x5d, 0x38, 0x10, 0x00 };
        int valueIndex;
        double volume = 1.0;
        double volumeDelta = -0.001;

        /// <summary>
        /// Each loop step takes two consecutive table entries scaled by volume and writes them in
        /// swapped order. The 16-entry table is even, so a pair never crosses the wrap back to
        /// index 0. Volume changes by 0.001 per call. After about 1000 calls it reaches zero or
        /// below, and from then on the step's sign is flipped.
        /// </summary>
        protected override void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
        {
            TWaveBuffer soundBuf = client.OutDecodedBuffer.MPEG4SoundBuf;
            if (soundBuf.size < nSize)
                nSize = soundBuf.size;
            for (int i = 0; i < nSize; i += 2)
            {
                byte w2 = (byte)(values[valueIndex++] * volume);
                byte w1 = (byte)(values[valueIndex++] * volume);
                soundBuf.data[i] = w1;
                soundBuf.data[i + 1] = w2;
                if (valueIndex >= values.Length)
                    valueIndex = 0;
            }
            volume += volumeDelta;
            if (volume <= 0.0)
                volumeDelta = -volumeDelta;
        }
    }
}
