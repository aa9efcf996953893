/*
 * Base for TCP clients that carry a server's stream: each incoming packet is either handled here
 * as a text signal or passed on to subscribers when it holds video, sound, motion, hardware, log
 * or user-message data. Signals drive login: a login result sets UserLevel and raises
 * OnClientLogin, OnAcceptFailed or OnAccessDeniedCallback, or switches the connection to a
 * gateway, while password and nonce requests go to OnPasswordRequest and OnNonceLogin. Connect,
 * accept and disconnect notifications from the base class are passed on as events, with the
 * connect and disconnect callbacks raised while holding SyncRoot.
 */
using System;
using Buffers;
using Connections;
using packetParser;
using Domination.Net;
using Domination.Utils;
using vi;
using commonUtils;

namespace Clients
{
	public abstract class TStreamClient : TTCPClient
	{
		#region Event Definitions

		public delegate void OnPacketCallback(TClient client);
		public delegate void OnAcceptCallback(TTCPClient client);
		public delegate void OnConnectCallback(TTCPClient client, string errorMessage);
		public delegate void OnDisconnectCallback(TTCPClient client, string errorMessage);

		public event OnPacketCallback OnPacketReadCallback;
		public event OnConnectCallback OnClientConnectedCallback;
		public event OnAcceptCallback OnClientAcceptedCallback;
		public event OnDisconnectCallback OnClientDisconnectedCallback;
		public event OnDeniedCallback OnAccessDeniedCallback;
		public event OnDeniedCallback OnResourceRemovedCallback;
		public event OnAcceptCallback OnClientLogin;

		#endregion Event Definitions

		#region Private Members

		private static readonly char[] delimiter = new[]{'='};
		private int _sourceNo;
		private TServer server;

		#endregion Private Members

		#region Properties

		public int SourceNo
		{
			get
			{
				return _sourceNo;
			}
			set
			{
				_sourceNo = value;
			}
		}

		public TServer Server
		{
			get
			{
				return server;
			}
		}

		#endregion Properties

		#region Constructors

		protected TStreamClient(NetAddress host, TServer server, MemoryWatcher memoryWatcher)
			: base(host, memoryWatcher)
		{
			this.server = server;
			// Each new client starts with SourceNo -1 and decoding switched on.
			SourceNo = -1;
			NeedDecode = true;
		}

		#endregion Constructors

		#region Overriden Methods

		public override void OnAcceptFailed()
		{
			server.OnAcceptFailed(this);
		}

		private void OnLogin(int access_level)
		{
			// A negative level ends the login with UserLevel 0: -1 counts as a failed accept,
			// while any other negative value, e.g. -2, raises OnAccessDeniedCallback.
			if (access_level < 0)
			{
				UserLevel = 0;
				if (access_level == -1)
				{
					OnAcceptFailed();
				}
				else
				{
					if (OnAccessDeniedCallback != null)
						OnAccessDeniedCallback(this);
				}
				return;
			}

			var gateway = GetGateway();
			// When a gateway is returned the client connects through it, and OnClientLogin is not
			// raised here.
			if (gateway != null)
			{
				ConnectThroughGateway(gateway);
				return;
			}

			UserLevel = TControlClient.CalcUserLevel(access_level);
			if (OnClientLogin != null)
			{
				OnClientLogin(this);
			}
		}

		public override void OnPacketRead()
		{
			TBuffer buffer = OutBuffer;
			// Every branch below either releases the captured buffer or passes it to subscribers,
			// who then release it.
			buffer.Capture(ToString() + " StreamClient.OnPacketRead()");
			if (buffer.PacketType == EPacketType.ptEvent || buffer.PacketType == EPacketType.ptReply)
			{
				// The first space-delimited word picks the handler; only signal packets are acted
				// on, and the buffer is released either way.
				var tokenizer = new StringTokenizer(DominationEncoding.GetString(buffer.buffer, 0, buffer.DataSize));
				var token = tokenizer.GetToken(' ');
				if (token == "signal")
				{
					OnSignal(tokenizer);

				}
				buffer.Release(ToString() + " StreamClient.OnPacketRead(ptEvent)");
			}
			else if (PacketTypeHelper.IsVideo(buffer.PacketType)
				|| PacketTypeHelper.IsSound(buffer.PacketType)
				|| buffer.PacketType == EPacketType.ptMotionGraph
				|| buffer.PacketType == EPacketType.ptHW
				|| buffer.PacketType == EPacketType.ptLog
				|| buffer.PacketType == EPacketType.ptUserMsg)
			{
				OnPacketReadInternal(this);
			}
			else
			{
				buffer.Release(ToString() + " StreamClient.OnPacketRead(?)");
			}
		}

		private void OnSignal(StringTokenizer tokenizer)
		{
			// The signal name is read up to a space or '='; an empty name returns at once and
			// unknown names fall through the switch.
			var evtype = tokenizer.TryGetToken(' ', '=');
			if (String.IsNullOrEmpty(evtype))
				return;

			switch (evtype)
			{
				case "login":
					// int.Parse throws FormatException when the remainder is not a number.
					OnLogin(int.Parse(tokenizer.GetReminder()));
					break;

				case "password":
					OnPasswordRequest(tokenizer);
					break;

				case "nonce":
					OnNonceLogin(tokenizer);
					break;

				case "resource":
					// Only "resource removed" raises OnResourceRemovedCallback; any other word
					// after resource is ignored.
					if (tokenizer.GetTokenOrReminder(' ') == "removed")
					{
						if (OnResourceRemovedCallback != null)
							OnResourceRemovedCallback(this);
					}
					break;

				case "access":
					if (OnAccessDeniedCallback != null)
					{
						OnAccessDeniedCallback(this);
					}
					break;

				case "ipcam":
				{
					var ipCam = tokenizer.GetReminder();
					// An empty address is ignored; otherwise it is passed to the owning server.
					if (!string.IsNullOrEmpty(ipCam))
					{
						Server.OnIPCam(ipCam);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Пакет уничтожит подписчик
		/// </summary>
		protected virtual void OnPacketReadInternal(TClient client)
		{
			if (OnPacketReadCallback != null)
				OnPacketReadCallback(client);
		}

		public override void OnConnected(string errorMessage)
		{
			// The base class handles the connection before subscribers are called.
			base.OnConnected(errorMessage);

			using (TimedLock sync_locker = TimedLock.Lock(SyncRoot))
			{
				if (OnClientConnectedCallback != null)
					OnClientConnectedCallback(this, errorMessage);
			}
		}

		public override void OnDisconnected(string errorMessage)
		{
			// Disconnect order: the buffer dispatcher drops this client first, subscribers are
			// told next while holding SyncRoot, and the base class handles the disconnect last.
			if (BufferDispatcher != null)
			{
				BufferDispatcher.OnDisconnectedClient(this);
			}

			using (TimedLock sync_locker = TimedLock.Lock(SyncRoot))
			{
				if (OnClientDisconnectedCallback != null)
				{
					OnClientDisconnectedCallback(this, errorMessage);
				}
			}

			base.OnDisconnected(errorMessage);
		}

		public override void OnAccepted()
		{
			base.OnAccepted();
			if (OnClientAcceptedCallback != null)
				OnClientAcceptedCallback(this);
		}

		#endregion Overriden Methods

		#region Public Methods

		public void ClearOnClientDisconnectedCallback()
		{
			// Removes every subscriber at once, so a later disconnect raises no callback.
			OnClientDisconnectedCallback = null;
		}

		#endregion Public Methods

		public virtual void OnReceive()
		{
		}
	}
}
