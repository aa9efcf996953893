/*
 * Decodes compressed packets from one stream client at a time through the native player port and
 * publishes each decoded frame with a client-time stamp. AddClient copies the client into a single
 * memento and feeds its bytes with Decode, or parks the packet as the waiting client when the
 * source buffer is too full. OnDataDecoded runs on the decoder thread. It starts the parked
 * packet, waits for the consumer to read the previous frame, then stamps, fills and publishes the
 * new one. The offset that maps decoder stamps to client time is learned once after each Clear.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using Connections;
using packetParser;
using vi;
using Codecs;

namespace Decoders
{
	public abstract class MPEG4AsyncDecoder : MPEG4AsyncDecoderBase, IDecoderWithPort, IDecoderOfMotionGraph, IDiagnosticObject
	{
		/// <summary>
		/// When true, OnDataDecoded waits for the consumer with no timeout; Clear sets it back to
		/// false.
		/// </summary>
		public bool EnableEndlessWaiting { get; set; }

		/// <summary>
		/// Client being decoded; a different client arriving runs Clear first, and null makes
		/// OnDataDecoded drop frames.
		/// </summary>
		protected IStreamClient обрабатываемыйКлиент;
		/// <summary>
		/// Set by Clear and reset by AddClient just before feeding data, so a wait loop left over
		/// from before a Clear gives up.
		/// </summary>
		bool clearInvoked = false;
		volatile bool timeOffsetCalculated = false;
		/// <summary>
		/// Added to the decoder stamp to give client time, while currDecoderTime holds the previous
		/// frame's stamp; both, with the flag, are guarded by decoderTime_SyncRoot.
		/// </summary>
		protected long timeOffset;
		protected int currDecoderTime;

		ClientDataMemento _clientState = new AsyncClientDataMemento();
		protected NamedObject обрабатываемыйКлиент_SyncRoot = new NamedObject("MPEG4AsyncDecoder.обрабатываемыйКлиент_SyncRoot");
		protected NamedObject decoderTime_SyncRoot = new NamedObject("MPEG4AsyncVideoDecoder.decoderTime_SyncRoot");

		public MPEG4AsyncDecoder(uint playPort, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		public MPEG4AsyncDecoder(uint playPort, int SourceBufferSize, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, SourceBufferSize, stopedDecodersController, logSystem, memoryWatcher)
		{
		}

		protected abstract void ResetBuffer();

		/// <summary>
		/// Returns false only when the packet type is rejected or another packet already waits, and
		/// then the caller keeps the buffer; on true the buffer was released here or parked.
		/// </summary>
		public override bool AddClient(IStreamClient client)
		{
			// Grows the source buffer by half until the packet fits, e.g. 409600 to 614400 to
			// 921600 for a 700000-byte packet; each Reopen runs Clear.
			while (client.OutBuffer.DataSize > SourceBufferSize)
				Reopen(SourceBufferSize + SourceBufferSize / 2);

			if (!packetTypeIsValid(client.OutBuffer.PacketType, client))
				return false;

			using (TimedLock.Lock(обрабатываемыйКлиент_SyncRoot))
			{
				if (!client.Equals(обрабатываемыйКлиент))
				{
					if (обрабатываемыйКлиент != null)
						Clear();
					обрабатываемыйКлиент = client;
					обрабатываемыйКлиент.NeedDecodeChanged += обрабатываемыйКлиент_NeedDecodeChanged;
				}
			}

			ClientDataMemento wrapper = null;

			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				int sourceBufferRemain = ProPlay4Lib.PlayM4_GetSourceBufferRemain(Port);
				// && binds first: a deferrable packet waits whenever the buffer holds any data,
				// and any packet waits if it would not fit, e.g. remain 400000 plus 10000 bytes is
				// at least 409600.
				if (sourceBufferRemain != 0 && пакетМожноОтложить(client.OutBuffer.PacketType) || sourceBufferRemain + client.OutBuffer.DataSize >= SourceBufferSize)
					return отложить(client, sourceBufferRemain);

				wrapper = acquireClientWrapper(client.OutBuffer.PacketType, sourceBufferRemain);
				if (wrapper == null)
					return отложить(client, sourceBufferRemain);
			}

			// Out of memory drops the packet but reports it as handled.
			try { wrapper.CopyFrom(client); }
			catch (OutOfMemoryException)
			{
				memoryWatcher.OnOutOfMemoryException();
				client.OutBuffer.Release("MPEG4AsyncDecoder[" + Port + "].AddClient(" + client + ") : OutOfMemoryException");
				return true;
			}
			calcTimeOffset(client.LastFrameTime);

			// Reset before feeding so the frame made from this data is not abandoned by the wait
			// loop.
			clearInvoked = false;
			Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);

			client.OutBuffer.Release("MPEG4AsyncDecoder[" + Port + "].AddClient(" + client + ")");
			return true;
		}

		/// <summary>
		/// Acts only for the first packet after Clear. Example: lastFrameTime 5000 with
		/// currDecoderTime 0 gives offset 5000; a zero result becomes 1, unlike the 0 that Clear
		/// writes.
		/// </summary>
		private void calcTimeOffset(long lastFrameTime)
		{
			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				if (timeOffsetCalculated)
					return;
				timeOffset = lastFrameTime - currDecoderTime;
				if (timeOffset == 0)
					timeOffset = 1;
				timeOffsetCalculated = true;
			}
		}

		public void Resume(IStreamClient client)
		{
		}

		public override void Clear()
		{
			using (TimedLock.Lock(обрабатываемыйКлиент_SyncRoot))
			{
				if (обрабатываемыйКлиент != null)
				{
					обрабатываемыйКлиент.NeedDecodeChanged -= обрабатываемыйКлиент_NeedDecodeChanged;
					обрабатываемыйКлиент = null;
				}
			}

			ResetBuffer();
			base.Clear();

			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				timeOffset = 0;
				timeOffsetCalculated = false;
				currDecoderTime = 0;
			}

			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				_clientState = new AsyncClientDataMemento();
			}

			clearInvoked = true;
			EnableEndlessWaiting = false;
		}

		#region IDecoder Members

		bool IDecoder.IsSynchronized
		{
			get { return false; }
		}

		#endregion

		protected abstract void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo);

		/// <summary>
		/// Runs on the native decoder thread once per decoded frame.
		/// </summary>
		protected override void OnDataDecoded(IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo)
		{
			stopedDecodersController.Remove(this);

			ClientDataMemento wrapper;

			using (TimedLock.Lock(обрабатываемыйКлиент_SyncRoot))
			{
				if (обрабатываемыйКлиент == null)
				{
					releaseWaitingClient();
					return;
				}
			}

			// Output means source buffer space was freed, so the parked packet is retried here,
			// re-entering AddClient on this thread.
			addWaitingClient();

			wrapper = getClientWrapper();
			if (wrapper.OriginalClient == null)
				return;

			int startTime = Environment.TickCount;
			bool afterSleep = false;

			while (true)
			{
				if (waitDiagnosticHelper != null && waitDiagnosticHelper.InfoRequired)
					waitDiagnosticHelper.SetWaitState(wrapper);

				if (закрываемся || clearInvoked)
					return; // не освобождаем kadr, т.к. его освободит закрывающая процедура

				using (ImmediatelyReadLock.Lock(wrapper.DecodedBuffers_SyncRoot))
					if (wrapper.OutDecodedBuffer.Readed && wrapper.OutDecodedBuffer.TryLock())
					{
						wrapper.OutDecodedBuffer.setUnreaded("MPEG4AsyncDecoder.OnDataDecoded capture", this);
						break;
					}

				// After at least one 1 ms sleep, drops the frame once waiting exceeds two frame
				// intervals, e.g. 80 ms at 25 fps.
				if (!EnableEndlessWaiting && afterSleep && Math.Abs(Environment.TickCount - startTime) - 2000 / pFrameInfo.nFrameRate > 0)
				{
					// The frame is dropped; TryLock never succeeded, so there is no lock of ours to
					// release.
					return;
				}

				Thread.Sleep(1);
				afterSleep = true;
			}

			using (TimedLock.Lock(decoderTime_SyncRoot))
			{
				int decoderTime = pFrameInfo.nStamp;
				long newFrameTime = 0;
				newFrameTime = timeOffset + decoderTime;
				// This frame still uses the old offset; clearing the flag makes the next AddClient
				// learn a new one. Example: a stamp of 0 after 90000 differs by more than 1500.
				if (timeOffsetCalculated && Math.Abs(decoderTime - currDecoderTime) > 1500)
				{	// при переконнекте декодер может выдать нулевой PTS
					// в этом случае время прихода PTS может сильно отличаться и нужно пересчитать timeOffset
					timeOffsetCalculated = false;
				}
				if (newFrameTime == 0)
					newFrameTime = 1;
				wrapper.LastFrameTime = newFrameTime;
				currDecoderTime = decoderTime;
			}

			OnDataDecoded(wrapper, pBuf, nSize, ref pFrameInfo);

			// Stamped and unlocked only after the subclass has written the pixels, then
			// subscribers are notified.
			wrapper.OutDecodedBuffer.TimeStampMs = wrapper.LastFrameTime;
			wrapper.OutDecodedBuffer.ReleaseLock();
			DecodeArgs args = new DecodeArgs(true);
			OnPacketDecode(this, wrapper, args); // должна быть в той же синхронизации что и release
		}

		#region MPEG4 Decoder Abstract Members

		protected abstract bool packetTypeIsValid(packetParser.EPacketType packetType, IStreamClient client);
		protected abstract bool пакетМожноОтложить(packetParser.EPacketType packetType);

		/// <summary>
		/// Every packet gets the same memento; an override that returns null makes AddClient defer
		/// the packet.
		/// </summary>
		protected virtual ClientDataMemento acquireClientWrapper(packetParser.EPacketType packetType, int sourceBufferRemain)
		{
			return _clientState;
		}

		protected virtual ClientDataMemento getClientWrapper()
		{
			return _clientState;
		}

		#endregion

		/// <summary>
		/// On needDecode false, later frames hit the null check in OnDataDecoded and are dropped,
		/// and the parked packet is released.
		/// </summary>
		void обрабатываемыйКлиент_NeedDecodeChanged(IStreamClient client, bool needDecode)
		{
			if (!needDecode)
			{
				using (TimedLock.Lock(обрабатываемыйКлиент_SyncRoot))
				{
					обрабатываемыйКлиент = null;
				}

				releaseWaitingClient();
			}
		}

		public virtual string ToDiagnosticString()
		{
			string result = DebugInfo() + ", wait state:";

			// Created lazily, so OnDataDecoded records no wait state before the first diagnostic
			// request.
			if (waitDiagnosticHelper == null)
				waitDiagnosticHelper = new WaitDiagnosticHelper();

			WaitDiagnosticHelper.WaitState ws = waitDiagnosticHelper.GetWaitState();
			if (ws != null)
				result += " client = " + ws.UserObject + Environment.NewLine + ws.StackTrace;
			else
				result += " no wait";

			return result;
		}

		WaitDiagnosticHelper waitDiagnosticHelper;

		public IEnumerable<DiagnosticAction> GetDiagnosticActions()
		{
			return new System.Collections.Generic.List<DiagnosticAction>() 
			{ 
				new DiagnosticAction("Clear", (sender, args) => { Clear(); return ToString() + " Clear()"; })
			};
		}
	}
}
