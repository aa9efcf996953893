/*
 * Decodes I-frame packets for many sources through one native port, pairing each decoded frame
 * with the oldest queued client wrapper. AddClient takes a pooled wrapper, copies the client into
 * it and feeds the bytes to the port. It parks the packet instead when the source buffer lacks
 * room or that source already has a frame queued. OnDataDecoded dequeues a wrapper and waits
 * without a timeout for its previous frame to be read. It then copies and adjusts the pixels,
 * publishes them and starts the parked packet.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Connections;
using Buffers;
using Codecs;
using packetParser;
using vi;

namespace Decoders
{
	public class MPEG4AsyncIFramePlayerDecoder : MPEG4AsyncDecoderBase, IDecoderWithPort, IDiagnosticObject
	{
		public bool EnableEndlessWaiting  // тут безполезное проперти, добавлено, чтобы можно было выполнять ToDiagnosticString для произвольного декодера
		{
			get { return true; }
			set { }
		}

		NamedObject очередьДекодируемыхКлиентов_SyncRoot = new NamedObject("MPEG4AsyncIFramePlayerDecoder.очередьДекодируемыхКлиентов_SyncRoot");
		/// <summary>
		/// FIFO of wrappers whose data was fed but whose frames are not yet decoded; AddClient
		/// keeps it to at most one per source.
		/// </summary>
		Queue очередьДекодируемыхКлиентов = new Queue();

		/// <summary>
		/// Wrappers come back here through IDecoder.Resume once their frame has been read.
		/// </summary>
		SyncClientDataMementoWrapperPool wrappersPool = new SyncClientDataMementoWrapperPool();

		public MPEG4AsyncIFramePlayerDecoder(uint playPort, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, 524288, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		protected override unsafe void OnDataDecoded(IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
		{
			stopedDecodersController.Remove(this);

			SyncClientDataMemento wrapper = null;

			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				// A decoded frame with no queued wrapper is dropped, but the parked packet is
				// still started.
				if (очередьДекодируемыхКлиентов.Count == 0)
				{
					addWaitingClient();
					return;
				}
				wrapper = (SyncClientDataMemento)очередьДекодируемыхКлиентов.Dequeue();
			}

			// Unlike the base async decoder this waits with no timeout; only closing ends the loop
			// early.
			while (true)
			{
				if (waitDiagnosticHelper != null && waitDiagnosticHelper.InfoRequired)
					waitDiagnosticHelper.SetWaitState(wrapper);

				if (закрываемся)
					return; // не освобождаем kadr, т.к. его освободит закрывающая процедура

				using (ImmediatelyReadLock.Lock(wrapper.DecodedBuffers_SyncRoot))
					if (wrapper.OutDecodedBuffer.Readed && wrapper.OutDecodedBuffer.TryLock())
					{
						wrapper.OutDecodedBuffer.setUnreaded("MPEG4AsyncIFramePlayerDecoder.OnDataDecoded capture", this);
						break;
					}
				Thread.Sleep(1);
			}

			DecodeStatistic decodeStatistic = wrapper.GetDecodeStatistic(wrapper.OutBuffer_ImageHeaderCopy.source);
			TBitmapBuffer decodedBmpBuf = wrapper.OutDecodedBuffer.BmpBuf;

			using (ImmediatelyWriteLock.Lock(decodedBmpBuf.Sync_Root))
			{
				try
				{
					// SetResolution returns the byte size of the resized bitmap, which becomes the
					// copy length below.
					nSize = decodedBmpBuf.SetResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, J_COLOR_SPACE.JCS_YUVH2V2);
				}
				catch (OutOfMemoryException)
				{
					// Hands the buffer back read and unlocked so the consumer and later frames are
					// not blocked, then logs and starts the parked packet.
					memoryWatcher.OnOutOfMemoryException();
					wrapper.OutDecodedBuffer.setReaded("TBitmapBuffer.SetResolution() OutOfMemoryException");
					wrapper.OutDecodedBuffer.ReleaseLock();
					string message = "Ошибка декодирования MPEG4-потока : недостаточно памяти для создания буфера.";
					logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме, null, null));
					if (decodeStatistic != null)
						decodeStatistic.OnDecoderOutOfMemoryException();
					addWaitingClient(); // запускаем ожидающий клиент
					return;
				}

				fixed (byte* bmp = decodedBmpBuf.data)
				{
					TJpeg.j_copy(bmp, (void*)pBuf, nSize, 1, 0, 0, 1);
					applyCodecSettings(wrapper.CodecSetting, bmp, pFrameInfo.nWidth, pFrameInfo.nHeight);
				}
			}

			// LastFrameTime was copied from the client in AddClient, so the decoded frame keeps
			// the packet's own time.
			wrapper.OutDecodedBuffer.TimeStampMs = wrapper.LastFrameTime;
			wrapper.OutDecodedBuffer.ReleaseLock();
			DecodeArgs args = new DecodeArgs(true);
			OnPacketDecode(this, wrapper, args); // должна быть в той же синхронизации что и release

			if (decodeStatistic != null)
				decodeStatistic.SetFrameResolution(pFrameInfo.nWidth, pFrameInfo.nHeight, false);

			addWaitingClient(); // запускаем ожидающий клиент
		}

		#region  IDecoder Members

		bool IDecoder.IsSynchronized
		{
			get { return false; }
		}

		public override bool AddClient(IStreamClient client)
		{
			if (client.OutBuffer.PacketType != packetParser.EPacketType.ptPROIFrame)
				return false;

			while (client.OutBuffer.DataSize > SourceBufferSize)
				Reopen(SourceBufferSize + SourceBufferSize / 2);

			SyncClientDataMemento wrapper;

			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				int sourceBufferRemain = ProPlay4Lib.PlayM4_GetSourceBufferRemain(Port);
				// Keeps ЗапасВБуфере bytes free and one frame per source in flight; -1 is stored
				// because the remaining size is only used for diagnostics.
				if (sourceBufferRemain + client.OutBuffer.DataSize + ЗапасВБуфере >= SourceBufferSize || очередьДекодируемыхКлиентов_Contains(client.OutBuffer.ImageHeader.source))
					return отложить(client, -1);
			}

			wrapper = wrappersPool.Get();
			try { wrapper.CopyFrom(client); }
			catch (OutOfMemoryException)
			{
				memoryWatcher.OnOutOfMemoryException();
				client.OutBuffer.Release("MPEG4AsyncIFramePlayerDecoder.AddClient(" + client + ") wrapper.CopyFrom() : OutOfMemoryException");
				return true;
			}

			// Enqueue and feed under one lock so queue order matches the order data reaches the
			// port, which is how OnDataDecoded pairs frames with wrappers.
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
			{
				очередьДекодируемыхКлиентов.Enqueue(wrapper);
				Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);
			}

			client.OutBuffer.Release("MPEG4AsyncIFramePlayerDecoder.AddClient(" + client + ")");
			return true;
		}

		bool очередьДекодируемыхКлиентов_Contains(byte source)
		{
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				foreach (IClient c in очередьДекодируемыхКлиентов)
					if (c.OutBuffer_ImageHeaderCopy.source == source)
						return true;
			return false;
		}

		/// <summary>
		/// A wrapper returns to the pool only after its decoded buffer has been read.
		/// </summary>
		void IDecoder.Resume(IStreamClient client)
		{
			if (client.OutDecodedBuffer.Readed)
				wrappersPool.Release((SyncClientDataMemento)client);
		}

		public override void Clear()
		{
			// Queued wrappers are discarded, then the base releases the parked packet.
			wrappersPool.Clear();
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				очередьДекодируемыхКлиентов.Clear();
			base.Clear();
		}

		#endregion

		public override string ToString()
		{
			return "HikVisionAsyncIFramePlayerDecoder " + Port;
		}

		#region IDiagnosticObject Members

		/// <summary>
		/// Lists queued wrappers and the last recorded wait state.
		/// </summary>
		public string ToDiagnosticString()
		{
			string result = "очередьДекодируемыхКлиентов: ";
			using (TimedLock.Lock(очередьДекодируемыхКлиентов_SyncRoot))
				foreach (IClient c in очередьДекодируемыхКлиентов)
					result += c + ", ";
			result = result.TrimEnd(',', ' ');

			if (waitDiagnosticHelper == null)
				waitDiagnosticHelper = new WaitDiagnosticHelper();

			WaitDiagnosticHelper.WaitState ws = waitDiagnosticHelper.GetWaitState();
			if (ws != null)
			{
				result += Environment.NewLine + ws.StackTrace + Environment.NewLine;
				result += "client = " + ws.UserObject;
			}
			else
				result += " no wait";

			return result;
		}

		WaitDiagnosticHelper waitDiagnosticHelper;

		public IEnumerable<DiagnosticAction> GetDiagnosticActions()
		{
			return new List<DiagnosticAction>() 
			{ 
				new DiagnosticAction("Clear", (sender, args) => { Clear(); return sender + " Clear()"; })
			};
		}

		#endregion
	}
}
