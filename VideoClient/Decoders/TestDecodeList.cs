/*
 * Stands in for a video decoder without decoding anything. It accepts any video packet type. Each
 * Decode sizes the in buffer's bitmap to a fixed 768x576 grayscale frame, reports that resolution
 * to the statistics and succeeds. It draws no motion graph.
 */
using Buffers;
using Codecs;
using Connections;
using packetParser;
using vi;

namespace Decoders
{
    public class TestDecodeList : TDecodeList
    {
        public const int Bmp_Width = 768;
        public const int Bmp_Height = 576;

        public override string Name
        {
            get
            {
                return "Test decoder";
            }
        }

        public TestDecodeList(ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(logSystem, memoryWatcher, 0)
        {
        }

        public override void GrabMotionGraph(IStreamClient client)
        {
            // тестовый декодер не рисует.
        }

        public override bool PacketTypeIsValid(EPacketType packetType)
        {
            return PacketTypeHelper.IsVideo(packetType);
        }

        /// <summary>
        /// No pixel data is written, so the bitmap keeps whatever content SetResolution leaves. The
        /// packet data, codec setting and context are not read.
        /// </summary>
        protected override bool Decode(DecodeData decodeData, ICodecSetting codecSetting, IStreamClient client, int processorNo, DecodeContext decodeContext, DecodeStatistic decodeStatistic)
        {
            TDecodedBuffer decodedBuffer = client.InDecodedBuffer;
            try
            {
                decodedBuffer.BmpBuf.SetResolution(Bmp_Width, Bmp_Height, J_COLOR_SPACE.JCS_GRAYSCALE);
                decodeStatistic.SetFrameResolution(Bmp_Width, Bmp_Height, false);
            }
            catch (System.OutOfMemoryException e)
            {
                string msg = "Тестовый декодер : недостаточно памяти для создания буфера.";
                logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
                // The exception is logged and then rethrown, so the caller still sees the failure.
                throw e;
            }
            return true;
        }
    }
}
