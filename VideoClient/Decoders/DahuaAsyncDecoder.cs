/*
 * Decodes Dahua packets from one bound stream client at a time through a native play port, and
 * does it asynchronously. AddClient sizes the source buffer, validates the packet type, binds the
 * client, and then does one of two things: it defers the packet, or it copies the client into a
 * memento and feeds the bytes to Decode. The native decoder later calls OnDataDecoded, which waits
 * until the memento's decoded buffer has been read, captures it, lets the subclass fill it and
 * raises the packet-decoded event. The bound client is guarded by обрабатываемыйКлиент_SyncRoot
 * and the memento by waitingClient_SyncRoot. Clear unbinds the client, resets the native buffer
 * and creates a fresh memento. It also sets clearInvoked, which makes any pending OnDataDecoded
 * wait give up.
 */
using System;
using System.Threading;
using Connections;
using packetParser;
using vi;
using Codecs;
using commonUtils;

namespace Decoders
{
	/// <summary>
	/// Асинхронный  декодер (Dahua-пакетов).
	/// </summary>
    public abstract class DahuaAsyncDecoder : DahuaAsyncDecoderBase, IDecoderWithPort, IDecoder, IDiagnosticObject
    {
        /// <summary>
        /// The client whose stream is currently bound, or null. AddClient replaces it, and Clear or
        /// a NeedDecodeChanged(false) event nulls it.
        /// </summary>
        protected Connections.IStreamClient обрабатываемыйКлиент;
		/// <summary>
		/// Memento returned by the default acquireClientWrapper and getClientWrapper. Clear
		/// replaces it with a new one under waitingClient_SyncRoot.
		/// </summary>
		protected ClientDataMemento _clientState;
		/// <summary>
		/// Set by Clear and reset by each AddClient that reaches Decode. While it is true,
		/// OnDataDecoded returns without writing a frame.
		/// </summary>
		private bool clearInvoked;
		/// <summary>
		/// Created lazily by ToDiagnosticString. Until then OnDataDecoded records no wait state.
		/// </summary>
		private WaitDiagnosticHelper waitDiagnosticHelper;

