/*
 * Wraps one native player port. The base class opens it with a decode callback, feeds compressed
 * bytes with Decode, and routes each decoded frame to the subclass OnDataDecoded and then to
 * OnPacketDecodeCallback subscribers. Closing and Reopen coordinate with a running callback
 * through disposeProtection and Monitor Wait/Pulse, and Decode checks the dispose flag under
 * SyncRoot. It can also draw a grabbed motion grid and a brightness lookup table onto decoded
 * pixels. The async base adds a one-slot waiting client: a packet that cannot be fed yet is parked
 * and retried when the decoder produces output.
 */
using System;
using System.Diagnostics;
using Connections;
using packetParser;
using NLog;
using commonUtils;
using Codecs;
using vi;

namespace Decoders
{
	public abstract class MPEG4DecoderBase : IDisposable
	{
		protected static readonly Logger log = LogManager.GetCurrentClassLogger();

		protected ILogSystem logSystem;
		protected MemoryWatcher memoryWatcher;
		protected InvokationList invokationList;

		NamedObject SyncRoot;
		/// <summary>
		/// Kept in a field so the delegate handed to native code stays reachable and is not
		/// garbage-collected while the port is open.
		/// </summary>
		ProPlay4Lib.StreamPlayerReadCallback dataDecoded;

		public event OnDecodeCallback OnPacketDecodeCallback;
		protected void OnPacketDecode(IDecoder decoder, IStreamClient client, DecodeArgs args)
		{
			// Read once so a concurrent unsubscribe cannot null it between the check and the call.
			OnDecodeCallback onPacketDecode = OnPacketDecodeCallback;

			if (onPacketDecode != null)
				onPacketDecode(decoder, client, args);
			else
				client.OutDecodedBuffer.setReaded("OnPacketDecodeCallback == null");
		}

		protected const int ЗапасВБуфере = 8192; // для Decode()
		protected int SourceBufferSize;
		uint playPort;

		#region Животный мир

		const int MOTION_GRAPH_WIDTH = 24;
		const int MOTION_GRAPH_WIDTH_PRO = 22;
		const int MOTION_GRAPH_HEIGHT = 18;
		/// <summary>
		/// Grid is 24 by 18 bytes (432), but applyMotionGraph draws only the first 22 columns.
		/// </summary>
		const int MOTION_GRAPH_SIZE = MOTION_GRAPH_WIDTH * MOTION_GRAPH_HEIGHT;
		NamedObject motionGraph_SyncRoot = new NamedObject("motionGraph_SyncRoot");
		byte[] motionGraph = null;
		IStreamClient motionGraphsClient = null;

		#endregion

		public uint Port { get { return playPort; } }

		public DecoderType DecoderType { get { return DecoderType.HikVision; } }

