/*
 * Wraps a lazily created MPEG4SyncIFrameDecoder and accepts only ptPROIFrame packets. Decode
 * builds the decoder on first use with the current source buffer size, locks the client's decoded
 * buffer and passes the client on. Frames come back through the decoder's callback and are
 * re-raised as OnPacketDecode. A ProPlay4LibException disposes and drops the decoder so that the
 * next Decode builds a new one.
 */
using System.Runtime.CompilerServices;
using Connections;
using vi;

namespace Decoders
{
	public class MPEG4SyncIFrameDecodeList: TDecodeList, IDecoderWithPort
	{
		uint port;
		MPEG4SyncIFrameDecoder decoder = null;
		/// <summary>
		/// Starts at 409600 bytes, and each error code 11 adds 409600 more, so after two such
		/// errors the next decoder gets 1228800.
		/// </summary>
		int startSourceBufferSize = 1024*400;
		int sourceBufferSizeIncrement = 1024*400;
		
		public MPEG4SyncIFrameDecodeList(uint port, ILogSystem logSystem) : base(logSystem, 0)
		{
			this.port = port;
		}

		public override string Name {
			get {
				return "MPEG4 sync I-frames decoder [" + Port.ToString() + "]";
			}
		}

		public	override void Dispose()
		{
			base.Dispose();
			// Waits for the decode thread to finish so the decoder is not disposed while that
			// thread is still using it.
			decodeThread[0].Join();
			if (decoder != null)
				decoder.Dispose();
		}
		
		#region IDecoder Members


		public override void GrabMotionGraph(TClient client)
		{
			if (decoder != null)
				decoder.GrabMotionGraph(client);
		}
		#endregion

		protected override bool packetTypeIsValid(packetParser.EPacketType packetType)
		{
			return packetType == packetParser.EPacketType.ptPROIFrame;
		}
		
		protected override void Decode(TClient client, int processorNo)
		{
			try
			{
				if (decoder == null)
				{
					decoder = new MPEG4SyncIFrameDecoder(port, startSourceBufferSize, logSystem);
					decoder.OnPacketDecodeCallback += new OnDecodeCallback(MPEG4SyncIFrameDecodeList_OnPacketDecodeCallback);
				}

				client.InDecodedBuffer.Locked = true;
				decoder.Decode(client);
			}
			catch(ProPlay4LibException ex)
			{
				// Error code 11 is not logged. It only enlarges the buffer for the recreated
				// decoder, and the decoder is still dropped below.
				if (ex.ErrorCode != 11)
				{
					var s = ex.Message + ". Декодер будет создан заново.";
					var ms = new МаркерИсточника(client.Host, client.OutBuffer.ImageHeader.source, ТипИсточникаEnum.video);
					logSystem.log_добавитьСобытие(new Событие(s, ТипСобытияEnum.ОшибкаВСистеме, ms));
					logSystem.logException(ex, "Декодирование кадра");
				}
				else
					startSourceBufferSize += sourceBufferSizeIncrement;
				
				// The decoder can only be null here if the constructor call above threw, so there
				// is nothing to dispose.
				if (decoder == null)				
				{
					client.InDecodedBuffer.Locked = false;
					client.OutBuffer.Release("MPEG4SyncIFrameDecodeList.Decode(" + client + ") : ProPlay4LibException decoder == null");
					return;
				}

				decoder.Dispose();
				// Removal works with a new delegate instance because delegates compare equal by
				// target and method.
				decoder.OnPacketDecodeCallback -= new OnDecodeCallback(MPEG4SyncIFrameDecodeList_OnPacketDecodeCallback);
				decoder = null;
				client.OutBuffer.Release("MPEG4SyncIFrameDecodeList.Decode(" + client + ") : ProPlay4LibException");
			}
		}

		/// <summary>
		/// Replaces the null sender from the decoder with this list.
		/// </summary>
		void MPEG4SyncIFrameDecodeList_OnPacketDecodeCallback(IDecoder decoder, IStreamClient client)
		{
			OnPacketDecode(this, client);
		}
		
		public uint Port {
			get {
				return port;
			}
		}

		public override void Clear()
		{
			base.Clear();
			if (decoder != null)
				decoder.Clear();
		}
	}
}
