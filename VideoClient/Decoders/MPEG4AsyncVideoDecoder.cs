/*
 * Decodes MPEG4 video on the asynchronous base decoder. I-frames are always accepted, while delta
 * frames are accepted only from the client the base is currently processing, and only non-I-frames
 * may be deferred. Each decoded frame resizes the out buffer's bitmap, is copied in, and gets
 * codec settings and the motion graph applied. It then records its decoder timestamp and the gap
 * from the previous frame. prevTimeStamp is protected so subclasses can reset it.
 */
using System;
using System.Threading;
using Buffers;
using commonUtils;
using Connections;
using packetParser;
using Codecs;
using vi;

namespace Decoders
{
	public class MPEG4AsyncVideoDecoder : MPEG4AsyncDecoder
	{
		protected int prevTimeStamp;

		public MPEG4AsyncVideoDecoder(uint port, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(port, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		public MPEG4AsyncVideoDecoder(uint port, int SourceBufferSize, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(port, SourceBufferSize, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		protected override bool packetTypeIsValid(EPacketType packetType, IStreamClient client)
		{
			return (packetType == EPacketType.ptPROIFrame) || 
				   ((packetType == EPacketType.ptPRODeltaFrame) && client.Equals(обрабатываемыйКлиент));
		}

		protected override bool пакетМожноОтложить(EPacketType packetType)
		{
			return packetType != EPacketType.ptPROIFrame;
		}

        /// <summary>
        /// Resizing and copying happen under the bitmap's write lock. The copy length is whatever
        /// SetResolution returns for the frame size, not the incoming nSize.
        /// </summary>
        protected override unsafe void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
		{
            DecodeStatistic decodeStatistic = client.GetDecodeStatistic(client.OutBuffer_ImageHeaderCopy.source);
			TBitmapBuffer bmpBuf = client.OutDecodedBuffer.BmpBuf;
			using (ImmediatelyWriteLock.Lock(bmpBuf.Sync_Root))
			{
				try
				{
					nSize = bmpBuf.SetResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, J_COLOR_SPACE.JCS_YUVH2V2);
				}
				catch (OutOfMemoryException)
				{
					// On allocation failure, the out buffer is marked read, the event is logged
					// and counted, and the method returns. The timestamps and resolution
					// statistics are left unchanged.
					memoryWatcher.OnOutOfMemoryException();

					client.OutDecodedBuffer.setReaded("TBitmapBuffer.SetResolution() OutOfMemoryException");
					string msg = "Ошибка декодирования MPEG4-потока : недостаточно памяти для создания буфера.";
					logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
					if (decodeStatistic != null)
						decodeStatistic.OnDecoderOutOfMemoryException();
					return;
				}
				fixed (byte* dataPtr = bmpBuf.data)
				{
					TJpeg.j_copy(dataPtr, pBuf.ToPointer(), nSize, 1, 0, 0, 1);
					applyCodecSettings(client.CodecSetting, dataPtr, pFrameInfo.nWidth, pFrameInfo.nHeight);
					applyMotionGraph(client.OriginalClient, dataPtr, pFrameInfo.nWidth, pFrameInfo.nHeight);
				}
			}

			int timeStamp = pFrameInfo.nStamp;
			client.OutDecodedBuffer.DecoderTimeStamp = timeStamp;
			// The gap is an absolute difference. With a previous stamp of 1000 and a current one
			// of 1040, the gap is 40, and 1040 then 1000 also gives 40. After prevTimeStamp is
			// reset to 0, the first gap equals the stamp itself.
			client.OutDecodedBuffer.CalculatedTimegap = Math.Abs(timeStamp - prevTimeStamp);
			prevTimeStamp = timeStamp;
			if (decodeStatistic != null)
				decodeStatistic.SetFrameResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, false);
		}

		protected override void ResetBuffer()
		{
			ProPlay4Lib.PlayM4_ResetBuffer(Port, (uint)BUF_TYPE.BUF_VIDEO_SRC);
		}

	}
}
