/*
 * Decode list for JPEG and MS JPEG packets. Each decode thread uses its own TJpeg and MS JPEG
 * codec, chosen by processorNo, and decodes into the client's bitmap while holding the bitmap's
 * write lock. A failing MS JPEG decode is retried once with a replacement codec. On success the
 * frame is stamped with the client's last frame time and its resolution is recorded.
 */
using System;
using commonUtils;

using vi;

using Buffers;

using Connections;
using Codecs;
using packetParser;

namespace Decoders
{
	public class JpegDecodeList : TDecodeList
	{
		public override string Name { get { return "Jpeg decoder"; } }

		TJpeg[] JpegCodec;
		ICodec[] msJpegCodec;

		const int MOTION_GRAPH_SIZE = 432;

		public JpegDecodeList(ILogSystem logSystem, MemoryWatcher memoryWatcher, int numberOfProcessors) : base(logSystem, memoryWatcher, numberOfProcessors)
		{
			// There is one codec of each kind per processor slot, so two decode threads never
			// share a codec instance.
			JpegCodec = new TJpeg[numberOfProcessors];
			for (int i = 0; i < numberOfProcessors; i++)
				JpegCodec[i] = new TJpeg(logSystem, memoryWatcher);
			msJpegCodec = new ICodec[numberOfProcessors];
			for (int i = 0; i < numberOfProcessors; i++)
				msJpegCodec[i] = new MSJpegCodec(logSystem, memoryWatcher);
		}

		public override void Dispose()
		{
			// The base disposes first so the decode threads are joined before their codecs are
			// disposed.
			base.Dispose();
			for (int i = 0; i < JpegCodec.Length; i++)
				JpegCodec[i].Dispose();
			for (int i = 0; i < msJpegCodec.Length; i++)
				msJpegCodec[i].Dispose();
		}

		/// <summary>
		/// Allocates the graph array on first use, then copies the first 432 bytes of the current
		/// OutBuffer into it under the codec setting's lock.
		/// </summary>
		public override void GrabMotionGraph(IStreamClient client)
		{
			using (TimedLock.Lock(client.CodecSetting.MotionGraph_SyncRoot))
			{
				if (client.CodecSetting.MotionGraph == null)
				{
					client.CodecSetting.MotionGraph = new byte[MOTION_GRAPH_SIZE];
				}
				Array.Copy(client.OutBuffer.buffer, client.CodecSetting.MotionGraph, MOTION_GRAPH_SIZE);
			}
		}

		public override bool PacketTypeIsValid(EPacketType packetType)
		{
			return packetType == EPacketType.ptJpeg || packetType == EPacketType.ptMSJpeg;
		}

		protected override bool Decode(DecodeData decodeData, ICodecSetting codecSetting, IStreamClient client, int processorNo,
			DecodeContext decodeContext, DecodeStatistic decodeStatistic)
		{
			var buffer = decodeData.Buffer;
			var datasize = decodeData.DataSize;
			var packetType = decodeData.PacketType;

			TDecodedBuffer decodedBuffer = client.InDecodedBuffer;
			var bmp = decodedBuffer.BmpBuf;
			using (ImmediatelyWriteLock.Lock(bmp.Sync_Root))
			{
				if (packetType == EPacketType.ptJpeg)
				{
					JpegCodec[processorNo].Decode(buffer, datasize, bmp, codecSetting);
				}
				else
				if (packetType == EPacketType.ptMSJpeg)
				{
					try
					{
						msJpegCodec[processorNo].Decode(buffer, datasize, bmp);
					}
					catch (OutOfMemoryException)
					{
						// On out-of-memory, the watcher is told, the client's OutBuffer is
						// released, the event is counted and the frame is dropped; the codec
						// itself is kept.
						memoryWatcher.OnOutOfMemoryException();
						client.OutBuffer_Release(Name + ".Decode(" + client + ") OutOfMemoryException");
						decodeStatistic.OnDecoderOutOfMemoryException();
						return false;
					}
					catch (Exception exception)
					{
						// Any other failure replaces the codec with MSJpegSafeCodec and retries
						// the same data once. If the retry succeeds, the safe codec stays in this
						// slot for later frames. Otherwise a fresh MSJpegCodec is put back and the
						// frame is dropped.
						logSystem.logException(exception, "[" + processorNo + "] Decode( " + client + " ) ");
						msJpegCodec[processorNo].Dispose();
						decodeStatistic.OnDecoderException();
						msJpegCodec[processorNo] = new MSJpegSafeCodec(logSystem, memoryWatcher);
						try
						{
							msJpegCodec[processorNo].Decode(buffer, datasize, bmp);
						}
						catch (Exception exception2)
						{
							logSystem.logException(exception2, "[" + processorNo + "] Decode( " + client + " ) ");
							msJpegCodec[processorNo].Dispose();
							decodeStatistic.OnDecoderException();
							msJpegCodec[processorNo] = new MSJpegCodec(logSystem, memoryWatcher);
							client.OutBuffer_Release(Name + ".Decode(" + client + ") Exception");
							return false;
						}
					}
				}
			}

			decodedBuffer.TimeStampMs = client.LastFrameTime;
			decodeStatistic.SetFrameResolution(bmp.Width, bmp.Height, false);
			return true;
		}
	}
}
