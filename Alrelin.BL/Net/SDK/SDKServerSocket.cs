/*
 * Server side of one SDK client connection. The constructor blocks to read the client's Connect
 * packet, checks its password and protocol, and answers with a ConnectAck. It starts the socket's
 * thread only after a valid Connect, and throws otherwise. The Connect request also sets
 * per-channel flag words and global options, which later decide which packets the AddMessage
 * overloads queue for this client and with which flags.
 */
using System;
using System.Net.Sockets;
using Alrelin.AppFramework.Net;
using Alrelin.BL.BD;
using static Alrelin.BL.BD.Registry;
using Mirivio.Extentions.Configuration.Implimentation;
using Mirivio.Extentions.Configuration;


namespace Alrelin.BL.Net.SDK
{
	class SDKServerSocket : NetSocket
	{
		#region Fields

		const int WaitAuthorisationTime = 10;

		private bool _successConnect;
		/// <summary>
		/// One flag word per channel, sized to the configured MaxChannelCount. It stays null until
		/// a successful Connect, and the checks below treat null as not configured.
		/// </summary>
		private int[] _channelsFlags;

		private int _globalOptions;
		private readonly IServerConfig _config;
		private readonly string _constConnectPsw;

		#endregion Fields

		#region Constructors

		public SDKServerSocket(Socket sock, string constPsw)
			: base(sock, "SDKServerSocket", true)
		{
			_config = ConfigManager.Instance.Current;

			_constConnectPsw = constPsw;

			//добавляем обработчики для данной сокет связи
			_successConnect = false;
			// The handlers are attached only around the single ReadPacket call, so later packets
			// no longer run the Connect logic. A broken connection during this window rethrows
			// from its handler.
			PacketParsed += SDKSocket_PacketParsed;
			NetSocketConnectBroken += ServerSocketDA_NetSocketConnectBroken;
			//ждём пока не установят с нами соединение
			ReadPacket(300, WaitAuthorisationTime);
			//удаляем обработчики
			PacketParsed -= SDKSocket_PacketParsed;
			NetSocketConnectBroken -= ServerSocketDA_NetSocketConnectBroken;


			// Reached when no Connect with a matching password and protocol was handled during the
			// wait; the thread is then never started.
			if (!_successConnect)
			{
				throw new Exception();
			}

			//если дошли до этого места, то мокет нормально подключен
			StartThread();
		}

		/// <summary>
		/// A null constant password makes each Connect check use the password from
		/// DCRServerOptions.SDK.
		/// </summary>
		public SDKServerSocket(Socket sock)
			: this(sock, null)
		{}

		#endregion Constructors

		#region Methods

		void SDKSocket_PacketParsed(NetSocket socket, NetPacketBase pack)
		{
			var packet = (SDKPacket)pack;

			// Packets of other types are ignored during the handshake.
			if (packet.Type == SDKPacketType.Connect)
			{
				//получили пакет с запросом на установку соединения
				string psw;
				if (_constConnectPsw == null)
					psw = DCRServerOptions.SDK.GetPassword();
				else
					psw = _constConnectPsw;

				var protocol = SDKPacket.ProtocolNumber;

				SDKConnectionErrorCode connectionErrorCode;
				// The password is checked before the protocol, so a client wrong on both gets
				// WrongPsw.
				if (packet.ConnectionRequest.Psw != psw)
					connectionErrorCode = SDKConnectionErrorCode.WrongPsw;
				else if (packet.ConnectionRequest.Protocol != protocol)
					connectionErrorCode = SDKConnectionErrorCode.WrongProtocol;
				else
				{
					connectionErrorCode = SDKConnectionErrorCode.Success;
					_successConnect = true;
				}


				//отвечаем на запрос о установке соединения
				var answerPacket = new SDKPacket(SDKPacketType.ConnectAck);
				var answ = new SDKNetDataConnectionAck();
				answ.ServerProtocol = protocol;
				answ.ConnectionErrorCode = (int)connectionErrorCode;
				answerPacket.SetConnectionAck(answ);

				// The answer is sent for every Connect, failed or not, so the client receives the
				// error code.
				socket.WritePacket(answerPacket);

				answerPacket.Release();//мы его больше не используем

				// Only the first four channels can take flags from the request. With
				// MaxChannelCount 6, channels 4 and 5 stay 0; with 2, only Options1Flags and
				// Options2Flags are used.
				if (_successConnect)
				{

					//устанавливаем настройки для данного сокета
					_channelsFlags = new int[_config.MaxChannelCount];
					if (_channelsFlags.Length > 0) _channelsFlags[0] = packet.ConnectionRequest.Options1Flags;
					if (_channelsFlags.Length > 1) _channelsFlags[1] = packet.ConnectionRequest.Options2Flags;
					if (_channelsFlags.Length > 2) _channelsFlags[2] = packet.ConnectionRequest.Options3Flags;
					if (_channelsFlags.Length > 3) _channelsFlags[3] = packet.ConnectionRequest.Options4Flags;

					_globalOptions = packet.ConnectionRequest.GlobalConnectionOptions;
				}
			}
		}