        /// <summary>
        /// Создает асинхронный  декодер.
        /// </summary>
        public DahuaAsyncDecoder(uint playPort, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(playPort, stopedDecodersController, logSystem, memoryWatcher)
        {
			// This runs a subclass override before the subclass constructor body, so the override
			// must not depend on anything set there.
			_clientState = new_ClientDataMemento();
        }

        /// <summary>
        /// Создает асинхронный  декодер с указанным размером исходного буфера.
        /// </summary>
        public DahuaAsyncDecoder(uint playPort, int SourceBufferSize, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
            : base(playPort, SourceBufferSize, stopedDecodersController, logSystem, memoryWatcher)
        {
			_clientState = new_ClientDataMemento();
        }

		/// <summary>
		/// Lets the subclass choose the memento type. It is called from both constructors and from
		/// Clear.
		/// </summary>
		protected abstract ClientDataMemento new_ClientDataMemento();

        #region Контроль Dahua-видеопотока

        /// <summary>
        /// Null until the first AddClient. After that it holds whether the last packet type was the
        /// new Dahua format.
        /// </summary>
        public bool? IsNew { get; private set; }

        /// <summary>
        /// Следует ждать завершения декодирования кадра.
        /// </summary>
        public bool EnableEndlessWaiting { get; set; }

        /// <summary>
        /// Добавление потока для декодирования.
        /// </summary>
        public override bool AddClient(IStreamClient client)
        {
            // выставляем буфер dll так, чтобы он мог вместить поток.
            if (client.OutBuffer.DataSize > SourceBufferSize)
                Reopen(client.OutBuffer.DataSize + (client.OutBuffer.DataSize / 2));

            bool isNew = PacketTypeHelper.IsDahuaNew(client.OutBuffer.PacketType);

            // On a format switch, for example from old packets to new ones, the port is reopened
            // at its current size so the native library starts from a clean state.
            if (IsNew != null)
            {
                if (isNew != IsNew)
                {
                    Reopen(SourceBufferSize); // при смене типа декодера начинаем с самого чистого состояния dll.
                    IsNew = isNew;
                }
            }
            else IsNew = isNew;

            // The check runs after any reopen, and subclasses may set invertedYUV as a side
            // effect. Rejected packets return false without releasing OutBuffer.
            if (!packetTypeIsValid(client.OutBuffer.PacketType, client))
                return false;

            // Binding a different client first calls Clear for the old one, which also resets the
            // buffer and the memento. The new client is then subscribed so it can unbind itself.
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
				// The packet is deferred when the native buffer is non-empty and the subclass
				// allows deferring this type. It is also deferred when adding it would reach the
				// buffer size: for example, a remain of 400000 plus 130000 bytes against 524288 is
				// deferred.
				int sourceBufferRemain = DahuaLib.PlayM4_GetSourceBufferRemain(Port); 
				if( (sourceBufferRemain!=0 && пакетМожноОтложить(client.OutBuffer.PacketType)) ||
                    sourceBufferRemain + client.OutBuffer.DataSize >= SourceBufferSize)
				{
					return отложить(client, sourceBufferRemain);
				}
                // A null wrapper means the subclass refuses the packet for now, so it is deferred
                // as well.
                wrapper = acquireClientWrapper(client.OutBuffer.PacketType, sourceBufferRemain);
                if (wrapper == null)
                    return отложить(client, sourceBufferRemain);
			}
            // On OutOfMemoryException the packet is released and true is returned, so it counts as
            // consumed and is dropped.
            try 
            {
                wrapper.CopyFrom(client);
            } 
            catch (OutOfMemoryException) 
            {
                memoryWatcher.OnOutOfMemoryException();
                client.OutBuffer.Release(String.Format("DahuaAsyncDecoder[{0}].AddClient({1}) : OutOfMemoryException", Port, client));
                return true;
            }
            // Cleared before Decode so the callback for this packet is not abandoned as a leftover
            // from a previous Clear.
            clearInvoked = false;
            processClientDecode(client);
            // OutBuffer is released only after Decode has read its bytes.
            client.OutBuffer.Release(String.Format("DahuaAsyncDecoder[{0}].AddClient({1})", Port, client));
            return true;
        }

		/// <summary>
		/// Hook for subclasses that need to act before the bytes reach the native decoder.
		/// </summary>
		protected virtual void processClientDecode(IStreamClient client)
		{
            Decode(client.OutBuffer.buffer, client.OutBuffer.DataSize);
		}

        protected abstract bool packetTypeIsValid(EPacketType packetType, IStreamClient client);
        protected abstract bool пакетМожноОтложить(EPacketType packetType);

        /// <summary>
        /// When the bound client no longer needs decoding, the client is unbound and the waiting
        /// client is released. This nulls the field without unsubscribing.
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

        /// <summary>
        /// Возобновление приема данных для клиента.
        /// </summary>
        public void Resume(IStreamClient client)
        {
            
        }

        #endregion

        protected NamedObject обрабатываемыйКлиент_SyncRoot = new NamedObject("DahuaAsyncDecoder.обрабатываемыйКлиент_SyncRoot");


	    /// <summary>
        /// Очистка декодера.
        /// </summary>
        public override void Clear()
        {
            // Order matters: unbind first, reset the native buffer and base state, then swap in a
            // fresh memento. clearInvoked is set last so pending callbacks stop waiting.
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
			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				_clientState = new_ClientDataMemento();
			}

            clearInvoked = true;
            EnableEndlessWaiting = false;
        }

		protected abstract void ResetBuffer();


