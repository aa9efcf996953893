/*
 * Base for server-side connections: each packet read is routed by type, with a command whose first
 * byte is 7 taken as a login and any other command or player command passed to the subclass hooks
 * only once a login has set Security. A login asks the server model for a security object, lets
 * the subclass accept or refuse it, and replies with the granted level.
 */
namespace Clients
{
	using System;
	using System.Net.Sockets;
	using System.Text;

	using commonUtils;
	using vi;

	using Buffers;
	using D = Decoders;
	using packetParser;

	public abstract class ServerClientBase : Connections.TTCPClient
	{
		public delegate void OnDisconnectCallback(ServerClientBase client);

		/// <summary>
		/// Level granted by command_login when the subclass accepts the security object; a refused
		/// or failed login leaves UserLevel at 0.
		/// </summary>
		protected const int minAccessLevel = 10;

		private ISecurity security;
		public ISecurity Security
		{
			get
			{
				return security;
			}
		}

		protected string loggedUser;

		protected ILogSystem logSystem;

		protected IServerModel serverModel;
		public IServerModel ServerModel
		{
			set
			{
				serverModel = value;
			}
		}

		public event OnDisconnectCallback OnClientDisconnectedCallback;

		public ServerClientBase( Socket sock, int port, ILogSystem logSystem ) : base( sock, port )
		{
			this.logSystem = logSystem;

			loggedUser = String.Empty;

			UserLevel = 0;
		}

		public abstract void Dispose();

		public override D.DecodeStatistic GetDecodeStatistic(int camIndex)
		{
			return D.DecodeStatistic.Empty;
		}

		protected static readonly char[] delimiter = new char[] { '=', ' ', '"', ',', '\0' };

		/// <summary>
		/// Yields 120 unless the feature flag is on and Security.NVR.Play is true, in which case it
		/// yields 1.
		/// </summary>
		protected int serverModel_AccessPlay
		{
			get
			{
				return (
					!HaspProtection.NVRStoragesFeaturesEnabled || !Security.NVR.Play
				) ? 120 : 1;
			}
		}

		public override bool IsDecodeBuffersSharedBetweenChanels
		{
			get
			{
				return false;
			}
		}

		public override void OnDisconnected(string errorMessage)
		{
			if (OnClientDisconnectedCallback != null)
			{
				OnClientDisconnectedCallback( this );
			}
		}

		public override void OnAcceptFailed()
		{
		}

		/// <summary>
		/// OutBuffer is captured for the whole dispatch and released at the end. Packets of other
		/// types, and non-login commands before any login, are dropped silently.
		/// </summary>
		public override void OnPacketRead()
		{
			TBuffer buffer = OutBuffer;
			buffer.Capture( "TServerClient.OnPacketRead()" );

			switch (buffer.PacketType)
			{
				case EPacketType.ptCommand:
				{
					if (buffer.buffer[0] == 7)
					{
						command_login( buffer );
					}
					else if (Security != null)
					{
						processCommand( buffer );
					}
				} break;

				case EPacketType.ptPlayerCommand:
				{
					if (Security != null)
					{
						processPlayerCommand( buffer );
					}
				} break;
			}

			buffer.Release( "TServerClient.OnPacketRead()" );
		}

		protected virtual void processCommand(TBuffer buffer)
		{
		}

		protected virtual void processPlayerCommand(TBuffer buffer)
		{
		}

		/// <summary>
		/// ServerModel must be set before a login packet arrives. The text after the first byte is
		/// split on '=', so `"admin"="pw"` gives login admin and password pw. Fewer than two parts
		/// leaves the state untouched. Security is replaced even when the check fails, so later
		/// commands are gated on Security not being null rather than on UserLevel.
		/// </summary>
		protected void command_login(TBuffer buffer)
		{
			var args = DominationEncoding.GetString( buffer.buffer, 1, buffer.DataSize ).Split( new[] { '=' } );
			if (args.Length < 2)
			{
				return;
			}
			var login = args[0].Trim('"');
			var password = args[1].Trim('"');
			security = serverModel.getSecurity( login, password );

			UserLevel = (security != null && checkServerSecurity( security )) ? ServerClientBase.minAccessLevel : 0;
			loggedUser = login;
			SendStringPacket( EPacketType.ptEvent, "signal login=" + UserLevel, 0 );
		}

		protected abstract bool checkServerSecurity(ISecurity security);
	}
}