		void ServerSocketDA_NetSocketConnectBroken(NetSocket sender, Exception ex)
		{
			throw ex;
		}

		/// <summary>
		/// Flag 0 of a channel's word enables that channel. Flag 3 drops EventData packets whose
		/// car was not added to the database.
		/// </summary>
		bool CheckPacketNeeded(int index, SDKPacket packet)
		{
			if (_channelsFlags == null || index < 0 || index >= _channelsFlags.Length)
				return false;//сокет почему-то не настроен

			if (!SDKNetDataBase.IsFlagRaised(_channelsFlags[index], 0))
				return false;  //нам к сожалению пакеты от этого канала не нужны

			if (packet.Type == SDKPacketType.EventData &&
				!packet.EventData.IsCarWasAddedToDatabase() &&
				SDKNetDataBase.IsFlagRaised(_channelsFlags[index], 3))
				return false; //пакет не содержит информации о авто и при этом сокет не обрабатывает такие пакеты


			return true;//пакет нужен
		}

		public bool IsNeedSendLastMessages(int channelIndex)
		{
			if (_channelsFlags == null || channelIndex < 0 || channelIndex >= _channelsFlags.Length)
				return false;//сокет почему-то не настроен

			// Flag 4 of the channel's word decides whether last messages are sent.
			return SDKNetDataBase.IsFlagRaised(_channelsFlags[channelIndex], 4);
		}

		#endregion Methods

		#region Public Methods

		/// <summary>
		/// EventData is queued with its channel's flag word, Correction is dropped unless global
		/// flag 0 is set, and other types go with flags 0. This overload does not consult
		/// CheckPacketNeeded.
		/// </summary>
		public override void AddMessage(NetPacketDisposable packet)
		{
			int flags = 0;

			SDKPacket sdkPack = (SDKPacket)packet;
			if (sdkPack.Type == SDKPacketType.EventData)
			{
				int index = sdkPack.EventData.ChannelIndex;
				flags = _channelsFlags[index];
			}
			else if (sdkPack.Type == SDKPacketType.Correction && 
				!SDKNetDataBase.IsFlagRaised(_globalOptions, 0)) //Поддержка коррекции
				return;

			base.AddMessage(packet, flags);
		}

		/// <summary>
		/// Queues only the packets CheckPacketNeeded accepts, tagged with that channel's flag word.
		/// </summary>
		public void AddMessage(int channelIndex, NetPacketDisposable packet)
		{
			if (CheckPacketNeeded(channelIndex, (SDKPacket)packet))
			{
				base.AddMessage(packet, _channelsFlags[channelIndex]);
			}
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Every incoming packet is read as an SDKPacket, whatever the type argument.
		/// </summary>
		protected override NetPacketDisposable ProcessRead(System.IO.BinaryReader reader, uint type)
		{
			return new SDKPacket(reader);
		}

		#endregion Protected Methods
	}
}