		public MPEG4DecoderBase(uint playPort, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: this(playPort, 409600, logSystem, memoryWatcher)
		{
		}

		public MPEG4DecoderBase(uint playPort, int SourceBufferSize, ILogSystem logSystem, MemoryWatcher memoryWatcher)
		{
			SyncRoot = new NamedObject("MPEG4DecoderBase [" + playPort + "]");

			this.playPort = playPort;

			this.SourceBufferSize = SourceBufferSize;
			this.logSystem = logSystem;
			this.memoryWatcher = memoryWatcher;
			OnPacketDecodeCallback = OnPacketDecodeCallback;
			dataDecoded = new ProPlay4Lib.StreamPlayerReadCallback(decodeCallback);

			try
			{
				ProPlay4Lib.Open(playPort, SourceBufferSize, dataDecoded);
			}
			catch (Exception e)
			{
				ProPlay4Lib.Close(playPort);
				throw e;
			}
		}

		#region 

		/// <summary>
		/// Схватить сетку движения из клиента и возвращать клиента через метод applyMotionGraph
		/// </summary>
		/// <param name="client"></param>
		public void GrabMotionGraph(IStreamClient client)
		{
			using (TimedLock.Lock(motionGraph_SyncRoot))
			{
				// A null client stops drawing and frees the grid.
				if (client == null)
				{
					motionGraphsClient = null;
					motionGraph = null;
					return;
				}

				motionGraphsClient = client;

				if (motionGraph == null)
					motionGraph = new byte[MOTION_GRAPH_SIZE];

				for (int i = 0; i < MOTION_GRAPH_SIZE; i++)
					motionGraph[i] = client.OutBuffer.buffer[i];
			}
		}

		protected unsafe void applyMotionGraph(IClient client, byte* bmp, int bmpWidth, int bmpHeigth)
		{
			using (TimedLock.Lock(motionGraph_SyncRoot))
			{
				// Draws only on frames of the client whose grid was grabbed.
				if (motionGraphsClient == null || !motionGraphsClient.Equals((object)client))
					return;

				// Marking starts at the first byte after the width by height plane, and its rows
				// are width/2 bytes apart.
				byte* y2 = bmp + bmpWidth * bmpHeigth;
				// Example: 704 by 576 gives xScaleFactor 16, yScaleFactor 16, xScaleFactorLen 4
				// and rows of 352 bytes, so each marked cell writes 16 rows of four 32-bit words.
				int xScaleFactor = bmpWidth / MOTION_GRAPH_WIDTH_PRO / 2;
				int yScaleFactor = bmpHeigth / MOTION_GRAPH_HEIGHT / 2;

				int xScaleFactorLen = xScaleFactor / 4;

				int round8Width = bmpWidth / 2;

				for (int y = 0; y < MOTION_GRAPH_HEIGHT; y++)
					for (int x = 0; x < MOTION_GRAPH_WIDTH_PRO; x++)
					{
						byte mg = motionGraph[y * MOTION_GRAPH_WIDTH + x];
						if (mg != 0)
						{
							// Cell value 1 writes zeros, any value above 1 writes all-ones bytes,
							// and 0 leaves the cell untouched.
							uint value = mg <= 1 ? 0 : unchecked((uint)-1);

							byte* pos = y2 + y * yScaleFactor * round8Width + x * xScaleFactor;
							for (int i = 0; i < yScaleFactor; i++)
							{
								uint* pos1 = (uint*)pos;
								for (int j = 0; j < xScaleFactorLen; j++)
								{
									*pos1++ = value;
								}
								pos += round8Width;
							}
						}
					}
			}
		}

		#endregion

		protected unsafe void applyCodecSettings(TClient client, byte* bmp, int bmpWidth, int bmpHeigth)
		{
			// The packet's own setting wins over the client's; with neither, pixels are left
			// unchanged.
			ICodecSetting clientCodecSetting = client.OutBuffer.CodecSetting;
			if (clientCodecSetting == null) clientCodecSetting = client.CodecSetting;
			if (clientCodecSetting != null)
				applyCodecSettings(clientCodecSetting, bmp, bmpWidth, bmpHeigth);
		}

		protected unsafe void applyCodecSettings(ICodecSetting codecSetting, byte* bmp, int bmpWidth, int bmpHeigth)
		{
			bool brightness = codecSetting.Brightness != 0;
			bool contrast = codecSetting.Contrast != 0;
			bool gamma = codecSetting.Gamma != 1d;
			// Neutral values (brightness 0, contrast 0, gamma 1) skip the table pass.
			if (!brightness && !contrast && !gamma) return;

			byte[] lut = codecSetting.LUT;
			// Maps each of the first width by height bytes through LUT, e.g. a byte 100 becomes
			// lut[100].
			for (int i = 0; i < bmpWidth * bmpHeigth; i++)
				bmp[i] = lut[bmp[i]];
		}

		private void decodeCallback(uint nPort, IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo, int nReserved1, int nReserved2)
		{
			// Flags a callback in progress so CloseInternal waits for it before closing the port.
			TimedLock syncDispose = TimedLock.Lock(disposeProtection_SyncRoot);
			try
			{
				disposeProtection = true;
			}
			finally
			{
				syncDispose.Dispose();
			}

			// On the first callback the decoder thread gets highest priority and, if unnamed, a
			// name, an invocation list and a tracker entry.
			if (!устанавливалиПриоритетПотока)
			{
				System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
				if (System.Threading.Thread.CurrentThread.Name == null)
				{
					System.Threading.Thread.CurrentThread.Name = "MPEG4Decoder (" + this.Port + ")";
					invokationList = new InvokationList("MPEG4Decoder (" + Port + ")", System.Threading.Thread.CurrentThread);
					ThreadsTracker.Observe("DahuaDecoder (" + Port + ")", invokationList);
				}
				устанавливалиПриоритетПотока = true;
			}

			invokationList.Process();
			OnDataDecoded(pBuf, nSize, ref pFrameInfo);

			// Clears the flag and pulses to wake a CloseInternal that is waiting for this
			// callback.
			syncDispose = TimedLock.Lock(disposeProtection_SyncRoot);
			try
			{
				disposeProtection = false;
				System.Threading.Monitor.Pulse(disposeProtection_SyncRoot);
			}
			finally
			{
				syncDispose.Dispose();
			}
		}

		bool устанавливалиПриоритетПотока = false;
		NamedObject disposeProtection_SyncRoot = new NamedObject("disposeProtection_SyncRoot");
		protected bool dispose;
		bool disposeProtection;
		protected bool закрываемся;

		/// <summary>
		/// Retries error 11 up to 80 times with 4 ms sleeps taken outside the lock so closing can
		/// proceed; any other error, or an 81st error 11, throws, and once disposed it returns
		/// silently.
		/// </summary>
		protected void Decode(byte[] data, int datasize)
		{
			int i = 0;
			while (true)
			{
				using (TimedLock.Lock(SyncRoot))
				{
					if (dispose) return;
					if (ProPlay4Lib.PlayM4_InputData(playPort, data, datasize))
						return;

					int err = ProPlay4Lib.PlayM4_GetLastError(playPort);
					if (err == 0)
						return;

					if (err != 11 || i >= 80)
						throw new ProPlay4LibException("Ошибка записи данных в MPEG4 декодер : ", err);
				}

				System.Threading.Thread.Sleep(4);
				i++;
			}
		}

		public void Dispose()
		{
			OnPacketDecodeCallback = null;
			CloseInternal();
		}

		private void CloseInternal() // закрывает декодер и теперь его нужно вновь открывать - вызов только Open(playPort, SourceBufferSize, dataDecoded);
		{
			// Makes subclass wait loops return before Clear and the port close.
			закрываемся = true;

			TimedLock syncDispose = TimedLock.Lock(SyncRoot);
			try 
			{ 
				dispose = true;
			}
			finally 
			{ 
				syncDispose.Dispose(); 
			}
			Clear();
			syncDispose = TimedLock.Lock(disposeProtection_SyncRoot);
			try
			{
				// Waits up to 10 s for a running callback; Monitor.Wait releases the lock so the
				// callback can take it and pulse.
				if (disposeProtection)
				{
					System.Threading.Monitor.Wait(disposeProtection_SyncRoot, 10000);
					disposeProtection = false;
				}
			}
			finally
			{
				syncDispose.Dispose(); 
			}
			syncDispose = TimedLock.Lock(SyncRoot);
			try 
			{ 
				if (log.IsTraceEnabled) log.Trace("MPEG4DecoderBase.InternalDispose() Close(" + playPort + ")");
				ProPlay4Lib.Close(playPort); 
			}
			finally
			{ 
				syncDispose.Dispose();
			}
		}

		/// <summary>
		/// CloseInternal runs Clear, so all decoder state is reset before the port reopens with the
		/// new size.
		/// </summary>
		protected void Reopen(int SourceBufferSize)
		{
			CloseInternal();

			this.SourceBufferSize = SourceBufferSize;
			закрываемся = false;
			using (TimedLock.Lock(SyncRoot))
			{
				dispose = false;
				try
				{
					ProPlay4Lib.Open(playPort, SourceBufferSize, dataDecoded);
				}
				catch (Exception e)
				{
					ProPlay4Lib.Close(playPort);
					throw e;
				}
			}
		}
		
		protected abstract void OnDataDecoded(IntPtr pBuf, int nSize, ref ProPlay4Lib.FRAME_INFO pFrameInfo);

		public abstract void Clear();

		[Conditional("MPEG4LOG")]
		internal static void log_Debug(string msg)
		{
			log.Debug(msg);
		}
	}

