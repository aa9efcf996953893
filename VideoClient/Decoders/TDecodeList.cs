/*
 * Base for decode lists that run a fixed set of decode threads over a shared queue of stream
 * clients. AddClient queues clients whose packet type the subclass accepts and wakes the threads.
 * Each thread takes one client per pass, calls the subclass Decode, and delivers the result to
 * OnPacketDecodeCallback through processDecoded. Results that cannot be delivered yet are parked
 * in decodedClients and retried on later passes. In sync mode a thread decodes from the client
 * into its locked InDecodedBuffer. In async mode it copies the packet, releases the client's
 * buffer at once, and decodes into a pooled OneBufferWrapper, with the client's DecodeContext
 * keeping deliveries in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using NLog;

using vi;
using commonUtils;

using Codecs;
using Buffers;

using Connections;
using packetParser;

namespace Decoders
{
	public abstract class TDecodeList : IDecoder, IDisposable, IDiagnosticObject
	{
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		public abstract string Name { get; }

		/// <summary>
		/// The packet handed to Decode; the last three fields are filled from the image header only
		/// by the sync path and stay zero in async mode.
		/// </summary>
		public struct DecodeData
		{
			public byte[] Buffer;
			public int DataSize;
			public EPacketType PacketType;
			public readonly string DebugInfo;
			public readonly UInt32 FrameIndex;
			public readonly byte PayloadType;
			public readonly byte Speed;

			public DecodeData(byte[] buffer, int datasize, EPacketType packetType, string debugInfo,
							  UInt32 frameIndex = 0, byte payloadType = 0, byte speed = 0)
			{
				Buffer = buffer;
				DataSize = datasize;
				PacketType = packetType;
				DebugInfo = debugInfo;
				FrameIndex = frameIndex;
				PayloadType = payloadType;
				Speed = speed;
			}
		}

		/// <summary>
		/// A decoded result waiting for delivery. In async mode WaitingClient is null because the
		/// data lives in the wrapper; in sync mode it is the same client as DecodedDataClient.
		/// </summary>
		protected class DecodedClientInfo
		{
			public bool AsyncMode { get; private set; }
			public DecodeContext DecodeContext { get; private set; }
			public DecodeStatistic DecodeStatistic { get; private set; }
			public IStreamClient WaitingClient { get { return AsyncMode ? null : DecodedDataClient; } }
			public IStreamClient DecodedDataClient { get; private set; }
			public int ProcessorNo { get; private set; }

			public DecodedClientInfo(bool asyncMode, DecodeContext decodeContext, DecodeStatistic decodeStatistic, IStreamClient decodedDataClient, int processorNo)
			{
				AsyncMode = asyncMode;
				DecodeContext = decodeContext;
				DecodeStatistic = decodeStatistic;
				DecodedDataClient = decodedDataClient;
				ProcessorNo = processorNo;
			}

			public override string ToString()
			{
				return "waitingClient = " + WaitingClient +
				       ", decodedDataClient = " + DecodedDataClient +
				       ", processorNo = " + ProcessorNo;
			}
		}

		/// <summary>
		/// Clients waiting for a decode thread, guarded by SyncRoot; decodedClients holds parked
		/// results under decodedClients_SyncRoot.
		/// </summary>
		protected List<IStreamClient> clients = new List<IStreamClient>();
		protected List<DecodedClientInfo> decodedClients = new List<DecodedClientInfo>();

		protected NamedObject SyncRoot = new NamedObject("DecodeList_SyncRoot");
		protected NamedObject decodedClients_SyncRoot = new NamedObject("DecodeList_decodedClients_SyncRoot");

		/// <summary>
		/// Set by AddClient, Resume and Dispose; idle threads wait on it with a timeout and reset
		/// it after waking.
		/// </summary>
		protected ManualResetEventSlim NewClientEvent;

		public abstract void GrabMotionGraph(IStreamClient client);
		protected abstract bool Decode(DecodeData decodeData, ICodecSetting codecSetting, IStreamClient client, int processorNo, DecodeContext decodeContext, DecodeStatistic decodeStatistic);
		public abstract bool PacketTypeIsValid(EPacketType packetType);

		protected bool Enabled = true;

		protected bool syncronize = true;
		/// <summary>
		/// A changed value raises reinit for every thread. Each thread then leaves its inner loop,
		/// runs Clear, and re-enters with asyncMode equal to !Syncronize.
		/// </summary>
		public virtual bool Syncronize
		{
			get { return syncronize; }
			set
			{
				if (syncronize != value)
				{
					syncronize = value;
					for (int i = 0; i < reinit.Length; i++)
						reinit[i] = true;
				}
			}
		}

		public event OnDecodeCallback OnPacketDecodeCallback;

		protected commonUtils.TrackedThread[] decodeThread;

		// остальное
		protected ILogSystem logSystem;

		protected MemoryWatcher memoryWatcher;

		protected int numberOfProcessors;

		protected TDecodeList(ILogSystem logSystem, MemoryWatcher memoryWatcher, int numberOfProcessors)
		{
			// Counts below 1 become 1; for example, GSMDecodeList passes 0 and gets one thread,
			// and the clamped value also sizes decodeThread and reinit.
			this.numberOfProcessors = numberOfProcessors = Math.Max(numberOfProcessors, 1);

			this.logSystem = logSystem;
			this.memoryWatcher = memoryWatcher;

			NewClientEvent = new ManualResetEventSlim(false);

			decodeThread = new TrackedThread[numberOfProcessors];
			reinit = new bool[numberOfProcessors];
			for (int i = 0; i < numberOfProcessors; i++)
			{
				decodeThread[i] = new TrackedThread(new DecodeThread(this, i).Execute, Name + " #" + i, ThreadPriority.Highest);
			}
			// All threads are created before any of them starts, so decodeThread and reinit are
			// complete when a thread first reads them.
			foreach (var dt in decodeThread)
				dt.Start();
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Clears Enabled and signals the event so sleeping threads see the change without waiting
		/// out their timeout; the event is disposed only after every thread has been joined.
		/// </summary>
		public virtual void Dispose()
		{
			OnPacketDecodeCallback = null;
			Enabled = false;
			NewClientEvent.Set();
			foreach (var dt in decodeThread)
				dt.Join();
			NewClientEvent.Dispose();
		}

		protected void waitNewClientAddedOrDecodedReaded(int processorNo, int timeout = 1000)
		{
			// A timeout of zero or less becomes 1 ms, which avoids both an infinite wait (-1) and
			// a zero-length wait; the default caps an idle sleep at one second.
			if (timeout <= 0) timeout = 1;
			NewClientEvent.Wait(timeout);
			NewClientEvent.Reset();
		}

		/// <summary>
		/// Calls to this method are kept only when the FFMPEGLOG symbol is defined.
		/// </summary>
		[Conditional("FFMPEGLOG")]
		internal static void log_Debug(string msg)
		{
			log.Debug(msg);
		}

		[Conditional("VIDEOCHAIN")]
		internal void log_videoChain(string msg)
		{
		}

		class DecodeThread
		{
			int processorNo;
			TDecodeList decodeList;

			public DecodeThread(TDecodeList decodeList, int processorNo)
			{
				this.decodeList = decodeList;
				this.processorNo = processorNo;
			}

			/// <summary>
			/// Each inner run ends when Enabled drops or this thread's reinit flag is raised. The
			/// flag is then cleared, and Clear releases everything queued or parked before the next
			/// run.
			/// </summary>
			public void Execute(InvokationList invokationList)
			{
				while (decodeList.Enabled)
				{
					decodeList.Execute(!decodeList.Syncronize, processorNo, invokationList);
					decodeList.reinit[processorNo] = false;
					decodeList.Clear();
				}
			}
		}

		/// <summary>
		/// One pass takes at most one client, decodes it, and then tries to deliver every parked
		/// result. A pass that does neither makes the next pass sleep on NewClientEvent. workBuffer
		/// belongs to this thread and is reused across passes.
		/// </summary>
		private void Execute(bool asyncMode, int processorNo, InvokationList invokationList)
		{
			bool decodeListEmpty = false;
			byte[] workBuffer = new byte[0];
			while (Enabled && !reinit[processorNo])
			{
				invokationList.Process();
				if (decodeListEmpty)
				{
					waitNewClientAddedOrDecodedReaded(processorNo);
					decodeListEmpty = false;
				}
				else
				{
					bool processed = false;

					if (clients.Count > 0)
					{
						IStreamClient clientToDecode;
						OneBufferWrapper wrapper = null;
						if (asyncMode)
							getClientToDecodeAsync(out clientToDecode, out wrapper, processorNo);
						else
							getClientToDecode(out clientToDecode);

						if (clientToDecode != null)
						{
							DecodeContext decodeContext = clientToDecode.DecodeContext;
							// Capture statistics are recorded before decoding, so frames that
							// later fail to decode are still counted as captured.
							DecodeStatistic decodeStatistic = clientToDecode.GetDecodeStatistic(clientToDecode.OutBuffer.ImageHeader.source);
							bool framesIsSub = PacketTypeHelper.IsSubstream(clientToDecode.OutBuffer.PacketType);
							decodeStatistic.SetFramesCaptured(clientToDecode.OutBuffer.ImageHeader.speed, framesIsSub);
							bool decoded = asyncMode ? decodeAsync(clientToDecode, decodeContext, decodeStatistic, wrapper, processorNo, ref workBuffer) : decode(clientToDecode, decodeContext, decodeStatistic, processorNo);
							if (decoded)
							{
								// In async mode the wrapper holds the decoded data and there is no
								// client to wait on; in sync mode the client is both.
								IStreamClient decodedDataClient = asyncMode ? wrapper : clientToDecode;
								var waitigClient = asyncMode ? null : clientToDecode;
								decodedDataClient.InDecodedBuffer.setUnreaded(ToString() + " capture", this);
								// Only sync mode tries immediate delivery; async results are
								// always parked, so they pass the output-order check in the loop
								// below.
								if (!asyncMode)
									processed = processDecoded(asyncMode, decodeContext, decodeStatistic, waitigClient, decodedDataClient, processorNo);
								if (!processed)
									using (TimedLock.Lock(decodedClients_SyncRoot))
									{
										decodedClients.Add(new DecodedClientInfo(asyncMode, decodeContext, decodeStatistic, decodedDataClient, processorNo));
									}
							}
							else
							{
								// A failed async decode frees this processor's output slot, so
								// later frames are not blocked behind it, and returns the wrapper;
								// sync mode releases the lock that TryLock took.
								if (asyncMode)
								{
									decodeContext.FreeOutputOrder(processorNo);
									wrapper.BackToPool();
								}
								else
									clientToDecode.InDecodedBuffer.ReleaseLock();
							}
						}
					}

					if (decodedClients.Count > 0)
					{
						List<DecodedClientInfo> processed_decodedClients = new List<DecodedClientInfo>();
						using (TimedLock.Lock(decodedClients_SyncRoot))
						{
							foreach (var client in decodedClients)
							{
								if (processDecoded(client.AsyncMode, client.DecodeContext, client.DecodeStatistic, client.WaitingClient, client.DecodedDataClient, client.ProcessorNo))
								{
									processed_decodedClients.Add(client);
									processed = true;
								}
							}
							// Delivered entries are collected and removed after the foreach,
							// because the list cannot change while it is being enumerated.
							decodedClients.RemoveItems(processed_decodedClients);
						}
					}

					if (!processed)
						decodeListEmpty = true;
				}
			}
		}

		/// <summary>
		/// Takes the first queued client whose pool still has a free wrapper; a client whose
		/// wrappers are all in use is skipped and stays queued. The output slot is reserved while
		/// SyncRoot is held, so the queue order matches the order in which clients are taken.
		/// </summary>
		private void getClientToDecodeAsync(out IStreamClient clientToDecode, out OneBufferWrapper wrapper, int processorNo)
		{
			clientToDecode = null;
			wrapper = null;
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var client in clients)
				{
					if (client.DecodeContext.WrappersPool == null)
					{
						var wrappersPool = new DataMementoWrapperPool<OneBufferWrapper>(numberOfProcessors, 
							(pool, name) =>	new OneBufferWrapper(pool, name));
						client.DecodeContext.WrappersPool = wrappersPool;
					}
					wrapper = client.DecodeContext.WrappersPool.Get();
					if (wrapper != null)
					{
						clientToDecode = client;
						// The break right after Remove stops the foreach from advancing over the
						// modified list.
						clients.Remove(client);
						clientToDecode.DecodeContext.SetOutputOrder(processorNo);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Takes the first client whose InDecodedBuffer can be locked; that lock stays held until
		/// the result is delivered, dropped or released by Clear.
		/// </summary>
		private void getClientToDecode(out IStreamClient clientToDecode)
		{
			clientToDecode = null;
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var client in clients)
				{
					if (client.InDecodedBuffer.TryLock())
					{
						clientToDecode = client;
						clients.Remove(client);
						break;
					}
				}
			}
		}

		/// <summary>
		/// The packet is copied into workBuffer and the client's OutBuffer is released before
		/// decoding, so the client can take its next packet meanwhile. workBuffer grows only when
		/// too small: a 50000-byte buffer is reused for a 30000-byte packet and replaced for a
		/// 60000-byte one.
		/// </summary>
		private unsafe bool decodeAsync(IStreamClient clientToDecode, DecodeContext decodeContext,
										DecodeStatistic decodeStatistic,
			                            OneBufferWrapper wrapper, int processorNo, ref byte[] workBuffer)
		{
			wrapper.CopyFrom(clientToDecode);

			int bufferSize = clientToDecode.OutBuffer.DataSize;
			if (workBuffer == null || workBuffer.Length < bufferSize)
				workBuffer = new byte[bufferSize];
			fixed (byte* p2 = workBuffer, p1 = clientToDecode.OutBuffer.buffer)
			{
				TJpeg.j_copy(p2, p1, bufferSize);
			}

			ICodecSetting codecSetting = clientToDecode.OutBuffer.CodecSetting;
			// The packet's own codec setting wins, and the client's setting is the fallback.
			if (codecSetting == null)
				codecSetting = clientToDecode.CodecSetting;

			var decodeData = new DecodeData(workBuffer, bufferSize, wrapper.OutBuffer_PacketType, clientToDecode.OutBuffer.Name + " async");

			clientToDecode.OutBuffer.Release("ExecuteAsync");

			// Decode receives the wrapper as its client, so the result lands in the wrapper's
			// buffers rather than the client's.
			return Decode(decodeData, codecSetting, wrapper, processorNo, decodeContext, decodeStatistic);
		}

		private bool decode(IStreamClient clientToDecode, DecodeContext decodeContext, DecodeStatistic decodeStatistic, int processorNo)
		{
			var buffer = clientToDecode.OutBuffer.buffer;
			var datasize = clientToDecode.OutBuffer.DataSize;
			var packetType = clientToDecode.OutBuffer.PacketType;
			var codecSetting = clientToDecode.OutBuffer.CodecSetting;
			if (codecSetting == null)
				codecSetting = clientToDecode.CodecSetting;

			// Decodes in place from the client's OutBuffer, passing detectorMask, camerainfo3 and
			// speed from the image header.
			var decodeData = new DecodeData(buffer, datasize, packetType, clientToDecode.OutBuffer.Name, clientToDecode.OutBuffer.ImageHeader.detectorMask, clientToDecode.OutBuffer.ImageHeader.camerainfo3, clientToDecode.OutBuffer.ImageHeader.speed);

			return Decode(decodeData, codecSetting, clientToDecode, processorNo, decodeContext, decodeStatistic);
		}

		/// <summary>
		/// Async results wait until this processor heads the output order and are then delivered
		/// without a waiting client; the slot is freed only after a successful delivery.
		/// </summary>
		private bool processDecoded(bool asyncMode, DecodeContext decodeContext, DecodeStatistic decodeStatistic, IStreamClient waitigClient, IStreamClient decodedDataClient, int processorNo)
		{
			if (asyncMode)
			{
				if (decodeContext.NeedWaitOutputOrder(processorNo))
					return false;
				waitigClient = null;
			}
			bool processed = processDecoded(decodeContext, decodeStatistic, waitigClient, decodedDataClient, processorNo);
			if (asyncMode && processed)
				decodeContext.FreeOutputOrder(processorNo);
			return processed;
		}

		/// <summary>
		/// Delivers when there is no waiting client or the client's previous output has been read.
		/// The buffers are swapped, and the callback must mark the args Processed; otherwise false
		/// is returned and the caller keeps the result parked.
		/// </summary>
		protected bool processDecoded(DecodeContext decodeContext, DecodeStatistic decodeStatistic, IStreamClient waitingClient, IStreamClient decodedDataClient, int processorNo)
		{
			if (waitingClient == null || waitingClient.OutDecodedBuffer.Readed)
			{
				// DecodedBuffer был передан в OutDecodedBuffer => освобождаем InBuffer
				decodedDataClient.SwapDecodedBuffers();

				var decodeArgs = new DecodeArgs(false);
				if (OnPacketDecodeCallback != null)
					OnPacketDecodeCallback(this, decodedDataClient, decodeArgs);
				if (!decodeArgs.Processed)
					return false;

				if (decodeContext != null)
					decodeContext.ResetStopwatch();
				return true;
			}

			// While the previous output is unread, the first call starts the stopwatch. Once more
			// than twice CalculatedTimegap has passed, the frame is dropped and counted; with a 40
			// ms gap that happens after more than 80 ms. With a gap of 0, any nonzero wait drops
			// the frame. With EnableEndlessWaiting set, the frame waits indefinitely.
			if (!EnableEndlessWaiting && decodeContext != null)
			{
				var watingMilliseconds = decodeContext.WaitingMilliseconds;
				if (watingMilliseconds == 0)
					decodeContext.StartWaiting();
				else if (watingMilliseconds > decodeContext.CalculatedTimegap * 2) // на два кадра хватит
				{
					decodeContext.ResetStopwatch();
					decodedDataClient.InDecodedBuffer.setReaded(ToString() + " processDecoded, !EnableEndlessWaiting");
					decodedDataClient.InDecodedBuffer.ReleaseLock();
					decodedDataClient.OutBuffer_Release(ToString() + " processDecoded, !EnableEndlessWaiting");
					decodeStatistic.OnDropLatecomedFrame();
					// True here means the frame was dropped, which also removes it from the parked
					// list.
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a wrapper to its pool once its decoded output has been read, then wakes the
		/// threads so parked or queued work is retried.
		/// </summary>
		public void Resume(IStreamClient client)
		{
			var wrapper = client as OneBufferWrapper;
			if (wrapper != null && wrapper.OutDecodedBuffer.Readed)
				wrapper.BackToPool();

			NewClientEvent.Set();
		}

		/// <summary>
		/// The client is not queued when the list is disabled, when the subclass rejects its packet
		/// type, or when SyncRoot cannot be taken in time and TimedLock throws
		/// LockTimeoutException.
		/// </summary>
		public bool AddClient(IStreamClient client)
		{
			EPacketType packetType = client.OutBuffer.PacketType;
			if (!Enabled || !PacketTypeIsValid(packetType))
				return false;
			try
			{
				using (TimedLock.Lock(SyncRoot))
				{
					clients.Add(client);
				}
			}
			catch (LockTimeoutException)
			{
				return false;
			}
			NewClientEvent.Set();
			return true;
		}

		/// <summary>
		/// Frees the packets of clients not yet decoded, then undoes each parked result: sync
		/// entries are marked read and have their lock and OutBuffer released, while async entries
		/// give back their output slot and wrapper.
		/// </summary>
		public virtual void Clear()
		{
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var client in clients)
					client.OutBuffer.Free(ToString() + ".Clear()");
				clients.Clear();
			}
			using (TimedLock.Lock(decodedClients_SyncRoot))
			{
				foreach (var decodedClient in decodedClients)
				{
					var waitingClient = decodedClient.WaitingClient;
					if (waitingClient != null)
						waitingClient.InDecodedBuffer.setReaded(ToString() + ".Clear()");
					if (!decodedClient.AsyncMode)
					{
						if (waitingClient != null)
						{
							waitingClient.InDecodedBuffer.ReleaseLock();
							waitingClient.OutBuffer_Release(ToString() + ".Clear()");
						}
					}
					else
					{
					  	decodedClient.DecodeContext.FreeOutputOrder(decodedClient.ProcessorNo);
						((OneBufferWrapper)decodedClient.DecodedDataClient).BackToPool();
					}
				}
				decodedClients.Clear();
			}

			EnableEndlessWaiting = false;
		}

		/// <summary>
		/// Reports true whatever Syncronize is set to.
		/// </summary>
		bool IDecoder.IsSynchronized { get { return true; } }

		public bool EnableEndlessWaiting { get; set; }

		/// <summary>
		/// One flag per decode thread, indexed by processorNo.
		/// </summary>
		bool[] reinit;

		public string ToDiagnosticString()
		{
			string s = "to decode: ";
			using (TimedLock.Lock(SyncRoot))
				foreach (var t in clients)
					s = s + t + ", ";
			s = s + "decoded: ";
			using (TimedLock.Lock(decodedClients_SyncRoot))
				foreach (var t in decodedClients)
					s = s + t + ", ";
			// Trims the trailing separator left by the last entry, or the one left after a label
			// with no entries.
			return s.TrimEnd(new[] { ',', ' ' });
		}

		/// <summary>
		/// A single diagnostic action that runs Clear and reports the sender.
		/// </summary>
		public IEnumerable<DiagnosticAction> GetDiagnosticActions()
		{
			return new List<DiagnosticAction>
				{
					new DiagnosticAction("Clear", (sender, args) =>
						{
							Clear();
							return sender + " Clear()";
						}),
				};
		}
	}
}
