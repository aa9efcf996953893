/*
 * Receives one audio source as a stream client. The constructor sets up its decode buffers, and
 * Subscribe sends the request that matches the server protocol. OnPacketRead adjusts each incoming
 * sound or GSM packet header before passing it to the base handler. ICMPStub answers every ping
 * with -1.
 */
using System;
using System.Threading;
using Domination.Net;
using vi;

namespace Clients
{
	public class TAudioClient : TStreamClient, ICommander
	{
		private byte sourceCorrectionForIPCamSound;
      
		private Decoders.DecodeStatistic decodeStatistic;

		public ВерсияСервера Version
		{
			get { return Server.Version; }
		}

		public override int ВычитыватьПакетовЗараз
		{
			get
			{
				return 20;
			}
		}

		public override bool IsDecodeBuffersSharedBetweenChanels
		{
			get { return false; }
		}

		public TAudioClient(NetAddress host, int sourceNo, TServer server, int sourceCorrectionForIPCamSound,
            ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(host, server, memoryWatcher)
		{
			decodeStatistic = new Decoders.DecodeStatisticRT();
			SourceNo = sourceNo;
			// Stored as a byte, so the int argument keeps only its low 8 bits; e.g. 260 becomes 4.
			this.sourceCorrectionForIPCamSound = (byte) sourceCorrectionForIPCamSound;
			OutDecodedBuffer = new Buffers.TDecodedBuffer(this, 1);
			InDecodedBuffer = new Buffers.TDecodedBuffer(this, 2);
            // ToString reads SourceNo and Host, so SourceNo must be set above for the context name
            // to include it.
            decodeContext = new Decoders.DecodeContext(this.ToString());
		}

		public override Decoders.DecodeStatistic GetDecodeStatistic(int camIndex)
		{
			return decodeStatistic;
		}

		public void Subscribe()
		{
            // Only protocol versions 0 and 1 send anything; any other version leaves the client
            // unsubscribed.
            if (ProtocolVersion == 0)
            {
                SendSubscribeV1();
            }
            else if (ProtocolVersion == 1)
            {
                SendSubscribeV2();
            }
		}

		private void SendSubscribeV1()
		{
            if (SourceNo > -1)
            {
				// A negative SourceNo skips the command entirely; source 2 sends command 11 with
				// the text "302".
				SendCommand(11, String.Format("{0}", 300+SourceNo));
            }
		}

        private void SendSubscribeV2()
        {
            VideoClientSubscribeLogic.SendRealTimeFilter(packetParser.RealtimeFilterChannelMode.Audio, SourceNo, this);
        }

		public override void OnPacketRead()
		{
			Buffers.TBuffer buf = OutBuffer;
			if (packetParser.PacketTypeHelper.IsSound(buf.PacketType))
			{
				uint stime = OutBuffer.ImageHeader.time;
				// Header time is scaled by 1000 and swapped in atomically, so a reader on another
				// thread never sees half of the 64-bit value.
				Interlocked.Exchange(ref lastFrameTime, (long)stime * 1000);
				if (packetParser.PacketTypeHelper.IsIPCamSound(buf.PacketType))
				{
					buf.ImageHeader.source += sourceCorrectionForIPCamSound;
				}
			}
			if ((buf.PacketType == packetParser.EPacketType.ptGSM) && (buf.ImageHeader.source > 1))
			{
                // The base index is subtracted and the result clamped at zero before the byte
                // cast; e.g. source 5 with base 3 writes 2, and source 2 with base 3 writes 0.
                buf.pimageheader[4] = (byte)Math.Max(0, buf.ImageHeader.source - Server.AudioGSM_baseIndex);
			}
			base.OnPacketRead();
		}

		public override string ToString()
		{
			return "audio [" + SourceNo + "] " + Host;
		}
	}

	public class ICMPStub : IICMP, IDisposable
	{

        public int ping(string address, int n)
		{
			return -1;
		}

		public void Dispose()
		{ }
	}
}
