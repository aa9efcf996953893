/*
 * Decodes Dahua I-frames from several sources through one native port. Each decoded frame is
 * matched with the memento queued for the packet that produced it. AddClient accepts only the
 * three I-frame types and grows the source buffer. It defers a packet when the buffer is nearly
 * full or that source already has a frame queued. Otherwise it copies the client into a pooled
 * memento, then enqueues it and calls Decode under one queue lock so the queue order follows the
 * decode order. OnDataDecoded dequeues the oldest memento, waits with no timeout for its decoded
 * buffer, converts the frame into the bitmap, raises the event and retries a deferred client.
 * Clear marks queued frames as stale, and the next AddClient waits up to 500 ms for them to drain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using commonUtils;
using Connections;
using vi;
using Codecs;
using Buffers;
namespace Decoders
{
	/// <summary>
	/// Dahua - асинхронный декодер для I-фреймов.
	/// </summary>
	public class DahuaAsyncIFramePlayerDecoder : DahuaAsyncDecoderBase, IDecoderWithPort, IDecoder, IDiagnosticObject
	{
		/// <summary>
		/// Reset by Clear when frames are still queued. Set by the callback once it finds the queue
		/// empty. AddClient waits on it after a Clear.
		/// </summary>
		private ManualResetEvent clearEvent;
		/// <summary>
		/// Volatile because it is written by Clear and AddClient and read on the native callback
		/// thread.
		/// </summary>
		private volatile bool clearInvoked;
		private WaitDiagnosticHelper waitDiagnosticHelper;

		/// <summary>
		/// Always true, and the setter is ignored. OnDataDecoded here has no timeout.
		/// </summary>
		public bool EnableEndlessWaiting
		{
			get { return true; }
			set { }
		}

		private NamedObject очередьДекодируемыхКлиентов_SyncRoot = new NamedObject("DahuaAsyncIFramePlayerDecoder.очередьДекодируемыхКлиентов_SyncRoot");
		/// <summary>
		/// Mementos in the order their packets were passed to Decode. Each callback takes the
		/// oldest one.
		/// </summary>
		private Queue<IClient> очередьДекодируемыхКлиентов = new Queue<IClient>();
		/// <summary>
		/// Reuses mementos. Resume returns one to the pool once its frame has been read.
		/// </summary>
		private SyncClientDataMementoWrapperPool wrappersPool = new SyncClientDataMementoWrapperPool();

		/// <summary>
		/// Uses a fixed 524288-byte source buffer. The event starts signaled, so no wait happens
		/// before any Clear.
		/// </summary>
		public DahuaAsyncIFramePlayerDecoder(uint playPort, IStopedDecodersController stopedDecodersController,
											 ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, 524288, stopedDecodersController, logSystem, memoryWatcher)
		{
			clearEvent = new ManualResetEvent( true );
		}

		/// <summary>
		/// The base is disposed before the event it may still reference through callbacks.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			clearEvent.Dispose();
		}

		/// <summary>
		/// Определяет является ли декодер подходящим для декомпрессии потока
		/// </summary>
		public override DahuaLib.STREAM_TYPE StreamType
		{
			get { return DahuaLib.STREAM_TYPE.VIDEO; }
		}

		protected override void OnDataDecoded(IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
		{
			stopedDecodersController.Remove(this);

			SyncClientDataMemento client = null;

			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				if (очередьДекодируемыхКлиентов.Count > 0)
					client = (SyncClientDataMemento)очередьДекодируемыхКлиентов.Dequeue();

			// An empty queue means there is no owner for this frame. After a Clear it also means
			// every stale frame has drained, so waiting AddClient calls are released.
			if (client == null)
			{
				if (clearInvoked)
					clearEvent.Set();

				addWaitingClient();
				return;
			}

			// A stale frame from before Clear: its memento has already been dequeued, so the frame
			// is discarded.
			if ( clearInvoked )
				return;

			// Unlike the base decoder this loop never times out. It ends only on shutdown or when
			// the buffer is captured.
			while (true)
			{
				if (waitDiagnosticHelper != null && waitDiagnosticHelper.InfoRequired)
					waitDiagnosticHelper.SetWaitState(client);

				if (закрываемся)
					return;

				using (ImmediatelyReadLock.Lock(client.DecodedBuffers_SyncRoot))
				{
					if (client.OutDecodedBuffer.Readed && client.OutDecodedBuffer.TryLock())
					{
						client.OutDecodedBuffer.setUnreaded("DahuaAsyncIFramePlayerDecoder.OnDataDecoded capture", this);
						break;
					}
				}
				Thread.Sleep(1);
			}
			
			var decodeStatistic = client.GetDecodeStatistic(client.OutBuffer_ImageHeaderCopy.source);
			if (decodeStatistic != null)
				decodeStatistic.SetFramesCaptured(client.OutBuffer_ImageHeaderCopy.speed, false);

			TBitmapBuffer bmpBuf = client.OutDecodedBuffer.BmpBuf;

			using (ImmediatelyWriteLock.Lock(bmpBuf.Sync_Root))
			{
				try
				{
					// The color space follows invertedYUV, which the most recent AddClient set for
					// the whole decoder.
					bmpBuf.SetResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, invertedYUV ? J_COLOR_SPACE.JCS_YCCK : J_COLOR_SPACE.JCS_YCbCr);
				}
				catch (OutOfMemoryException)
				{
					// On failure the buffer is marked read and unlocked so it can be captured
					// again, and a deferred client is retried.
					memoryWatcher.OnOutOfMemoryException();
					client.OutDecodedBuffer.setReaded("TBitmapBuffer.SetResolution() OutOfMemoryException");
					client.OutDecodedBuffer.ReleaseLock();
					string message = string.Format("Ошибка декодирования MPEG4-потока : недостаточно памяти для создания буфера.");
					logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));

					if (decodeStatistic != null)
						decodeStatistic.OnDecoderOutOfMemoryException();
					addWaitingClient();
					return;
				}

				// The bitmap array is pinned so native code can write into it, and the handle is
				// freed when the using block ends.
				using ( var gch = GCHandle.Alloc( bmpBuf.data, GCHandleType.Pinned ).WhenOutOfScope( h => h.Free() ) )
				{
					IntPtr bufferPointer = Marshal.UnsafeAddrOfPinnedArrayElement( bmpBuf.data, 0);
					// Copies the width by height frame into the bitmap using the bitmap's row
					// pitch, then applies the client's codec settings in place.
					TJpeg.j_copy_h2v2_and_swap_CrCb(bufferPointer, pBuf, pFrameInfo.nWidth, pFrameInfo.nHeight, bmpBuf.Pitch, pFrameInfo.nWidth);
					applyCodecSettings(client.CodecSetting, bufferPointer, pFrameInfo.nWidth, pFrameInfo.nHeight);
				}
			}
			client.OutDecodedBuffer.TimeStampMs = client.LastFrameTime;
			client.OutDecodedBuffer.ReleaseLock();

			var args = new DecodeArgs(true);
			OnPacketDecode(this, client, args);
			if (decodeStatistic != null)
				decodeStatistic.SetFrameResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, false);
			// Each finished frame frees space in the native buffer, so a deferred client is
			// offered again.
			addWaitingClient();
		}

		bool IDecoder.IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Добавление потока для декодирования.
		/// </summary>
		public override bool AddClient(IStreamClient client)
		{
			// Also records the YUV order used when the frame is converted.
			packetParser.EPacketType packetType = client.OutBuffer.PacketType;
			switch (packetType)
			{
				case packetParser.EPacketType.ptDahuaInvertedIFrame:
					invertedYUV = true;
					break;
				case packetParser.EPacketType.ptDahuaIFrame:
				case packetParser.EPacketType.ptDahuaIFrameNew:
					invertedYUV = false;
					break;
				default:
					return false;
			}
			// Reopens at 1.5 times the current size until the packet fits. For example, 524288
			// becomes 786432 and then 1179648 for a 1000000-byte packet.
			while (client.OutBuffer.DataSize > SourceBufferSize)
				Reopen(SourceBufferSize + SourceBufferSize / 2);

			// Only one frame per source byte may be in flight. A second one is deferred until the
			// first is decoded.
			bool alreadyHasThatSource = очередьДекодируемыхКлиентов_Contains(client.OutBuffer.ImageHeader.source);
 
			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				// ЗапасВБуфере keeps a reserve in the native buffer. -1 is passed because the
				// remaining size is not tracked here.
				if (DahuaLib.PlayM4_GetSourceBufferRemain(Port) + client.OutBuffer.DataSize + ЗапасВБуфере >= SourceBufferSize ||
					alreadyHasThatSource)
				{
					return отложить(client, -1);
				}
			}

			var wrapper = wrappersPool.Get();
			try
			{
				wrapper.CopyFrom(client);
			}
			catch (OutOfMemoryException)
			{
				memoryWatcher.OnOutOfMemoryException();
				client.OutBuffer.Release(String.Format("DahuaAsyncIFramePlayerDecoder.AddClient({0}) wrapper.CopyFrom() : OutOfMemoryException", client));
				return true;
			}
			// Waits up to 500 ms for stale frames from before Clear to drain. The flag is cleared
			// either way.
			if (clearInvoked)
			{
				clearEvent.WaitOne(500);
				clearInvoked = false;
			}
			// Enqueue and Decode share one lock so another AddClient cannot slip its memento
			// between them.
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				очередьДекодируемыхКлиентов.Enqueue(wrapper);
				Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);
			}

			client.OutBuffer.Release(String.Format("DahuaAsyncIFramePlayerDecoder.AddClient({0})", client));
			return true;
		}

		/// <summary>
		/// Matches by the source byte of each queued memento's image header copy.
		/// </summary>
		private bool очередьДекодируемыхКлиентов_Contains(byte source)
		{
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				foreach (IClient client in очередьДекодируемыхКлиентов)
				{
					if (client.OutBuffer_ImageHeaderCopy.source == source)
						return true;
				}
			return false;
		}

		/// <summary>
		/// Возобновление приема данных для клиента.
		/// </summary>
		void IDecoder.Resume(IStreamClient client)
		{
			// A memento goes back to the pool only after its decoded frame has been read.
			if (client.OutDecodedBuffer.Readed)
				wrappersPool.Release((SyncClientDataMemento)client);
		}


		/// <summary>
		/// Очистка декодера.
		/// </summary>
		public override void Clear()
		{
			// The flag is raised only if frames are still pending, since otherwise no callback
			// would ever set clearEvent.
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				if (очередьДекодируемыхКлиентов.Count > 0)
				{
					clearInvoked = true;
					clearEvent.Reset();
				}

			wrappersPool.Clear();
			base.Clear();
		}

		public override string ToString()
		{
			return "DahuaAsyncIFramePlayerDecoder " + Port;
		}
		/// <summary>
		/// Lists the queued mementos and the last recorded wait state. The first call creates the
		/// wait helper.
		/// </summary>
		public string ToDiagnosticString()
		{
			string res = "очередьДекодируемыхКлиентов: ";
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				foreach (IClient item in очередьДекодируемыхКлиентов)
					res += item.ToString() + ", ";
			}
			res = res.TrimEnd(new char[] { ',', ' ' });

			if (waitDiagnosticHelper == null)
				waitDiagnosticHelper = new WaitDiagnosticHelper();
			var state = waitDiagnosticHelper.GetWaitState();
			if (state != null)
			{
				res += Environment.NewLine + state.StackTrace + Environment.NewLine;
				res += "client = " + state.UserObject;
			}
			else
				res += " no wait";

			return res;
		}
		/// <summary>
		/// Offers one action, which runs Clear and reports the sender.
		/// </summary>
		public IEnumerable<DiagnosticAction> GetDiagnosticActions()
		{
			return new System.Collections.Generic.List<DiagnosticAction>()
  				{
  					new DiagnosticAction("Clear", (IDiagnosticObject sender, string args)=>
  					{
						Clear();
  						return sender.ToString() + " Clear()";
  					})
  				};
		}
	}
}
