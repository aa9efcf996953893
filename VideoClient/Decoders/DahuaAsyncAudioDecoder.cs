/*
 * Audio decoder for a Dahua playback port. It accepts only ptDahuaAudioFrame packets and copies
 * each block the base class hands to OnDataDecoded from the native buffer into the client's
 * OutDecodedBuffer sound buffer. ResetBuffer clears the port's audio render buffer.
 * DahuaTestAsyncAudioDecoder is wired the same way, but it ignores the native data and fills the
 * sound buffer from its own byte table at a changing volume.
 */
using System;

using commonUtils;

using vi;

using Buffers;

using Connections;
using packetParser;

namespace Decoders
{
    public class DahuaAsyncAudioDecoder : DahuaAsyncDecoder
    {
        public override DahuaLib.STREAM_TYPE StreamType
        {
            get { return DahuaLib.STREAM_TYPE.AUDIO; }
        }

        protected override ClientDataMemento new_ClientDataMemento()
        {
            return new SyncClientDataMemento();
        }

        public DahuaAsyncAudioDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(port, 100 * 1024, stopedDecodersController, logSystem, memoryWatcher) { }

        protected override bool packetTypeIsValid(EPacketType packetType, IStreamClient client)
        {
            return packetType == EPacketType.ptDahuaAudioFrame;
        }

        /// <summary>
        /// Returns true for every packet type, so пакетМожноОтложить never refuses a packet in this
        /// decoder.
        /// </summary>
        protected override bool пакетМожноОтложить(EPacketType packetType)
        {
            return true;
        }

        /// <summary>
        /// Sizes the sound buffer to nSize before taking its data array, because the copy writes
        /// nSize bytes into that array; pFrameInfo is not used here.
        /// </summary>
        protected override unsafe void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
        {
            DahuaSoundBuf audioBuf = client.OutDecodedBuffer.DahuaSoundBuf;
            audioBuf.SetSize(nSize);
            byte[] décodéBuffer = audioBuf.data;
            // fixed pins the array so the garbage collector cannot move it while the raw copy
            // writes through the pointer.
            fixed (byte* pDécodéBuffer = décodéBuffer)
            {
                Codecs.TJpeg.j_copy(pDécodéBuffer, pBuf.ToPointer(), nSize);
            }
        }

        protected override void ResetBuffer()
        {
            DahuaLib.PlayM4_ResetBuffer(this.Port, (uint)BUF_TYPE.BUF_AUDIO_RENDER);
        }

        public override string ToString()
        {
            return "DahuaAsyncAudioDecoder " + Port.ToString();
        }
    }

    public class DahuaTestAsyncAudioDecoder : DahuaAsyncAudioDecoder
    {
        public DahuaTestAsyncAudioDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(port, stopedDecodersController, logSystem, memoryWatcher) { }

        int valueIndex;
        byte[] values = new byte[] {
        0x00, 0x10, 0x38, 0x5D, 0x7F, 0x9F, 0xBF, 0xF0,
        0xFF, 0xBF, 0x9F, 0x7F, 0x5D, 0x38, 0x10, 0x00
        };
        double volume = 1;
        double volumeDelta = -0.001;

        protected override unsafe void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
        {
            DahuaSoundBuf audioBuf = client.OutDecodedBuffer.DahuaSoundBuf;
            audioBuf.SetSize(nSize);
            byte[] décodéBuffer = audioBuf.data;
            // Fills nSize bytes two at a time from the table, writing the second byte of each pair
            // first and scaling both by volume. The index wraps after the last pair, so with 16
            // entries a 40-byte call uses pairs 0..7, 0..7 and 0..3 and leaves valueIndex at 8 for
            // the next call.
            for (int i = 0; i < nSize;)
            {
                byte b1 = (byte)(values[valueIndex++] * volume);
                byte b0 = (byte)(values[valueIndex++] * volume);
                décodéBuffer[i++] = b0;
                décodéBuffer[i++] = b1;
                if (valueIndex >= values.Length)
                    valueIndex = 0;
            }
            // Volume falls by 0.001 per call, and once it reaches zero the delta changes sign so
            // that it rises again.
            volume += volumeDelta;
            if (volume <= 0)
                volumeDelta = -volumeDelta;
        }
    }
}
