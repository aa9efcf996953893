/*
 * Two concrete Dahua video decoders. DahuaAsyncVideoDecoder accepts I-frames from any client and
 * delta frames only from the bound client. It converts each decoded frame into the memento's
 * bitmap with codec settings and a motion overlay, and assigns a timestamp that never goes
 * backwards. DahuaAdaptiveVideoDecoder switches between two modes. Async mode, used while deltas
 * are flowing, shares one memento and derives timestamps from a frame counter. Sync mode, used for
 * runs of I-frames, queues a pooled memento per packet. acquireClientWrapper decides how each
 * packet is held, and getClientWrapper flips the mode when a frame is decoded.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Connections;
using packetParser;
using vi;
using Codecs;
using System.Collections;
using commonUtils;
using System.Collections.Generic;
using Buffers;
namespace Decoders
{
	/// <summary>
	/// Асинхронный опорный смешанный декодер (Dahua-пакетов) с "автоматическим" расчетом временных меток
	/// (кадры могут быть пропущены для обеспечения отсутствия задержек при кодировании "вживую").
	/// </summary>
	public class DahuaAsyncVideoDecoder : DahuaAsyncDecoderWithTime
	{
		/// <summary>
		/// The last timestamp written. Later frames are clamped to at least this value.
		/// </summary>
		protected int prevTimeStamp;

		public override DahuaLib.STREAM_TYPE StreamType
		{
			get { return DahuaLib.STREAM_TYPE.VIDEO; }
		}

		public DahuaAsyncVideoDecoder(uint port, IStopedDecodersController stopedDecodersController,
									  ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(port, stopedDecodersController, logSystem, memoryWatcher)
		{ }
		public DahuaAsyncVideoDecoder(uint port, int SourceBufferSize, IStopedDecodersController stopedDecodersController,
									  ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(port, SourceBufferSize, stopedDecodersController, logSystem, memoryWatcher)
		{ }

		/// <summary>
		/// Also sets invertedYUV as a side effect for I-frame types.
		/// </summary>
		protected override bool packetTypeIsValid(EPacketType packetType, IStreamClient client)
		{
			switch (packetType)
			{
				case EPacketType.ptDahuaInvertedIFrame:
					invertedYUV = true;
					return true;
				case packetParser.EPacketType.ptDahuaIFrame:
				case packetParser.EPacketType.ptDahuaIFrameNew:
					invertedYUV = false;
					return true;
				default:
					// Delta frames only make sense for the stream already bound, so a delta from
					// any other client is rejected.
					return PacketTypeHelper.IsDahuaDelta(packetType) &&
						   client.Equals(обрабатываемыйКлиент);
			}
		}
		/// <summary>
		/// Only deltas may wait while the native buffer is non-empty; I-frames go through.
		/// </summary>
		protected override bool пакетМожноОтложить(EPacketType packetType)
		{
			return PacketTypeHelper.IsDelta(packetType);
		}

		/// <summary>
		/// Statistics come first, then the base sets LastFrameTime, then the bitmap is filled, and
		/// the decoder timestamp is set last.
		/// </summary>
		protected override void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
		{
			var decodeStatistic = client.GetDecodeStatistic(client.OutBuffer_ImageHeaderCopy.source);
			if (decodeStatistic != null)
				decodeStatistic.SetFramesCaptured(client.OutBuffer_ImageHeaderCopy.speed, false);

			base.OnDataDecoded(client, pBuf, nSize, ref pFrameInfo);

			TBitmapBuffer bmpBuf = client.OutDecodedBuffer.BmpBuf;
			using (ImmediatelyWriteLock.Lock(bmpBuf.Sync_Root))
			{
				try
				{
					bmpBuf.SetResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, invertedYUV ? J_COLOR_SPACE.JCS_YCCK : J_COLOR_SPACE.JCS_YCbCr);
				}
				catch (OutOfMemoryException)
				{
					memoryWatcher.OnOutOfMemoryException();
					client.OutDecodedBuffer.setReaded("TBitmapBuffer.SetResolution() OutOfMemoryException");
					string message = string.Format("Ошибка декодирования Dahua-потока : недостаточно памяти для создания буфера.");
					logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));

					if (decodeStatistic != null)
						decodeStatistic.OnDecoderOutOfMemoryException();
					return;
				}

				using (var gch = GCHandle.Alloc(bmpBuf.data, GCHandleType.Pinned).WhenOutOfScope(h => h.Free()))
				{
					IntPtr bufferPointer = Marshal.UnsafeAddrOfPinnedArrayElement(bmpBuf.data, 0);
					TJpeg.j_copy_h2v2_and_swap_CrCb(bufferPointer, pBuf, pFrameInfo.nWidth, pFrameInfo.nHeight, bmpBuf.Pitch, pFrameInfo.nWidth);
					applyCodecSettings(client.CodecSetting, bufferPointer, pFrameInfo.nWidth, pFrameInfo.nHeight);
					applyMotionGraph(client.OriginalClient, bufferPointer, pFrameInfo.nWidth, pFrameInfo.nHeight);
				}
			}

			// For example, prev 400 and stamp 360 give 400 with gap 0, while stamp 440 gives gap
			// 40.
			int currTimeStamp = pFrameInfo.nStamp;
			if (currTimeStamp < prevTimeStamp)
				currTimeStamp = prevTimeStamp;

			client.OutDecodedBuffer.DecoderTimeStamp = currTimeStamp;
			client.OutDecodedBuffer.CalculatedTimegap = Math.Abs(currTimeStamp - prevTimeStamp);
			prevTimeStamp = currTimeStamp;

			if (decodeStatistic != null)
				decodeStatistic.SetFrameResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, false);
		}
		protected override void ResetBuffer()
		{
			DahuaLib.PlayM4_ResetBuffer(Port, 1);
		}
	}
	/// <summary>
	/// Decoder that adapts between the streaming and the I-frame-only modes.
	/// </summary>
	public class DahuaAdaptiveVideoDecoder : DahuaAsyncVideoDecoder, IDecoder
	{
		public DahuaAdaptiveVideoDecoder(uint port, IStopedDecodersController stopedDecodersController,
										 ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(port, stopedDecodersController, logSystem, memoryWatcher)
		{ }

		#region IDecoder Members

		public override string ToString()
		{
			return "DahuaAdaptiveVideoDecoder " + Port;
		}
		#endregion

		protected override void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
		{
			// Counts every decoded frame. Clear and the switch to sync mode reset it to 0.
			int _frameCounter = Interlocked.Increment(ref frameCounter);
			calculate_nStamp(ref pFrameInfo, _frameCounter);

			base.OnDataDecoded(client, pBuf, nSize, ref pFrameInfo);
		}
		protected virtual void calculate_nStamp(ref DahuaLib.FRAME_INFO pFrameInfo, int _frameCounter)
		{
			if (workAsync)
			{
				// Synthesizes a stamp from the frame count. At 25 fps each frame adds 40 ms, so
				// frame 10 gets 400.
				pFrameInfo.nStamp = _frameCounter * (1000 / pFrameInfo.nFrameRate);
			}
			else
				pFrameInfo.nStamp = 0;
		}

		protected override bool пакетМожноОтложить(EPacketType packetType)
		{
			// In sync mode every packet waits while the native buffer holds data, so each memento
			// keeps its own frame.
			return PacketTypeHelper.IsDelta(packetType) || !workAsync;
		}

		private volatile bool wasDeltaFrame = false;
		private int IFrameSequenceCounter = 0;
		protected override ClientDataMemento acquireClientWrapper(EPacketType packetType, int sourceBufferRemain)
		{
			if (wasDeltaFrame)
			{
				if (PacketTypeHelper.IsDahuaI(packetType))
					IFrameSequenceCounter++;
				else
					IFrameSequenceCounter = 0;
			}
			else if (PacketTypeHelper.IsDahuaDelta(packetType))
				wasDeltaFrame = true;

			if (wasDeltaFrame)
			{
				if (IFrameSequenceCounter < 2)
					return base.acquireClientWrapper(packetType, sourceBufferRemain);

				// в буфере не должно ничего быть, иначе отдаем без декодирования
				if (sourceBufferRemain > 0)
					return null;
				// From here on each packet gets its own memento from the pool.
				wasDeltaFrame = false;
				IFrameSequenceCounter = 0;
			}

			var wrapper = wrappersPool.Get();

			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				очередьДекодируемыхКлиентов.Enqueue(wrapper);
			
			return wrapper;
		}

		/// <summary>
		/// In async mode, once delta mode has ended, this switches to sync and resets the counter
		/// and previous timestamp, but this frame still uses the shared memento. In sync mode it
		/// dequeues. If the queue is empty while deltas are flowing again, it switches to async and
		/// empties the pool.
		/// </summary>
		protected override ClientDataMemento getClientWrapper()
		{
			if (workAsync)
			{
				if (!wasDeltaFrame)
				{
					workAsync = false;
					Interlocked.Exchange(ref frameCounter, 0);
					prevTimeStamp = 0;
				}
				return base.getClientWrapper();
			}
			
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				if (очередьДекодируемыхКлиентов.Count > 0)
					return (SyncClientDataMemento)очередьДекодируемыхКлиентов.Dequeue();
				if (wasDeltaFrame)
				{
					workAsync = true;
					wrappersPool.Clear();
				}
			}
			return base.getClientWrapper();
		}


		/// <summary>
		/// Separate from the I-frame player's lock even though the name text is the same.
		/// </summary>
		private NamedObject очередьДекодируемыхКлиентов_SyncRoot = new NamedObject("DahuaAsyncIFramePlayerDecoder.очередьДекодируемыхКлиентов_SyncRoot");
		private Queue очередьДекодируемыхКлиентов = new Queue();
		private SyncClientDataMementoWrapperPool wrappersPool = new SyncClientDataMementoWrapperPool();

		/// <summary>
		/// True while decoding uses the shared memento and counter-based timestamps. It starts
		/// false.
		/// </summary>
		protected bool workAsync;
		protected int frameCounter;

		#region IDecoder Members


		/// <summary>
		/// Возобновление приема данных для клиента.
		/// </summary>
		void IDecoder.Resume(IStreamClient client)
		{
			// Mementos are pooled only in I-frame mode and only after their frame has been read.
			if (!wasDeltaFrame)
			{
				var wrapper = client as SyncClientDataMemento;
				if (wrapper != null && wrapper.OutDecodedBuffer.Readed)
					wrappersPool.Release(wrapper);
			}
		}

		#endregion

		/// <summary>
		/// Empties the pool and the queue before the base Clear, then restarts the frame counter
		/// and timestamp clamp.
		/// </summary>
		public override void Clear()
		{
			wrappersPool.Clear();
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				очередьДекодируемыхКлиентов.Clear();

			base.Clear();

			Interlocked.Exchange(ref frameCounter, 0);
			prevTimeStamp = 0;
		}
	}
}