	public abstract class MPEG4AsyncDecoderBase : MPEG4DecoderBase
	{
		public MPEG4AsyncDecoderBase(uint playPort, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, logSystem, memoryWatcher)
		{
			this.stopedDecodersController = stopedDecodersController;
		}

		public MPEG4AsyncDecoderBase(uint playPort, int SourceBufferSize, IStopedDecodersController stopedDecodersController, ILogSystem logSystem, MemoryWatcher memoryWatcher)
			: base(playPort, SourceBufferSize, logSystem, memoryWatcher)
		{
			this.stopedDecodersController = stopedDecodersController;
		}

		public bool PacketTypeIsValid(EPacketType packetType)
		{
			return PacketTypeHelper.IsPRO(packetType);
		}

		public abstract bool AddClient(IStreamClient client); // по факту это не добавление, а декодирование

		#region Waiting Client

		public string DebugInfo()
		{
			using (TimedLock.Lock(waitingClient_SyncRoot))
				return waitingClient == null
					? " waitingClient = null"
					: " waitingClient.source = " + waitingClient.OutBuffer.ImageHeader.source
						+ " sourceBufferRemain = " + sourceBufferRemainForDebug
						+ " OutBuffer : " + waitingClient.OutBuffer;
		}

		protected IStopedDecodersController stopedDecodersController;
		protected NamedObject waitingClient_SyncRoot = new NamedObject("waitingClient_SyncRoot");
		protected int sourceBufferRemainForDebug;
		protected IStreamClient waitingClient;

