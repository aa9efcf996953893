/*
 * Audio decode list for GSM and Axis audio packets. It hands each packet to an AudioDecoderHelper,
 * which decodes into the client's InDecodedBuffer, and then stamps that buffer with the client's
 * last frame time.
 */
using Connections;
using packetParser;

using vi;

namespace Decoders
{
	public class GSMDecodeList : TDecodeList
	{
		public override string Name { get { return "GSM decoder"; } }

		public AudioCodecType BitStream { get { return helper.BitStream; } set { helper.BitStream = value; } }

		readonly AudioDecoderHelper helper;

		public GSMDecodeList(ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(logSystem, memoryWatcher, 0)
		{
			helper = new AudioDecoderHelper(logSystem);
		}

		public override void GrabMotionGraph(IStreamClient client) { }

		public override bool PacketTypeIsValid(EPacketType packetType)
		{
			return packetType == EPacketType.ptGSM || packetType == EPacketType.ptAxisAudio;
		}

		protected override bool Decode(DecodeData decodeData, Codecs.ICodecSetting codecSetting, IStreamClient client, int processorNo,
			DecodeContext decodeContext, DecodeStatistic decodeStatistic)
		{
			var bmp = client.InDecodedBuffer;
			if (!helper.DecodeSync(decodeData, bmp))
			{
				client.OutBuffer_Release(Name + "Decode(" + client + ") packetType is invalid");
				return false;
			}
			bmp.TimeStampMs = client.LastFrameTime;
			return true;
		}

		public override void Dispose()
		{
			// base.Dispose joins the decode threads first, so no thread is still decoding through
			// helper when the helper is disposed.
			base.Dispose();
			helper.Dispose();
		}
	}
}
