/*
 * Runs TCP client connections and the work threads that poll and accept them. TTCPClientList adds
 * a UDP client's socket and an optional SDK listening socket to the base polling lists, and gives
 * clients flagged PersonalThread their own OneClientWorkThread. ServerClientsWorkThread listens on
 * a realtime port and a player port, and turns each accepted socket into a client that its
 * callback can refuse. TTCPClient is one connection: it is opened outward with Open and OnConnect,
 * or built around an accepted socket that is first sent a session key. Reading is a state machine
 * that goes key, packet header, optional image header, then body, and XOR-decodes non-inner
 * traffic with FKey. Writing drains a queue of small packets before it continues one large
 * SendPacket.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Concurrent;
using Domination.Net;
using packetParser;
using Domination.Utils;
using vi;
using Buffers;
using NLog;
using commonUtils;
namespace Connections
{
	/// <summary>
	/// Adds SDK and UDP sockets to the base polling loop, and moves clients flagged PersonalThread
	/// off that loop onto their own work threads.
	/// </summary>
	public class TTCPClientList: MultiClientWorkThread
	{
		public delegate void SDKClientCallback(Clients.TSDKClient client);
		public event TTCPClientList.SDKClientCallback OnSDKClientAcceptedCallback;
		/// <summary>
		/// Lock object for clientsWithPersonalThread, taken through TimedLock in AddClient and
		/// RemoveClient.
		/// </summary>
		vi.NamedObject clientsWithPersonalThread_SyncRoot = new vi.NamedObject("TCPClientList.clientsWithPersonalThread_SyncRoot");
		/// <summary>
		/// Clients served by their own OneClientWorkThread. AddClient puts them here instead of
		/// passing them to the base class.
		/// </summary>
		System.Collections.ArrayList clientsWithPersonalThread = new System.Collections.ArrayList();
		/// <summary>
		/// Listening socket assigned by createSDKConnection. It stays null until then, or when the
		/// socket cannot be created, and performSocketsLists then leaves it out.
		/// </summary>
		System.Net.Sockets.Socket sdkSocket;
		public Clients.TUDPClient UDPClient
		{
			get;
			set;
		}
		public TTCPClientList(vi.ILogSystem logSystem, bool lowPriority)
			: base("TCPClientList", logSystem, lowPriority)
		{
			this.logSystem = logSystem;
			this.UDPClient = null;
		}
		/// <summary>
		/// Puts the UDP socket and the SDK listening socket into checkRead before the base class
		/// adds its own sockets, so processSocketsLists can later test which of them are still
		/// listed.
		/// </summary>
		protected override void performSocketsLists()
		{
			if (UDPClient != null)
			{
				checkRead.Add(UDPClient.socket);
			}
			if (sdkSocket != null)
			{
				checkRead.Add(sdkSocket);
			}
			base.performSocketsLists();
		}
		protected override void processSocketsLists()
		{
			// The UDP client reads only when its socket is still in checkRead after the base
			// polling step.
			if (UDPClient != null && checkRead.Contains(UDPClient.socket))
			{
				UDPClient.DoRead();
			}
			// The SDK listener runs with port 0. Each connection it accepts is wrapped by
			// new_TSDKClient.
			acceptNewConnection(sdkSocket, 0, new MultiClientWorkThread.createNewClientInvoke(new_TSDKClient));
			base.processSocketsLists();
		}
		/// <summary>
		/// Factory for acceptNewConnection. Subscribers to OnSDKClientAcceptedCallback get the new
		/// TSDKClient before it is returned to the caller.
		/// </summary>
		private TTCPClient new_TSDKClient(System.Net.Sockets.Socket socket, int port, vi.ILogSystem logSystem)
		{
			Clients.TSDKClient tSDKClient = new Clients.TSDKClient(socket, port);
			if (OnSDKClientAcceptedCallback != null)
			{
				OnSDKClientAcceptedCallback(tSDKClient);
			}
			return tSDKClient;
		}
		private delegate void createSDKConnectionInvoke(int port);

		/// <summary>
		/// The listening socket is created only on ReadThread. A call from any other thread is
		/// queued on ReadThread's InvokationList with port as its single argument, and returns at
		/// once without waiting.
		/// </summary>
		public void createSDKConnection(int port)
		{
			if (!ReadThread.IsCurrent)
			{
				ReadThread.InvokationList.Execute(new TTCPClientList.createSDKConnectionInvoke(createSDKConnection), new object[]
				{
					port
				}, null);
				return;
			}
			// CreateListeningSocket returns null on any bind or listen failure. OnError then
			// reports it, and later passes skip the SDK socket because it is null.
			this.sdkSocket = ServerClientsWorkThread.CreateListeningSocket(port);
			if (this.sdkSocket == null)
			{
				OnError("Ошибка создания сокета для управления внешней программой. Функция отключена.");
			}
		}
		/// <summary>
		/// A client with PersonalThread set gets a dedicated OneClientWorkThread that holds this
		/// list as its owner, and is tracked locally. Every other client goes to the base class
		/// list.
		/// </summary>
		public override void AddClient(TTCPClient client)
		{
			if (client.PersonalThread)
			{
				client.WorkThread = new OneClientWorkThread(this, client, this.logSystem);
				using (TimedLock.Lock(this.clientsWithPersonalThread_SyncRoot))
				{
					this.clientsWithPersonalThread.Add(client);
				}
			}
			else
			{
				base.AddClient(client);
			}
		}
		/// <summary>
		/// A null client is ignored. For a personal-thread client, its work thread is aborted and
		/// it leaves the local list only when WorkThread is set. Otherwise nothing is removed.
		/// </summary>
		public override void RemoveClient(TTCPClient client)
		{
			if (client == null)
			{
				return;
			}
			if (client.PersonalThread)
			{
				if (client.WorkThread != null)
				{
					client.WorkThread.Abort();
					using (TimedLock.Lock(clientsWithPersonalThread_SyncRoot))
					{
						this.clientsWithPersonalThread.Remove(client);
					}
				}
			}
			else
			{
				base.RemoveClient(client);
			}
		}
	}
	/// <summary>
	/// Work thread that accepts incoming realtime and player connections. A port of 0 turns that
	/// listener off.
	/// </summary>
	public class ServerClientsWorkThread : MultiClientWorkThread
	{
		public delegate bool OnServerRealtimeClientCallback(Clients.ServerClientRealtime client);
		public delegate bool OnServerPlayerClientCallback(Clients.ServerClientPlayer client);
		/// <summary>
		/// Decides whether an accepted realtime client is kept. When it returns false,
		/// new_TServerReal returns null instead of the client.
		/// </summary>
		private ServerClientsWorkThread.OnServerRealtimeClientCallback OnServerRealtimeClientAcceptedCallback;
		private ServerClientsWorkThread.OnServerPlayerClientCallback OnServerPlayerClientAcceptedCallback;
		private System.Net.Sockets.Socket listeningRealtimeSocket;
		private System.Net.Sockets.Socket listeningPlayerSocket;
		private int realtimePort;
		private int playerPort;
		public ServerClientsWorkThread(int realtimePort, int playerPort, vi.ILogSystem logSystem, ServerClientsWorkThread.OnServerRealtimeClientCallback OnServerRealtimeClientAcceptedCallback, ServerClientsWorkThread.OnServerPlayerClientCallback OnServerPlayerClientAcceptedCallback, bool lowPriority)
			: base("ServerClientsWorkThread(" + realtimePort + ")", logSystem, lowPriority)
		{
			this.realtimePort = realtimePort;
			this.playerPort = playerPort;
			this.OnServerRealtimeClientAcceptedCallback = OnServerRealtimeClientAcceptedCallback;
			this.OnServerPlayerClientAcceptedCallback = OnServerPlayerClientAcceptedCallback;
		}
		/// <summary>
		/// Replaces the player accept callback after construction. New player connections use the
		/// new callback from then on.
		/// </summary>
		public void SetOnServerPlayerClientAcceptedCallback(ServerClientsWorkThread.OnServerPlayerClientCallback OnServerPlayerClientAcceptedCallback)
		{
			this.OnServerPlayerClientAcceptedCallback = OnServerPlayerClientAcceptedCallback;
		}
		protected override void performSocketsLists()
		{
			// Listening sockets are created lazily on each pass. A failed creation leaves the
			// field null, so it is tried again on the next pass.
			if (listeningRealtimeSocket == null && realtimePort != 0)
			{
				listeningRealtimeSocket = CreateListeningSocket(realtimePort);
			}
			if (listeningPlayerSocket == null && playerPort != 0)
			{
				listeningPlayerSocket = CreateListeningSocket(playerPort);
			}
			if (listeningRealtimeSocket != null)
			{
				// Each listener is passed with its own port and factory, so accepted sockets
				// become the matching client type.
				acceptNewConnection(listeningRealtimeSocket, realtimePort, new MultiClientWorkThread.createNewClientInvoke(new_TServerReal));
			}
			if (listeningPlayerSocket != null)
			{
				acceptNewConnection(listeningPlayerSocket, playerPort, new MultiClientWorkThread.createNewClientInvoke(new_TServerPlayer));
			}
			base.performSocketsLists();
		}
		/// <summary>
		/// Builds a non-blocking IPv4 TCP socket bound to all local interfaces on port, with a
		/// backlog of 10. ReuseAddress is set before Bind so a recently used port can be bound
		/// again. Any exception during setup returns null instead of a socket.
		/// </summary>
		public static System.Net.Sockets.Socket CreateListeningSocket(int port)
		{
			System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			socket.Blocking = false;
			System.Net.IPEndPoint localEP = new System.Net.IPEndPoint(System.Net.IPAddress.Any, port);
			try
			{
				socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
				socket.Bind(localEP);
				socket.Listen(10);
			}
			catch (System.Exception)
			{
				return null;
			}
			return socket;
		}
		/// <summary>
		/// Builds the realtime client first, then asks OnServerRealtimeClientAcceptedCallback. A
		/// false answer returns null.
		/// </summary>
		private TTCPClient new_TServerReal(System.Net.Sockets.Socket socket, int port, vi.ILogSystem logSystem)
		{
			Clients.ServerClientRealtime serverClientRealtime = new Clients.ServerClientRealtime(socket, port, logSystem);
			if (!this.OnServerRealtimeClientAcceptedCallback(serverClientRealtime))
			{
				return null;
			}
			return serverClientRealtime;
		}
		private TTCPClient new_TServerPlayer(System.Net.Sockets.Socket socket, int port, vi.ILogSystem logSystem)
		{
			// Player connections are refused before any client object is built when
			// HaspProtection.NVRStoragesFeaturesEnabled is false.
			if (!vi.HaspProtection.NVRStoragesFeaturesEnabled)
			{
				return null;
			}
			Clients.ServerClientPlayer serverClientPlayer = new Clients.ServerClientPlayer(socket, port, logSystem);
			if (!this.OnServerPlayerClientAcceptedCallback(serverClientPlayer))
			{
				return null;
			}
			return serverClientPlayer;
		}
		/// <summary>
		/// Stops the base thread first, then closes whichever listening sockets were created.
		/// </summary>
		public override void Abort()
		{
			base.Abort();
			if (this.listeningRealtimeSocket != null)
			{
				this.listeningRealtimeSocket.Close();
			}
			if (this.listeningPlayerSocket != null)
			{
				this.listeningPlayerSocket.Close();
			}
		}
	}
    /// <summary>
    /// One TCP connection: connect or accept handshake, session key, packet reading state machine
    /// and buffered sending.
    /// </summary>
    public abstract class TTCPClient : TClient
    {
        public delegate void OnImageSendCallback(TTCPClient client, TPacket SendedPacket);
        public event TTCPClient.OnImageSendCallback OnImageSend;

        public NetAddress Host { get; protected set; }

        private int _userLevel;
        /// <summary>
        /// Guards the connect state (Connecting, Connected, socket replacement) in Open and
        /// OnConnect.
        /// </summary>
        public NamedObject SyncRoot { get { return syncRoot; } } private NamedObject syncRoot = new NamedObject("TCPClient.SyncRoot");
        /// <summary>
        /// Held for the whole of DoWrite, so sending from SendList and SendPacket happens one call
        /// at a time.
        /// </summary>
        internal NamedObject SendPacket_SyncRoot = new NamedObject("TCPClient.SendPacket_SyncRoot");
        public virtual int ВычитыватьПакетовЗараз { get { return 1; } }  

        /// <summary>
        /// Set by ConnectThroughGateway and cleared by Open. GetGateway returns Host only while
        /// this is false.
        /// </summary>
        private bool isUsedGateway;
        public bool IsInner;
		public bool PersonalThread;
		private WorkThread workThread;

        public int UserLevel { get { return _userLevel; } set { _userLevel = value; } }

        /// <summary>
        /// A positive UserLevel counts as logged in. OnDisconnected resets it to 0.
        /// </summary>
        public bool LoggedIn { get { return UserLevel > 0; } }

        internal Socket socket;
        /// <summary>
        /// Which part of the incoming stream comes next: csKey for the 4-byte session key,
        /// csWaiting for a packet header, csImageHeader for the image header, csBuffering for the
        /// body.
        /// </summary>
        private EReadState FReadState;
        
        /// <summary>
        /// Session key. For an accepted socket it comes from the socket handle and is sent to the
        /// peer. For an outgoing connection it is read from the peer. Outgoing packets are built
        /// with it, and non-inner reads are XOR-decoded with it.
        /// </summary>
        protected uint FKey;
        /// <summary>
        /// Bytes still missing from the current part. The receive offset is the part size minus
        /// this value: if 3 bytes of a header have arrived, the next Receive writes at offset 3.
        /// </summary>
        private int RemaindRead;

        public abstract void OnAcceptFailed();
        public abstract void OnPacketRead();
        public bool Accepted;
        public bool Enabled;
        /// <summary>
        /// SendRawPacket drops packets while this is false. Accepted sockets start with it true.
        /// Outgoing connections set it once a 4-byte key has been read.
        /// </summary>
        private bool readyToWrite;

        /// <summary>
        /// Queue of small packets sent ahead of SendPacket. OnDisconnected replaces it with an
        /// empty queue, which discards anything still pending.
        /// </summary>
        public ConcurrentQueue<TPacket> SendList;
        internal TPacket prevSendedPacket;
        /// <summary>
        /// One large packet sent over several DoWrite calls. SendPacketPos and SendPacketSize track
        /// how much of it has gone out.
        /// </summary>
        public volatile TPacket SendPacket = null;

        private int SendPacketPos;
        private int SendPacketSize;

        /// <summary>
        /// Returns Host as a GatewayInfo only when it is one and ConnectThroughGateway has not been
        /// called since the last Open. Otherwise it returns null.
        /// </summary>
        public GatewayInfo GetGateway()
        {
            if (!isUsedGateway && Host is GatewayInfo)
                return Host as GatewayInfo;
            return null;
        }

        protected MemoryWatcher memoryWatcher;

		public WorkThread WorkThread
		{
			get
			{
				return this.workThread;
			}
			set
			{
				this.workThread = value;
			}
		}
        internal int ProtocolVersion { get; private set; }
        public bool Connected { get; private set; }
        public bool Connecting { get; private set; }
        private int числоПопытокУстановитьСоединение;
        public int ЧислоПопытокУстановитьСоединение
        {
            get { return числоПопытокУстановитьСоединение; }
            set { числоПопытокУстановитьСоединение = value; }
        }

        private LoginLogic loginLogic;

        public event Action<TTCPClient> AcceptCompleted;

        protected virtual IBuffersManager new_BuffersManager()
        {
            return new TwoBufferBuffersManager(this);
        }

        /// <summary>
        /// If BuffersManager allows it, OutBuffer is marked read and OnPacketRead handles the
        /// packet. Otherwise, when CheckOutputReaded reports progress, the check runs again through
        /// recursion.
        /// </summary>
        public void CheckOut()
        {
            if (BuffersManager.CanProcessOutputData(OutBuffer))
            {
                OutBuffer.setReaded("CheckOut()");

                OnPacketRead();
            }
            else
                if (BuffersManager.CheckOutputReaded(this))
                    CheckOut();
        }

        /// <summary>
        /// Constructor for an accepted socket. The key is taken from the socket handle and sent as
        /// 4 raw bytes. Reading then starts at csWaiting with a full header pending, because this
        /// side already knows the key.
        /// </summary>
        public TTCPClient(Socket asocket, int port): base(new LocalIPAddress(port))
        {
            BuffersManager = new_BuffersManager();
            SendList = new ConcurrentQueue<TPacket>();
            socket = asocket;
            Accepted = true;
            FKey = (uint)socket.Handle.ToInt32();
            socket.Send(BitConverter.GetBytes(FKey), 4, SocketFlags.None);
            Connected = true;
            Connecting = false;
            IsInner = false;
            FReadState = EReadState.csWaiting;
            RemaindRead = packetConsts.PHEADERSIZE;
            ReadyForRead = true;
            readyToWrite = true;
        }
        /// <summary>
        /// Constructor for an outgoing connection. Nothing is connected until Open. IsInner true
        /// means DoRead does not XOR-decode incoming data. readyToWrite stays false until the
        /// peer's key arrives.
        /// </summary>
        public TTCPClient(NetAddress host, MemoryWatcher memoryWatcher)
            : base(host)
        {
            Host = host;
            this.memoryWatcher = memoryWatcher;
            BuffersManager = new_BuffersManager();
            SendList = new ConcurrentQueue<TPacket>();
            Accepted = false;
            Connected = false;
            Connecting = false;
            IsInner = true;
            readyToWrite = false;
        }
        /// <summary>
        /// Sends command 34 with the gateway's Inn over the current connection. The client is then
        /// treated as not accepted, and reading goes back to csKey so that a new session key is
        /// expected.
        /// </summary>
        public void ConnectThroughGateway(GatewayInfo gatewayInfo)
        {
            SendCommand(34, gatewayInfo.Inn);
            isUsedGateway = true;
            Accepted = false;
            FReadState = EReadState.csKey;
        }
        /// <summary>
        /// Under SyncRoot, this returns at once if a connect is already pending. Otherwise it
        /// closes any old socket and starts an asynchronous connect on a new non-blocking socket.
        /// Each attempt increments the attempt counter, which OnConnected resets. If BeginConnect
        /// throws, the failure goes through OnDisconnected.
        /// </summary>
        public virtual void Open()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                if (Connecting)
                    return;

                Connecting = true;
                // The peer's first bytes are the session key, so reading starts in csKey.
                FReadState = EReadState.csKey;

                if (socket != null)
                    socket.Close();

                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Blocking = false;

                Connected = false;
                Accepted = false;

                isUsedGateway = false;

                EndPoint endPoint = GetEndPoint();
                числоПопытокУстановитьСоединение++;
                try
                {
                    socket.BeginConnect(endPoint, (ar) => OnConnect(ar), this);
                }
                catch(Exception ex)
                {
                    socket.Close();
                    Connecting = false;
                    OnDisconnected(ex.Message);
                }
            }
        }
        protected virtual EndPoint GetEndPoint()
        {
            return Host.GetEndPoint(0);
        }
        /// <summary>
        /// Completion callback for BeginConnect. The client comes back through AsyncState. An
        /// unnamed thread is named and registered with ThreadsTracker. The connect is finished
        /// under SyncRoot. OnConnected then runs outside the lock with an empty message on success
        /// or the exception text on failure.
        /// </summary>
        private static void OnConnect(IAsyncResult result)
        {
			if (System.Threading.Thread.CurrentThread.Name == null)
			{
				System.Threading.Thread.CurrentThread.Name = "System";
				commonUtils.ThreadsTracker.Observe(System.Threading.Thread.CurrentThread.Name, null);
			}
            TTCPClient client = (TTCPClient)result.AsyncState;
            string errorMessage = string.Empty;
            using (TimedLock.Lock(client.SyncRoot))
            {
                try
                {
                    client.socket.EndConnect(result);
                    // Connected copies the socket's own state rather than assuming success after
                    // EndConnect.
                    client.Connected = client.socket.Connected;
                    client.ReadyForRead = true;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    client.Connected = false;
                    client.socket.Close();
                }
                client.Connecting = false;
            }
            client.OnConnected(errorMessage);
        }

        /// <summary>
        /// Starts a login driven by LoginLogic. It uses ProtocolVersion from the last session key
        /// and sends its commands through SendCommand. OnPasswordRequest and OnNonceLogin pass
        /// server replies to it and do nothing before Login has been called.
        /// </summary>
        public void Login(string login, string passwd, bool isPlayer)
        {
            loginLogic = new LoginLogic(ProtocolVersion, login, passwd, (command, data) => SendCommand(command, data));
            loginLogic.Login(isPlayer);
        }
        protected void OnPasswordRequest(Domination.Utils.StringTokenizer tokenizer)
        {
            if (loginLogic != null)
                loginLogic.OnPasswordRequest(tokenizer);
        }
        protected void OnNonceLogin(Domination.Utils.StringTokenizer tokenizer)
        {
            if (loginLogic != null)
                loginLogic.OnNonceLogin(tokenizer);
        }

        /// <summary>
        /// Shutdown errors are ignored because the socket is closed right after. A pending connect
        /// is cancelled by closing its socket. OnDisconnected runs in every case, even when the
        /// client was neither connected nor connecting.
        /// </summary>
        public void Close()
        {
            ReadyForRead = false;
            Accepted = false;
            if (Connected)
            {
                Connected = false;
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                socket.Close();
            }
            else
                if (Connecting)
                    socket.Close();
            OnDisconnected("Закрытие соединения");
        }
        /// <summary>
        /// Clears login level and pending small packets. Subclasses extend this for their own
        /// disconnect handling.
        /// </summary>
        public virtual void OnDisconnected(string errorMessage)
        {
            UserLevel = 0;
            SendList = new ConcurrentQueue<TPacket>();
        }
        /// <summary>
        /// Runs after every connect attempt, whether or not it succeeded. It resets the attempt
        /// counter, frees the receive and output buffers, and unlocks and marks read both decoded
        /// buffers, so no partial data survives from the previous connection.
        /// </summary>
        public virtual void OnConnected(string errorMessage)
        {
            числоПопытокУстановитьСоединение = 0;
            ReceiveBuffer.Free("OnConnected(" + errorMessage + ")");
            OutBuffer.Free("OnConnected(" + errorMessage + ")");
            
            #region BuffersManager.ClearState()
            if (InDecodedBuffer != null)
            {
                InDecodedBuffer.ReleaseLock();
                InDecodedBuffer.setReaded("OnConnected(" + errorMessage + ")");
            }
            if (OutDecodedBuffer != null)
            {
                OutDecodedBuffer.ReleaseLock();
                OutDecodedBuffer.setReaded("OnConnected(" + errorMessage + ")");
            }
            #endregion BuffersManager.ClearState()
        }
        
        public virtual void OnAccepted()
        {
            if (AcceptCompleted != null)
                AcceptCompleted(this);
        }

        /// <summary>
        /// Sets position and size before publishing SendPacket, and takes no lock. A null packet
        /// leaves SendPacketSize as it was, but DoWrite skips a null SendPacket.
        /// </summary>
        public void SendImageThreadUnsafe(TPacket packet)
        {
            SendPacketPos = 0;
            if (packet != null)
                SendPacketSize = packet.dataSize;
            SendPacket = packet;
        }
        /// <summary>
        /// Packets are dropped without notice while the client is disconnected or still waiting for
        /// its session key.
        /// </summary>
        public void SendRawPacket(TPacket packet)
        {
            if (Connected && readyToWrite)
                SendList.Enqueue(packet);
        }
        protected static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The size is the character count plus one, so "abc" gives 4. The encoded buffer is pinned
        /// only while TPacket copies or wraps it. Command packets carry Command and Key. Other
        /// types use a constructor without Key. A null encoding produces an empty command packet
        /// whatever pt is.
        /// </summary>
        public static unsafe TPacket MakeStringPacket(EPacketType pt, string Str, byte Command, uint Key)
        {
            TPacket packet;
            int size = Str.Length + 1;
            byte[] buffer = DominationEncoding.EncodeString(Str, 0);
            if (buffer != null)
            {
                fixed (byte* p = buffer)
                {
                    if (pt == EPacketType.ptCommand)
                        packet = new TPacket(Command, p, size, Key, EPacketType.ptCommand);
                    else
                        packet = new TPacket(p, size, 0, pt);
                }
            }
            else
                packet = new TPacket(Command, null, 0, Key, EPacketType.ptCommand);
            return packet;
        }
        public void SendStringPacket(EPacketType pt, string Str, byte Command = 0)
        {
            TPacket packet = MakeStringPacket(pt, Str, Command, FKey);

            SendRawPacket(packet);
        }
        public void SendCommand(byte Command, string Str)
        {
            SendStringPacket(EPacketType.ptCommand, Str, Command);
        }
        /// <summary>
        /// Each SendPlayerCommand overload builds a ptPlayerCommand packet stamped with FKey and
        /// queues it through SendRawPacket.
        /// </summary>
        public void SendPlayerCommand(byte command, byte[] data)
        {
            TPacket packet = new TPacket(data, FKey, EPacketType.ptPlayerCommand, command);
            SendRawPacket(packet);
        }
        public unsafe void SendPlayerCommand(byte Command, byte* Data, int DataSize)
        {
            TPacket packet = new TPacket(Command, Data, DataSize, FKey, EPacketType.ptPlayerCommand);
            SendRawPacket(packet);
        }
        public void SendPlayerCommand(byte command, string str)
        {
            byte[] data = DominationEncoding.EncodeString(str, 0);
            SendPlayerCommand(command, data);
        }

        /// <summary>
        /// Snapshot of the read state machine for log messages.
        /// </summary>
        protected string GetReadDiagnosticString()
        {
            return "FReadState = " + FReadState + ", RemaindRead = " + RemaindRead + ", ReceiveBuffer.curpos = " + ReceiveBuffer.curpos;
        }

        /// <summary>
        /// Uses peek then dequeue, so a packet that hits WouldBlock stays at the head for the next
        /// call. Returns 0 when the queue is drained or the socket would block, and -1 on any other
        /// error.
        /// </summary>
        public int SendSmallPackets()
        {
            TPacket packet, resultPacket;
            while (SendList.TryPeek(out packet))
            {
                try
                {
                    socket.Send(packet.buffer, packet.dataSize, SocketFlags.None);
                    SendList.TryDequeue(out resultPacket);
                }
                catch (SocketException sex)
                {
                    if (sex.SocketErrorCode == SocketError.WouldBlock)
                        return 0;
                    // any other error (the peer is gone): the packet can't go, the client is
                    // dropped like on the other errors, instead of retrying it for ever
                    return -1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Small packets go out only when no large packet is mid-transfer, so they never interleave
        /// with its bytes. Example: a 1000-byte SendPacket that takes 600 bytes on the first call
        /// leaves pos 600 and size 400. The next call sends 400, clears SendPacket, fires
        /// OnImageSend and keeps the packet in prevSendedPacket. Returns the last byte count, 0
        /// when idle, or -1.
        /// </summary>
        public int DoWrite()
        {
            int l = 0;
            using (TimedLock.Lock(SendPacket_SyncRoot))
            {
                if (!SendList.IsEmpty)
                    if (SendPacket == null || SendPacketPos == 0)
                        if (SendSmallPackets() < 0)
                            return -1;
                if (SendPacket != null)
                {
                    try
                    {
                        l = socket.Send(SendPacket.buffer, SendPacketPos, SendPacketSize, SocketFlags.None);
                    }
                    catch (Exception)
                    {
                        l = -1;
                    }
                    if (l > 0)
                    {
                        SendPacketPos += l;
                        SendPacketSize -= l;
                        if (SendPacketSize == 0)
                        {
                            TPacket packet = SendPacket;
                            SendPacket = null;
                            if (OnImageSend != null)
                                OnImageSend(this, packet);
                            prevSendedPacket = packet;
                        }
                    }
                }
            }
            return l;
        }
        /// <summary>
        /// Returns 0 on progress or nothing to do, 1 when the socket would block, and -1 on a fatal
        /// error. When bufferMustContainsData is true, a zero-byte receive counts as a closed peer.
        /// After each state change it calls itself with false to try the next part at once, without
        /// treating an empty read as a close.
        /// </summary>
        internal unsafe int DoRead(bool bufferMustContainsData)
        {
            int ret;
            switch (FReadState)
            {
                case EReadState.csKey:
                    ret = ReadSessionKey(bufferMustContainsData);
                    if (ret < 0)
                        return ret;

                    FReadState = EReadState.csWaiting;
                    RemaindRead = packetConsts.PHEADERSIZE;
                    break;
                case EReadState.csWaiting:
                    try
                    {
                        // Receives into the header buffer at the offset where the previous partial
                        // read stopped.
                        ret = socket.Receive(ReceiveBuffer.pheader, packetConsts.PHEADERSIZE - RemaindRead, RemaindRead, SocketFlags.None);
                        if (ret == 0 && bufferMustContainsData)
                            return -1;
                    }
                    catch (SocketException sex)
                    {
                        if (sex.SocketErrorCode == SocketError.WouldBlock)
                            return 1;
                        return -1;
                    }
                    catch
                    {
                        return -1;
                    }
                    RemaindRead -= ret;

                    if (RemaindRead <= 0)
                    {
                        // For non-inner connections only, the header is XOR-decoded with FKey
                        // before parsing.
                        if (!IsInner)
                            fixed (byte* p = ReceiveBuffer.pheader)
                            {
                                TPacket.xorData(p, FKey, packetConsts.PHEADERSIZE);
                            }

                        SPacketHeader header;
                        if (!TPacket.ParsePacketHeader(ReceiveBuffer.pheader, out header))
                            return -1;
                        // A header that fails to parse, or whose size is negative or above
                        // MAXPACKETSIZE, ends the connection with -1.
                        if (header.size < 0 || header.size > packetConsts.MAXPACKETSIZE)
                            return -1;

                        ReceiveBuffer.PacketType = header.PacketType;
                        ReceiveBuffer.curpos = 0;
                        // For these packet types, header.size includes an image header of
                        // PIMAGEHEADERSIZE bytes. The body is the rest: a size of PIMAGEHEADERSIZE
                        // + 500 gives DataSize 500. Setting DataSize can allocate memory, hence
                        // the OutOfMemoryException handler.
                        if (header.PacketType.IsVideo() || header.PacketType.IsSound() || header.PacketType == EPacketType.ptMotionGraph ||
                                header.PacketType == EPacketType.ptHW || header.PacketType == EPacketType.ptLog ||
                                header.PacketType == EPacketType.ptVA || header.PacketType == EPacketType.ptUserMsg)
                        {
                            if (header.size < packetConsts.PIMAGEHEADERSIZE)
                                return -1;
                            FReadState = EReadState.csImageHeader;
                            RemaindRead = packetConsts.PIMAGEHEADERSIZE;
                            try
                            {
                                int dataSize = header.size - packetConsts.PIMAGEHEADERSIZE;
                                ReceiveBuffer.DataSize = dataSize;
                            }
                            catch (OutOfMemoryException)
                            {
                                memoryWatcher.OnOutOfMemoryException();
                                return -1;
                            }
                        }
                        else
                        {
                            FReadState = EReadState.csBuffering;
                            RemaindRead = ReceiveBuffer.DataSize = header.size;
                        }
                        return DoRead(false);
                    }
                    break;
                case EReadState.csImageHeader:
                    try
                    {
                        ret = socket.Receive(ReceiveBuffer.pimageheader, packetConsts.PIMAGEHEADERSIZE - RemaindRead, RemaindRead, SocketFlags.None);
                        if (ret == 0 && bufferMustContainsData)
                            return -1;
                    }
                    catch (SocketException sex)
                    {
                        if (sex.SocketErrorCode == SocketError.WouldBlock)
                            return 1;
                        return -1;
                    }
                    catch
                    {
                        return -1;
                    }
                    RemaindRead -= ret;
                    if (RemaindRead <= 0)
                    {
                        // Image header layout: bytes 0-3 detectorMask, byte 4 source, 5 detector,
                        // 6 speed, 7 camerainfo3, bytes 8-11 time. The 32-bit fields are read in
                        // native byte order through the pointer.
                        fixed (byte* pimageheader = ReceiveBuffer.pimageheader)
                        {
                            ReceiveBuffer.ImageHeader.detectorMask = *(uint*)pimageheader;
                            ReceiveBuffer.ImageHeader.source = pimageheader[4];
                            ReceiveBuffer.ImageHeader.detector = pimageheader[5];
                            ReceiveBuffer.ImageHeader.speed = pimageheader[6];
                            ReceiveBuffer.ImageHeader.camerainfo3 = pimageheader[7];
                            ReceiveBuffer.ImageHeader.time = *(uint*)(pimageheader + 8);
                        }

                        // The receive time is stamped once the image header is complete, before
                        // the body arrives.
                        ReceiveBuffer.RecieveTime = calcRecieveTime();
                        FReadState = EReadState.csBuffering;
                        RemaindRead = ReceiveBuffer.DataSize;
                        return DoRead(false);
                    }
                    break;
                case EReadState.csBuffering:
                    try
                    {
                        ret = socket.Receive(ReceiveBuffer.buffer, ReceiveBuffer.curpos, RemaindRead, SocketFlags.None);
                    }
                    catch (SocketException sex)
                    {
                        if (sex.SocketErrorCode == SocketError.WouldBlock)
                            return 1;
                        return -1;
                    }
                    catch
                    {
                        return -1;
                    }
                    // A zero-byte read is accepted when RemaindRead is already 0, which covers a
                    // body of size zero.
                    if (ret == 0 && bufferMustContainsData && RemaindRead != 0)
                        return -1;

                    RemaindRead -= ret;
                    ReceiveBuffer.curpos += ret;
                    OnGettingAnyData();
                    if (RemaindRead <= 0)
                    {
                        // The state is reset to expect a new header before the body is decoded and
                        // passed to BuffersManager. The body is XOR-decoded over DataSize bytes
                        // for non-inner connections.
                        FReadState = EReadState.csWaiting;
                        RemaindRead = packetConsts.PHEADERSIZE;
                        if (!IsInner)
                            fixed (byte* p = ReceiveBuffer.buffer)
                            {
                                TPacket.xorData(p, FKey, ReceiveBuffer.DataSize);
                            }

                        BuffersManager.ProcessRecivedData(this);
                    }
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Expects all 4 key bytes in one Receive. BitConverter turns them into FKey, and byte 3
        /// alone also sets ProtocolVersion. readyToWrite is set as soon as 4 bytes arrive. A key of
        /// zero means rejection and calls OnAcceptFailed instead of OnAccepted.
        /// </summary>
        private int ReadSessionKey(bool bufferMustContainsData)
        {
            byte[] key = new byte[4];
            try
            {
                int l = socket.Receive(key);
                if (l == 0 && bufferMustContainsData)
                    return -1;

                if (l != 4)
                    return 0;

                readyToWrite = true;
            }
            catch (SocketException sex)
            {
                if (sex.SocketErrorCode == SocketError.WouldBlock)
                    return 1;
                return -1;
            }
            catch
            {
                return -1;
            }
            ProtocolVersion = key[3];
            FKey = BitConverter.ToUInt32(key, 0);
            Accepted = FKey != 0;
            if (Accepted)
                OnAccepted();
            else
                OnAcceptFailed();
            return 0;
        }
        /// <summary>
        /// Receive timestamp for image packets, local time by default. Subclasses can override it.
        /// </summary>
        protected virtual DateTime calcRecieveTime()
        {
            return DateTime.Now;
        }
        /// <summary>
        /// Hook called after every chunk of body data arrives, before checking whether the packet
        /// is complete.
        /// </summary>
        public virtual void OnGettingAnyData() { }
    }
}