		/// <summary>
		/// Called under waitingClient_SyncRoot. Holds at most one packet and returns false when the
		/// slot is taken, leaving the buffer with the caller; otherwise it marks the decoder as
		/// stopped.
		/// </summary>
		protected bool отложить(IStreamClient client, int sourceBufferRemain)
		{
			if (waitingClient != null)
				return false;

			waitingClient = client;
			sourceBufferRemainForDebug = sourceBufferRemain;
			stopedDecodersController.Add(this);
			return true;
		}

		/// <summary>
		/// Re-runs AddClient on the parked packet, which may park it again; a false result releases
		/// its buffer.
		/// </summary>
		protected void addWaitingClient() // запускает ожидающий клиент
		{
			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				if (waitingClient != null)
				{
					IStreamClient _waitingClient = waitingClient;
					waitingClient = null;
					try
					{
						if (!AddClient(_waitingClient))
							_waitingClient.OutBuffer.Release("MPEG4AsyncDecoderBase[" + Port + "].addWaitingClient() : !AddClient(" + _waitingClient + ")");
					}
					catch (ProPlay4LibException e)
					{	// на случай если AddClient запишет в буфер более чем возможно

						МаркерИсточника маркерИсточника = new МаркерИсточника(_waitingClient.Host, _waitingClient.OutBuffer.ImageHeader.source, PacketTypeHelper.IsVideo(_waitingClient.OutBuffer.PacketType) ? ТипИсточникаEnum.video : ТипИсточникаEnum.audio);
						logSystem.log_добавитьСобытие(new Событие(e.Message, ТипСобытияEnum.ОшибкаВСистеме, маркерИсточника, null));
						logSystem.logException(e, "Постановка отложенного кадра в очередь на декодирование");
						// Putting the packet back lets the following Clear release its buffer
						// through releaseWaitingClient.
						waitingClient = _waitingClient;
						Clear();
					}
				}
			}
		}

		protected void releaseWaitingClient()
		{
			IStreamClient _waitingClient = null;

			using (TimedLock.Lock(waitingClient_SyncRoot))
			{
				if (waitingClient != null)
				{
					_waitingClient = waitingClient;
					waitingClient = null;
					stopedDecodersController.Remove(this);
				}
			}
			
			// The buffer is released outside the lock.
			if (_waitingClient != null)
				_waitingClient.OutBuffer.Release("MPEG4AsyncDecoderBase[" + Port + "].releaseWaitingClient() : _waitingClient = " + _waitingClient);
		}

		public override void Clear()
		{
			releaseWaitingClient();
		}

		#endregion
	}
}