		bool IDecoder.IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Native decode callback. It drops the frame when no client is bound or the memento was
		/// never filled. Otherwise it waits for the decoded buffer, then passes the frame to the
		/// subclass overload.
		/// </summary>
		protected override void OnDataDecoded(IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo)
		{
			stopedDecodersController.Remove(this);

			ClientDataMemento client = null;

			using (TimedLock.Lock(обрабатываемыйКлиент_SyncRoot))
			{ 
				if (обрабатываемыйКлиент == null)
				{
					releaseWaitingClient();
					return;
				}
			}
			// Блокирование на время записи в буферы, чтобы буфер не мог быть прочитан до завершения записи в него.
			client = getClientWrapper();
			// OriginalClient stays null until CopyFrom has filled the memento, for example right
			// after Clear.
			if (client.OriginalClient == null)
				return;
			
			// The loop polls every 1 ms until the previous frame has been read and the buffer can
			// be locked. Unless EnableEndlessWaiting is set, it gives up after at least one sleep
			// once elapsed time exceeds 2000/nFrameRate ms; at 25 fps that is 80 ms.
			int beginTimeStamp = Environment.TickCount;
			bool timedOut = false;
			while (true)
			{
				if (waitDiagnosticHelper != null && waitDiagnosticHelper.InfoRequired)
					waitDiagnosticHelper.SetWaitState(client);

				if (закрываемся || clearInvoked)
					return;

				using (ImmediatelyReadLock.Lock(client.DecodedBuffers_SyncRoot))
				{
					// Readed means the consumer has taken the previous frame. TryLock then takes
					// the write lock, and setUnreaded marks the buffer as busy again.
					if (client.OutDecodedBuffer.Readed && client.OutDecodedBuffer.TryLock())
					{
						client.OutDecodedBuffer.setUnreaded("DahuaAsyncDecoder.OnDataDecoded capture", this);
						break;
					}
				}

				if (!EnableEndlessWaiting && timedOut
					&& Math.Abs(Environment.TickCount - beginTimeStamp) - 2000/pFrameInfo.nFrameRate > 0)// wait + 2 threads  switch period
				{
					// мы не могли декодировать больше, чем успевают забирать из декодера
					//...значит, насколько бы ни был быстр декодер, мы будем терять кадры на выходе.
					//...зато не будет тормозить весь процесс приёма видео
					// (TryLock never succeeded, so there is no lock of ours to release)
					return;
				}
				Thread.Sleep(1);
				timedOut = true;
			}

			// The subclass writes the frame while the buffer lock is held. The timestamp is set
			// before the lock is released, so readers never see a half-written frame.
			OnDataDecoded(client, pBuf, nSize, ref pFrameInfo);
            client.OutDecodedBuffer.TimeStampMs = client.LastFrameTime;
			client.OutDecodedBuffer.ReleaseLock();

			DecodeArgs args = new DecodeArgs(true);
			OnPacketDecode(this, client, args);
		}

        
		/// <summary>
		/// The default ignores both arguments and always shares the single memento.
		/// </summary>
		protected virtual ClientDataMemento acquireClientWrapper(EPacketType packetType, int sourceBufferRemain)
		{
			return _clientState;
		}
		protected virtual ClientDataMemento getClientWrapper()
		{
			return _clientState;
		}
		protected abstract void OnDataDecoded(ClientDataMemento client, IntPtr pBuf, int nSize, ref DahuaLib.FRAME_INFO pFrameInfo);

		#region IDiagnosticObject Members

		/// <summary>
		/// The first call creates the wait helper, so wait states are only collected after
		/// diagnostics have been requested once.
		/// </summary>
		public virtual string ToDiagnosticString()
		{
			string res = DebugInfo() + ", wait state:";
			if (waitDiagnosticHelper == null)
				waitDiagnosticHelper = new WaitDiagnosticHelper();
			var state = waitDiagnosticHelper.GetWaitState();
			if (state != null)
			{
				res += " client = " + state.UserObject + Environment.NewLine + state.StackTrace;
			}
			else
				res += " no wait";
			
			return res;
		}
		/// <summary>
		/// Offers one action, which runs Clear.
		/// </summary>
		public System.Collections.Generic.IEnumerable<DiagnosticAction> GetDiagnosticActions()
		{
			return new System.Collections.Generic.List<DiagnosticAction>()
				{
					new DiagnosticAction("Clear", (IDiagnosticObject sender, string args)=>
					{
						Clear();
						return ToString() + " Clear()";
					})
				};
		}

		#endregion
	}
}
