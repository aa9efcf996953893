/*
 * Runs one server connection for a video client: a control connection that logs in with the stored
 * credentials and owns the per-source stream clients (video, audio and at most one player). Those
 * children live in FServerClientList under a reader-writer lock. SetCallbacks wires each child's
 * events back here, and ServerOnPacketRead counts traffic and routes packets. Video, sound and
 * user messages go to each client's BD dispatcher, motion graphs go to the decoders manager, and
 * other buffers are released. The connection goes through OnConnected, which starts a 10 s login
 * timer, then OnAccepted, which logs in, then OnLogin, which stops the timer, then OnReady, which
 * reopens the children. After a refused connection, SelfCheck reopens the server once a back-off
 * interval has passed while ConnectionFailed is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.Net;
using System.Threading;
using Domination.Net;
using Connections;
using vi;
using Clients;
using Decoders;
using System.Management;
using System.Diagnostics;
using packetParser;

namespace Clients
{
	public class TServer : TControlClient, IServer, ICommander
	{
		public const int MaxVideoChannel = 128;
		public const int MaxAudioMBChannel = 2; // каналы GSM аудио за раз
		public const int MaxStringLenght = 214;
		public const int MaxAudioChannel = 130; // (128+2)
		public const int DefaultPort = 7000;

		public string User;
		public string Password;

		public bool ConnectionFailed;
		public bool NeedToBeOpened;
		internal TServerList ServerList;
		public Int32 AudioGSM_baseIndex { get; set; }

		/// <summary>
		/// Guards FServerClientList: adds and removes take the write lock and iterations take the
		/// read lock. Methods ending in NoLock expect the caller to already hold one of them.
		/// </summary>
		private readonly NamedReaderWriterLock FServerClientList_SyncRoot = new NamedReaderWriterLock("TServer.FServerClientList_SyncRoot", false);
		private List<TStreamClient> FServerClientList;

		private Connections.TTCPClientList FProgramClientList;
		private IDecodersManager decodersManager;

		public TPlayer Player;
		private ICamSubscribeManager camSubscribeManager;
		private CamerasDecoders decoders = null;
		private bool isNVR = false;

		/// <summary>
		/// Retry back-off used by пораПовторятьПопыткуПодключения: 16000 ms when the caller's ping
		/// failed, 1000 ms when it succeeded.
		/// </summary>
		private const int ИнтервалПопытокПодключенияБезПинга = 16000;
		private const int ИнтервалПопытокПодключенияСПингом = 1000;
		/// <summary>
		/// Environment.TickCount stamped by Open; the retry interval is measured from it.
		/// </summary>
		private int времяПредыдущейПопыткиПодключения;
		private const int ЧислоПопытокУстановитьСоединениеMAX = 10;

		/// <summary>
		/// Player is created lazily by PlayerAdd; Enabled and NeedDecode start true, so decoding is
		/// on until setNeedDecode turns it off.
		/// </summary>
		public TServer(
			NetAddress host,
			IDecodersManager decodersManager,
			TTCPClientList ClientList,
			ILogSystem logSystem,
			MemoryWatcher memoryWatcher,
			ICamSubscribeManager camSubscribeManager,
			string login, string password, bool isNVR) : base(host, logSystem, memoryWatcher)
		{
			this.isNVR = isNVR;
			FProgramClientList = ClientList;
			User = login;
			Password = password;
			FServerClientList = new List<TStreamClient>();
			Player = null;
			Enabled = true;
			NeedDecode = true;

			this.decodersManager = decodersManager;
			this.camSubscribeManager = camSubscribeManager;
		}

		public override string ToString()
		{
			return "server [" + Host + "]";
		}

		public void ChangeNetAddress(NetAddress ipAddress)
		{
			Host = ipAddress;
		}

		public IPEndPoint LocalEndPoit
		{
			get
			{
				// Falls back to IPAddress.Any with port 0 when not connected, or when the socket
				// endpoint is not an IPEndPoint.
				if (!Connected) return new IPEndPoint(System.Net.IPAddress.Any, 0);
				var localEndoint = socket.LocalEndPoint as IPEndPoint;
				return localEndoint ?? new IPEndPoint(System.Net.IPAddress.Any, 0);
			}
		}

		public override int ВычитыватьПакетовЗараз
		{
			get
			{
				return 20;
			}
		}

		#region Callbacks
		public delegate void OnCantConnectCallback(TServer Server);
		public event OnCantConnectCallback OnServerCantConnectCallback;

		public delegate void OnAccessCallback(TTCPClient tcp_client);
		public event OnAccessCallback OnAccessDeniedCallback;
		public event OnAccessCallback OnResourceRemovedCallback;
		public event OnAccessCallback AcceptClientFailed;

		public event OnImageCallback OnImageReadCallback;

		public event EventHandler PlayerAccepted;
		public event TStreamClient.OnDisconnectCallback PlayerConnectionFailed;

		public delegate void ConnectionAttempFailedHandler(TServer sender);
		public event ConnectionAttempFailedHandler ConnectionAttempFailed;

		public event EventHandler ErrorDublicateIP;

		#endregion Callbacks

		#region Client/ClientList

		public bool IsReady { get; private set; }

		public Decoders.IDecodersManager DecodersManager
		{
			get
			{
				return decodersManager;
			}
		}

		public Decoders.CamerasDecoders Decoders
		{
			get
			{
				return decoders;
			}
			set
			{
				decoders = value;
			}
		}

		/// <summary>
		/// Attaches the same seven handlers that RemoveCallbacks detaches; every client passed here
		/// must go through RemoveCallbacks when dropped, or it keeps raising events into this
		/// server.
		/// </summary>
		private void SetCallbacks(TStreamClient client)
		{
			client.OnPacketReadCallback += ServerOnPacketRead;
			client.OnClientConnectedCallback += ServerOnClientConnected;
			client.OnClientAcceptedCallback += ServerOnClientAccepted;
			client.OnClientDisconnectedCallback += ServerOnClientDisconnected;
			client.OnAccessDeniedCallback += ServerOnClientAccessDenied;
			client.OnResourceRemovedCallback += client_OnResourceRemovedCallback;
			client.OnClientLogin += ServerOnClientLogin;

		}

		private void RemoveCallbacks(TStreamClient client)
		{
			// Detaches while holding the client's own SyncRoot lock.
			using (TimedLock l = TimedLock.Lock(client.SyncRoot))
			{
				client.OnPacketReadCallback -= ServerOnPacketRead;
				client.OnClientConnectedCallback -= ServerOnClientConnected;
				client.OnClientAcceptedCallback -= ServerOnClientAccepted;
				client.OnClientDisconnectedCallback -= ServerOnClientDisconnected;
				client.OnAccessDeniedCallback -= ServerOnClientAccessDenied;
				client.OnResourceRemovedCallback -= client_OnResourceRemovedCallback;
				client.OnClientLogin -= ServerOnClientLogin;
			}
		}


		/// <summary>
		/// Updates only the children present now; BD.Process and ServerOnPacketRead also check the
		/// server's NeedDecode, so false here stops decoding for every child either way.
		/// </summary>
		public void setNeedDecode(bool needDecode)
		{
			NeedDecode = needDecode;
			using (ReadLock l = ReadLock.Lock(FServerClientList_SyncRoot))
			{
				foreach (TStreamClient streamClient in FServerClientList)
				{
					streamClient.NeedDecode = needDecode;
				}
			}
		}

		/// <summary>
		/// Returns the first child with a matching SourceNo and the requested kind. A video and an
		/// audio client can share one SourceNo, and the bool picks between them. Returns null when
		/// there is no match.
		/// </summary>
		private TStreamClient findClientNoLock(int SourceNo, bool video)
		{
			TStreamClient client;
			foreach (TStreamClient streamClient in FServerClientList)
			{
				client = streamClient;
				if (client.SourceNo == SourceNo)
				{
					if (video)
					{
						if (client is TVideoClient)
							return client;
					}
					else
					{
						if (client is TAudioClient)
							return client;
					}
				}
			}
			return null;
		}

		public TStreamClient findClient(int SourceNo, bool video)
		{
			using (ReadLock l = ReadLock.Lock(FServerClientList_SyncRoot))
			{
				return findClientNoLock(SourceNo, video);
			}
		}

		/// <summary>
		/// Builds the client, wires callbacks and registers it before applying settings. The
		/// subclient factory gets the shared list, its lock and both callback methods, so
		/// subclients can join this server's list the same way.
		/// </summary>
		public void AddVideoClient(int SourceNo, int showTimegap, int writeTimegap, bool FullFrame, bool substream, bool manyDelta,
			bool получатьКадрыПоЗапросу, bool camIsPRO25, bool camIsHL, bool camIsIP, bool camIsIP_H264)
		{
			TVideoClient tVideoClient = new TVideoClient(
				this.Host, SourceNo, this,
				получатьКадрыПоЗапросу,
				camIsPRO25,
				camIsHL,
				camIsIP,
				camIsIP_H264,
				this.logSystem,
				this.memoryWatcher,
				videoClient => new SubclientLogic(videoClient, FProgramClientList, this.memoryWatcher, SetCallbacks, RemoveCallbacks, FServerClientList_SyncRoot, FServerClientList, logSystem)
				)
				{
					Enabled = true,
					TimeOffset = TimeOffset,
					BufferDispatcher = new BD(this, decodersManager)
				};
			SetCallbacks(tVideoClient);
			if (camSubscribeManager != null)
				camSubscribeManager.AddControl(tVideoClient);
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				FServerClientList.Add(tVideoClient);
			}
			// Settings are applied between SuspendSubscribeLogic and ResumeSubscribeLogic, so the
			// client acts on them as a batch rather than one by one.
			tVideoClient.SuspendSubscribeLogic();
			// A negative gap keeps the client's existing value; for example, showTimegap = -1
			// leaves ShowTimeGap untouched.
			if (showTimegap >= 0)
                tVideoClient.ShowTimeGap = showTimegap;
            if (writeTimegap >= 0)
                tVideoClient.WriteTimeGap = writeTimegap;
			tVideoClient.ReceiveSubstream(substream);
			tVideoClient.ManyDelta = manyDelta;
			tVideoClient.ResumeSubscribeLogic();
		}


		/// <summary>
		/// Same wiring as video clients, but with no camera subscribe manager and no suspend/resume
		/// step.
		/// </summary>
		public void AddAudioClient(int SourceNo, int sourceCorrectionForIPCamSound)
		{
			TAudioClient tAudioClient = new TAudioClient(this.Host, SourceNo, this, sourceCorrectionForIPCamSound,
				logSystem, memoryWatcher)
				{
					Enabled = true,
					TimeOffset = TimeOffset,
					BufferDispatcher = new BD(this, decodersManager)
				};
			SetCallbacks(tAudioClient);
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				FServerClientList.Add(tAudioClient);
			}
		}

		/// <summary>
		/// Safe to repeat: an existing Player is reused and re-enabled, and Contains stops it from
		/// being listed twice. SourceNo -1 marks it as not tied to any source.
		/// </summary>
		public void PlayerAdd(bool personalThread)
		{
			if (Player == null)
			{
				Player = new TPlayer(Host, this,
					logSystem, memoryWatcher)
					{
						PersonalThread = personalThread,
						SourceNo = -1,
						BufferDispatcher = new BD(this, decodersManager)
					};
				SetCallbacks(Player);
			}
			Player.Enabled = true;
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				if (!FServerClientList.Contains(Player))
					FServerClientList.Add(Player);
			}
		}

		public void PlayerRemove()
		{
			// Drops every PlayerAccepted subscriber, not only the ones tied to this player.
			PlayerAccepted = null;
			TPlayer playerRemoved = null;
			using (TimedLock l = TimedLock.Lock(SyncRoot))
			{
				if (Player != null)
				{
					playerRemoved = Player;
					Player.Enabled = false;
					Player.ResetFilter();
					Player.RemoveCallbacks();
					RemoveCallbacks(Player);
					decodersManager.OnDisconnectedPlayer(Player);
					FProgramClientList.RemoveClient(Player);
					Player = null;
				}
			}
			// The list removal runs after SyncRoot is released, so the server lock and the list
			// lock are not held together here.
			if (playerRemoved != null)
			{
				using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
				{
					FServerClientList.Remove(playerRemoved);
				}
			}
		}

		#endregion Client/ClientList

		#region Video Processing

		/// <summary>
		/// Applies only to video clients; it is a no-op when no video client has this SourceNo.
		/// </summary>
		public void SetTimeGaps(int SourceNo, int showTimegap, int writeTimegap)
		{
			TStreamClient client = findClient(SourceNo, true);
			if (client != null)
			{
				((TVideoClient)client).ShowTimeGap = showTimegap;
                ((TVideoClient)client).WriteTimeGap = writeTimegap;
			}
		}

		public void RemoveStreamClient(int SourceNo, bool isVideo)
		{
			TStreamClient streamClient = findClient(SourceNo, isVideo);
			if (streamClient == null)
				return;
			TVideoClient videoClient = streamClient as TVideoClient;
			// Video clients are disposed and their decoders for this source cleared before the
			// client is disabled and unlisted.
			if (videoClient != null)
			{
				videoClient.Dispose();
				if (camSubscribeManager != null)
					camSubscribeManager.RemoveControl(videoClient);
			    if (this.Decoders != null)
			        this.Decoders.Clear(streamClient.SourceNo);
			}
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				streamClient.Enabled = false;
				FProgramClientList.RemoveClient(streamClient);
				FServerClientList.Remove(streamClient);
				RemoveCallbacks(streamClient);
			}
		}

		internal void disconnectStreamClient(TStreamClient client)
		{
			FProgramClientList.RemoveClient(client);
		}

		private void DisconnectChildClientsNoLock()
		{
			foreach (TTCPClient tcp_client in FServerClientList)
			{
				// Resets the attempt counter, so ReconnectClient's limit starts from zero the next
				// time the child is opened.
				tcp_client.ЧислоПопытокУстановитьСоединение = 0;
				FProgramClientList.RemoveClient(tcp_client);
				if (tcp_client is TVideoClient && camSubscribeManager != null)
					camSubscribeManager.RemoveControl((TVideoClient)tcp_client);
			}
		}

		/// <summary>
		/// Requires ServerList to be assigned. When another server in the list has the same IP,
		/// this raises ErrorDublicateIP and returns without stamping the attempt time or opening.
		/// </summary>
		public override void Open()
		{
			if (ServerList.FindDublicateIP(this))
			{
				if (ErrorDublicateIP != null)
				{
					ErrorDublicateIP(this, EventArgs.Empty);
				}
				return;
			}
			времяПредыдущейПопыткиПодключения = Environment.TickCount;
			base.Open();
		}

		private bool пораПовторятьПопыткуПодключения(bool pinged)
		{
			// Example: last attempt at tick 5000, now 5800. The elapsed 800 ms is not over 1000
			// when pinged, and not over 16000 otherwise, so no retry yet.
			return Math.Abs(Environment.TickCount - времяПредыдущейПопыткиПодключения) > (pinged ? ИнтервалПопытокПодключенияСПингом : ИнтервалПопытокПодключенияБезПинга);
		}

		#endregion Video Processing

		#region Disconnect

		/// <summary>
		/// Called periodically with a ping result. A failed connection is reopened once the
		/// back-off passes. A live one with no recent traffic (SelfCheckNeeded is cleared by
		/// packets, connects and accepts) and an unanswered ping sends a time request with a 3000
		/// ms answer window.
		/// </summary>
		internal void SelfCheck(bool pinged)
		{
			if (ConnectionFailed)
			{
				if (пораПовторятьПопыткуПодключения(pinged))
				{
					Open();
				}
			}
			else if (SelfCheckNeeded && ValueListReady && !pinged)
			{
				запроситьВремя(3000);
			}
		}

		/// <summary>
		/// Дисконнект. Причина - отвалился по таймауту
		/// </summary>
		/// <param name="причина"></param>
		public void отвалиться(string причина)
		{
			// Stopping the login timer first keeps its Elapsed handler from calling this method
			// again after the removal.
			остановитьТаймерУстановленияСоединения();
			FProgramClientList.RemoveClient(this);
		}

		public void Disconnect()
		{
			// Children are removed before the server itself leaves FProgramClientList.
			RemoveAllClients();
			отвалиться("Disconnect");
		}

		public void RemoveAllClients()
		{
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				foreach (TStreamClient streamClient in FServerClientList)
				{
					// Disabling first matters because ReconnectClient reopens only enabled
					// clients, so a child that disconnects during teardown is not reopened.
					streamClient.Enabled = false;
				}
				DisconnectChildClientsNoLock();
				FServerClientList.Clear();
			}
		}

		#endregion

		#region ReConnect
		public void ReconnectClients()
		{
			// Children are not opened until the server's value list is ready; OnReady calls this
			// again once it is.
			if (!ValueListReady)
				return;
			using (ReadLock l = ReadLock.Lock(FServerClientList_SyncRoot))
			{
				foreach (TStreamClient client in FServerClientList)
				{
					ReconnectClient(client);
				}
			}
		}

		private void ReconnectClient(TTCPClient client)
		{
			using (TimedLock l = TimedLock.Lock(client.SyncRoot))
			{
				if (client.Enabled && !client.Connected)
				{
					// The whole server is dropped once a child's attempts exceed the maximum.
					// Example: a count of 10 still reopens the child, and 11 calls отвалиться
					// instead.
					if (client.ЧислоПопытокУстановитьСоединение > ЧислоПопытокУстановитьСоединениеMAX)
					{
						отвалиться("число попыток установить соединение у дочернего клиента превысило возможный максимум");
						return;
					}
					client.Open();
				}
			}
		}
		#endregion

		#region Overriden methods
		protected override void OnReady()
		{
			// IsReady is set before base.OnReady, so code running from the base sees the server as
			// ready before the children are reopened.
			IsReady = true;
			base.OnReady();
			ReconnectClients();
		}

		protected override void OnTimeOffsetChanged()
		{
			using (ReadLock l = ReadLock.Lock(FServerClientList_SyncRoot))
			{
				foreach (TStreamClient client in FServerClientList)
				{
					client.TimeOffset = TimeOffset;
				}
			}
			base.OnTimeOffsetChanged();
		}

		public override void OnConnected(string errorMessage)
		{
			// On success the server joins FProgramClientList and the login timer starts. On
			// failure ConnectionFailed is set, which makes SelfCheck retry, and
			// ConnectionAttempFailed is raised. The base handler runs last in both cases.
			if (Connected)
			{
				ConnectionFailed = false;
				FProgramClientList.AddClient(this);
				запуститьТаймерУстановленияСоединения();

			}
			else
			{ // сервер отверг подключение
				if (!ConnectionFailed)
				{
					ConnectionFailed = true;
				}
				if (ConnectionAttempFailed != null)
				{
					ConnectionAttempFailed(this);
				}
			}
			base.OnConnected(errorMessage);
		}

		public override void OnAccepted()
		{
			base.OnAccepted();
			if (Accepted)
			{
				// The control connection always logs in without tunneling; only a player may
				// request it, in ServerOnClientAccepted.
				Login(User, Password, false);
			}
		}


		protected override void OnLogin(int access_level)
		{
			остановитьТаймерУстановленияСоединения();
			base.OnLogin(access_level);
		}

		public override void OnDisconnected(string errorMessage)
		{
			IsReady = false;
			if (decodersManager != null)
			{
				decodersManager.OnDisconnected(this);
			}
			// A read lock is enough because the children are only removed from FProgramClientList;
			// FServerClientList itself is not changed.
			using (ReadLock l = ReadLock.Lock(FServerClientList_SyncRoot))
			{
				DisconnectChildClientsNoLock();
			}
			// When ConnectionFailed is not set, the server is reported through
			// OnServerCantConnectCallback, flagged NeedToBeOpened and handed to ServerList.Resume.
			if (!ConnectionFailed)
			{
				if (this.OnServerCantConnectCallback != null)
				{
					this.OnServerCantConnectCallback(this);
				}
				NeedToBeOpened = true;
				ServerList.Resume();
			}
			base.OnDisconnected(errorMessage);
		}
		#endregion

		public void OnAcceptFailed(TStreamClient client)
		{
		    убратьРесурс(client);

            // The event is copied to a local first, so a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var localMyCallBack = this.AcceptClientFailed;
            if (localMyCallBack != null)
            {
                localMyCallBack(client);
            }
        }

		private void убратьРесурс(TTCPClient tcp_client)
		{
			// A player is torn down through PlayerRemove. Any other client is disposed if it is
			// video, then disabled and taken off both lists; the cast assumes it is a stream
			// client, as every client wired here is.
			if (tcp_client is TPlayer)
			{
				PlayerRemove();
				return;
			}
			TVideoClient vClient = tcp_client as TVideoClient;
			if (vClient != null)
			{
				vClient.Dispose();
			}
			tcp_client.Enabled = false;
			FProgramClientList.RemoveClient(tcp_client);
			using (WriteLock l = WriteLock.Lock(FServerClientList_SyncRoot))
			{
				FServerClientList.Remove((TStreamClient)tcp_client);
			}
		}

		void client_OnResourceRemovedCallback(TTCPClient client)
		{
			убратьРесурс(client);
			if (OnResourceRemovedCallback != null)
			{
				OnResourceRemovedCallback(client);
			}
		}

		private void ServerOnClientAccessDenied(TTCPClient tcp_client)
		{
			убратьРесурс(tcp_client);
			if (OnAccessDeniedCallback != null)
			{
				OnAccessDeniedCallback(tcp_client);
			}
		}

		protected override void OnRecieveImage()
		{
			// An image read on the control connection is routed to the video client whose SourceNo
			// matches the header's source. If there is none, it returns before the base handler
			// runs.
			TStreamClient client = findClient(OutBuffer.ImageHeader.source, true);
			TVideoClient tVideoClient = client as TVideoClient;
			if (tVideoClient == null)
				return;

			tVideoClient.ReceiveBuffer.CopyFrom(OutBuffer);
            tVideoClient.BuffersManager.ProcessRecivedData(tVideoClient);
			tVideoClient.CheckOut();

			base.OnRecieveImage();
		}

		/// <summary>
		/// Byte count gathered from every packet read and from dropped frames. GetTraffic reads and
		/// zeroes it in one atomic step; for example, after adds of 1500 and 500 it returns 2000,
		/// and then 0.
		/// </summary>
		private int traffic;
		public int GetTraffic()
		{
			return Interlocked.Exchange(ref traffic, 0);
		}

		internal void AddTrafficOfDroppedFrame(int dataSize)
		{
			Interlocked.Add(ref traffic, dataSize);
		}

		private void ServerOnPacketRead(TClient tcp_client)
		{
			// Any packet from a child counts as proof of life for SelfCheck.
			SelfCheckNeeded = false;
			Interlocked.Add(ref traffic, tcp_client.OutBuffer.DataSize);

			EPacketType packetType = tcp_client.OutBuffer.PacketType;

			// Each branch either hands the buffer to a consumer or releases it, so every packet's
			// OutBuffer is released by exactly one path.
			if (packetType.IsVideo() || packetType.IsSound() || packetType == EPacketType.ptUserMsg)
			{
				tcp_client.BufferDispatcher.Process(tcp_client);
			}
			else if (packetType == EPacketType.ptMotionGraph)
			{
				if (tcp_client.NeedDecode && NeedDecode)
				{
				    decodersManager.Process(tcp_client);
				}
				else
				{
					tcp_client.OutBuffer.Release(
						this + ".ServerOnPacketRead(" + tcp_client + "), !NeedDecode, packetType = " + packetType);
				}
			}
			else if (packetType == EPacketType.ptHW || packetType == EPacketType.ptLog)
			{
				// Hardware and log packets are shown to OnImageReadCallback and then released, so
				// subscribers must not keep the buffer after they return.
				OnImageRead(tcp_client);
				tcp_client.OutBuffer.Release(this + ".ServerOnPacketRead(" + tcp_client + "), packetType = " + packetType);
			}
			else
			{
			    tcp_client.OutBuffer.Release(this + ".ServerOnPacketRead(" + tcp_client + "), packetType = " + packetType);
			}
		}

		private void OnImageRead(TClient client)
		{
			OnImageCallback callBack = OnImageReadCallback;
			if (callBack != null)
				callBack(client, client.OutBuffer);
		}

		private void ServerOnClientConnected(TTCPClient tcp_client, string errorMessage)
		{
			using (TimedLock l = TimedLock.Lock(tcp_client.SyncRoot))
			{
				// A connected client that was enabled joins the program list. One disabled in the
				// meantime, for example by RemoveStreamClient, is closed instead. A failed connect
				// is handed to the client's own OnDisconnected.
				if (tcp_client.Connected)
				{
					SelfCheckNeeded = false;
					if (tcp_client.Enabled)
					{
						FProgramClientList.AddClient(tcp_client);
					}
					else
					{
						tcp_client.Close();
					}
				}
				else
				{
                    tcp_client.OnDisconnected(errorMessage);
				}
			}
		}

		/// <summary>
		/// Runs after a child logs in. A player raises PlayerAccepted, a video client subscribes
		/// through the camera subscribe manager when one is set, and an audio client subscribes
		/// directly.
		/// </summary>
		private void ServerOnClientLogin(TTCPClient tcp_client)
		{
			if (tcp_client is TPlayer)
			{
				TPlayer player = (TPlayer)tcp_client;
				var callBack = PlayerAccepted;
				if (callBack != null) { callBack(player, EventArgs.Empty); }
			}
			else if (tcp_client is TVideoClient)
			{
				TVideoClient videoClient = (TVideoClient)tcp_client;
				if (camSubscribeManager != null)
				{
					// оповещаем менеджера о том, что камера накатила логин, но не созандала подписку
					camSubscribeManager.Subscribe(videoClient);
				}
				else
				{
					// подписываемся не через менеджер подписок камер
					videoClient.Subscribe();
				}
			}
			else if (tcp_client is TAudioClient)
			{
				((TAudioClient)tcp_client).Subscribe();
			}
		}

		private void ServerOnClientAccepted(TTCPClient tcp_client)
		{
			if (tcp_client.Accepted)
			{
				SelfCheckNeeded = false;
				// Only a player asks for tunneling, and only when the server version supports it.
				tcp_client.Login(User, Password, tcp_client is TPlayer && Version.IsSupportTunneling);
			}
		}

		private void ServerOnClientDisconnected(TTCPClient client, string errorMessage)
		{
			// Ignored while the server itself is disabled or disconnected; OnDisconnected handles
			// the children then.
			if (Enabled && Connected)
			{
				if (client is TPlayer)
				{
					if (PlayerConnectionFailed != null)
					{
						PlayerConnectionFailed(client, errorMessage);
					}
				}
				else if (client is TVideoClient)
				{ // отписываемся при отключении
					if (camSubscribeManager != null)
						camSubscribeManager.RemoveControl((TVideoClient)client);
				}

                // After reporting the failure, the child is reopened (subject to the attempt
                // limit) and the server time is requested with the default 30000 ms window.
                ReconnectClient(client);
                запроситьВремя();
			}
		}

        #region Таймер Установления соединения

        private readonly NamedObject таймерУстановленияСоединения_SyncRoot = new NamedObject("таймерУстановленияСоединения_SyncRoot");
        private System.Timers.Timer таймерУстановленияСоединения;

        /// <summary>
        /// Время на установку соединения до логина, в течение которого может работать таймер.
        /// </summary>
        private const int ВремяНаУстановкуСоединения = 10000;

        /// <summary>
        /// One-shot timer (AutoReset false) of ВремяНаУстановкуСоединения ms. It is not started
        /// when one already exists or the connection is already Accepted. If it fires before
        /// OnLogin stops it, the server drops itself.
        /// </summary>
        private void запуститьТаймерУстановленияСоединения()
        {
            using (TimedLock l = TimedLock.Lock(таймерУстановленияСоединения_SyncRoot))
            {
                if (таймерУстановленияСоединения != null || Accepted)
                    return;
                таймерУстановленияСоединения = new System.Timers.Timer(ВремяНаУстановкуСоединения);
                таймерУстановленияСоединения.AutoReset = false;
                таймерУстановленияСоединения.Elapsed += таймерУстановленияСоединения_Elapsed;
                таймерУстановленияСоединения.Start();
            }
        }

        private void остановитьТаймерУстановленияСоединения()
        {
            using (TimedLock l = TimedLock.Lock(таймерУстановленияСоединения_SyncRoot))
            {
                if (таймерУстановленияСоединения == null)
                    return;
                // The handler is detached before Stop, so a disposed timer cannot reach
                // отвалиться.
                таймерУстановленияСоединения.Elapsed -= таймерУстановленияСоединения_Elapsed;
                таймерУстановленияСоединения.Stop();
                таймерУстановленияСоединения.Dispose();
                таймерУстановленияСоединения = null;
            }
        }

        void таймерУстановленияСоединения_Elapsed(object sender, ElapsedEventArgs e)
        {
            отвалиться("не успел залогиниться");
        }

        #endregion

        #region Таймер времени сервера

        /// <summary>
        /// Интервал между запросками времени с сервера по умолчанию
        /// </summary>
        private const int интервалМеждуЗапросамиВремениDefault = 30000;

        /// <summary>
        /// Время предыдущего запроса по таймеру времени.
        /// </summary>
        private int предыдущийЗапросВремени;

        /// <summary>
        /// Интервал между запросками времени с сервера
        /// </summary>
        private int интервалМеждуЗапросамиВремени = интервалМеждуЗапросамиВремениDefault;

        public int ИнтервалМеждуЗапросамиВремени
        {
            get
            {
                return интервалМеждуЗапросамиВремени;
            }
        }

        /// <summary>
        /// Пора ли запросить время с сервера? 
        /// </summary>
        public bool ПораЗапрашиватьВремя
        {
            get
            {
                // True once more time has passed than the window set by the last request. Example:
                // after запроситьВремя(3000), this turns true 3001 ms later.
                return Math.Abs(Environment.TickCount - предыдущийЗапросВремени) > интервалМеждуЗапросамиВремени;
            }
        }


        public void запроситьВремя()
        {
            запроситьВремя(интервалМеждуЗапросамиВремениDefault);
        }

        public void запроситьВремя(int ожидаемОтветВТечение)
        {
            // TimeResponse is cleared and the window is recorded before the command is sent, so
            // ПораЗапрашиватьВремя is measured from this request.
            TimeResponse = false;
            предыдущийЗапросВремени = Environment.TickCount;
            интервалМеждуЗапросамиВремени = ожидаемОтветВТечение;

            SendCommand(0, "time");
        }

        #endregion

        public void ClearMotionGraph(TVideoClient client)
        {
            decodersManager.ClearMotionGraph(client);
        }

		/// <summary>
		/// Per-client buffer dispatcher created in the Add methods. Process first shows the buffer
		/// to OnImageReadCallback, then either decodes it or releases it, depending on both the
		/// client's and the server's NeedDecode. It uses the same decoders manager the server was
		/// built with.
		/// </summary>
		private class BD : IBufferDispatcher
		{
			private readonly TServer server;
			private readonly IDecodersManager decodersManager;
			public BD(TServer server, IDecodersManager decodersManager)
			{
				this.server = server;
				this.decodersManager = decodersManager;
			}

			public void Process(TClient client)
			{
				server.OnImageRead(client);

				if (client.NeedDecode && server.NeedDecode)
				{
					server.decodersManager.Process(client);
				}
				else
				{
					client.OutBuffer.Release(server + ".ServerOnPacketRead(" + client + "), !NeedDecode, packetType = " + client.OutBuffer.PacketType);
				}
			}

			/// <summary>
			/// Holds no buffered state, so there is nothing to clear.
			/// </summary>
			public void Clear()
			{

			}

		    /// <summary>
		    /// Forwards a child's disconnect to the decoders manager.
		    /// </summary>
		    public void OnDisconnectedClient(TStreamClient streamClient)
		    {
		        decodersManager.OnDisconnectedClient(streamClient);
		    }
		}


        public void запроситьКонфигурациюУстройствХранилища()
        {
            // Sends the storage query on command target 0, as the other requests here do.
            SendCommand(0, "storage");
        }

		public void запроситьКонфигурациюУстройств()
		{
			// Sends two configuration queries, which go out as separate commands.
			SendCommand(0, "video.input.[%i].access.read");
			SendCommand(0, "video.input.[%i].caption.text");
		}
	}
}
