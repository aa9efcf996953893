using Alrelin.AppFramework.Net;
using System;
using System.Net.Sockets;

namespace Alrelin.BL.Net.SDK
{
	/*
	 * Класс для работы с сервером SDK со стороны клиента. 
	 * Содержит в себе логику работы и интерфейс для
	 * работы с клиентом
	 */
	public class SDKClient : NetClient
	{
		#region Public Methods

		/// <summary>
		/// Запускает все рабочие потоки.
		/// В том числе вызывает запуск потока прослушивания сервера
		/// </summary>
		public void Start()
		{
			// The listening thread is started here or at the end of a successful Connect. Call
			// this only after Connect has assigned the socket.
			_socket.StartThread();
		}
		public override void Stop()
		{
			base.Stop ();
			// Clearing the socket makes a second Start fail until Connect runs again.
			_socket = null;
		}
		public event EventHandler ServerConnectionLost;
		/// <summary>
		/// Метод, вызываемый событием потери соединения с сервером
		/// </summary>
		public override void OnConnectionLost(NetSocket sock, Exception ex)
		{
			// Stop already clears the socket, so the assignment below only repeats it.
			Stop ();
			_socket = null;
			if (ServerConnectionLost != null) {
				ServerConnectionLost(this, new EventArgs());
			}
		}
		public event EventHandler PacketParsed;

		#endregion

		#region Protected Methods

		/// <summary>
		/// Вызывается при получении сервером данных со стороны клиента
		/// </summary>
		/// <param name="socket">Socket соединения</param>
		/// <param name="pack">Распознанный пакет</param>
		protected override void OnPacketReceived(NetSocket socket, NetPacketBase pack)
		{
			SDKPacket packet = (SDKPacket)pack;
			switch (packet.Type)
			{
				// The first ConnectAck goes to the handshake check. Once the connection has
				// succeeded, later acks are passed to subscribers like any other packet.
				case SDKPacketType.ConnectAck:
					if (_successConnect) {
						if (PacketParsed != null) {
							PacketParsed(this, new SDKEventArgs(packet));
						}
					} else {
						// This call throws on a nonzero error code. The exception leaves
						// OnPacketReceived and reaches whoever is reading the ack.
						PacketParsedOnConnect (socket, pack);
					}
					break;

				case SDKPacketType.EventData:
				case SDKPacketType.Correction:
				case SDKPacketType.ChanelData:
					if (PacketParsed != null) {
						PacketParsed(this, new SDKEventArgs(packet));
					}
					break;
				default:
					break;
			}
		}


		#endregion

		#region overrides

		public override NetSocket CreateSocket(Socket sock)
		{
			return new SDKClientSocket(sock);
		}

		#endregion

		#region Private 
		/// <summary>
		/// S: [SDKPacket::eConnectAck] 
		/// вызывается из GUI для попытки подключения к серверу
		/// </summary>
		/// <param name="endPoint">IP сервера, к которому подключаемя</param>
		/// <param name="request">Параметры запроса на подключение</param>
		public void Connect(System.Net.IPEndPoint endPoint, SDKNetDataConnectionRequest request)
		{
			// Reset before the handshake so that a failed earlier attempt cannot make this one
			// look successful.
			_successConnect = false;
			SDKPacket packet = new SDKPacket (SDKPacketType.Connect);
			packet.SetConnectionRequest (request);
			try {
				base.Connect (endPoint);
				// The client holds exactly one connection, so the first socket is the one just
				// opened.
				_socket = (SDKClientSocket)Sockets [0];
				_socket.WritePacket (packet);
				// The ack is waited for synchronously, for at most WaitAckSec seconds, before the
				// listening thread starts. The handshake therefore finishes before background
				// reading begins.
				_socket.ReadPacket ((uint)SDKPacketType.ConnectAck, WaitAckSec);
				// If the ack never arrived or was rejected, the thread is not started.
				if (_successConnect) {
					_socket.StartThread ();
				} 

			} finally { 
				// The packet is released whether the handshake succeeded or threw.
				packet.Release ();
			}
		}
		/// <summary>
		/// Обработка пакета соединения с сервером. Проверяется пароль
		/// и успешна ли операция подключения
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="packet"></param>
		private void PacketParsedOnConnect(NetSocket socket, NetPacketBase packet)
		{
			uint packetType = packet.TypeInt;
			if (packetType == (uint)SDKPacketType.ConnectAck)
			{
				switch (((SDKPacket)packet).ConnectionAck.ConnectionErrorCode)
				{
					// Code 0 means success, 1 means a wrong password, and 2 means the server does
					// not support the protocol. Any other value is reported as an unknown error.
					case 0:
						_successConnect = true;
						break;
					case 1:
						throw new Exception("Не верный пароль подключения");
					case 2:
						throw new Exception("Сервер не поддерживает указанный клиентом протокол");
					default:
						throw new Exception("Возникла неизвестная ошибка подключения");
				}
			}
		}
		private SDKClientSocket _socket;
		private bool _successConnect;
		private int WaitAckSec = 10;
		#endregion
	}
}
