using System;
using System.Net.Sockets;
using System.Net;
using Alrelin.AppFramework;
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Net;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;


namespace Alrelin.BL.Net.SDK
{
	/// <summary>
	/// Обертка над NetServer для SDK
	/// </summary>
	public class SDKServer : NetServer
	{
		#region constructors

		/// <summary>
		/// Конструктор для сервера SDK
		/// </summary>
		/// <param name="endPoint">Конечная точка</param>
		public SDKServer(IPEndPoint endPoint)
			: this(endPoint, null)
		{
			_config = Mirivio.Extentions.Configuration.Implimentation
				.ConfigManager.Instance.Current;
		}

		/// <summary>
		/// Конструктор для сервера SDK
		/// </summary>
		/// <param name="endPoint">Конечная точка</param>
		/// <param name="psw">Пароль тестового режима. Указывает о том, что сервер необходим для
		/// тестовой передачи данных(в частности отсылать предопределенные
		/// имена каналов вместо запросов).</param>
		public SDKServer(IPEndPoint endPoint, string psw)
			: base(endPoint)
		{
			_sdkTestPsw = psw;
			_config = Mirivio.Extentions.Configuration.Implimentation
				.ConfigManager.Instance.Current;
		}

		#endregion

		protected override NetSocket CreateSocket(Socket sock)
		{
			SDKServerSocket sdkSock;
			try {
				// Last events and channel descriptions are queued on the socket before it is
				// returned. The client receives them before any broadcast.
				sdkSock = new SDKServerSocket (sock, _sdkTestPsw);
				//Send last MESSAGES for the channel
				SendLastMessages (sdkSock);
				SendChannelDescription (sdkSock);
			}
			catch(Exception) {
				//если что-то пошло не так - вылетаем
				//в хэндлер и закрываем сокет
				return null;
			}
			return sdkSock;
		}

		public void AddMessage(CarDescription car, bool finalDetection)
		{
			SDKPacket packet = new SDKPacket(SDKPacketType.EventData);
			packet.SetCar(car, finalDetection);
			// Options are not given here. Each socket's write decides which images it sends.
			SendToAll(packet);
			// The packet is released right after SendToAll, so the base class must finish any use
			// of it by then.
			packet.Release();
		}

		public void AddMessage(UInt64 id, string carNo, int direction)
		{
			SDKPacket packet = new SDKPacket(SDKPacketType.Correction);
			packet.SetCorrectionData(id, carNo, direction);
			SendToAll(packet);
			packet.Release();
		}

		private ChannelDescription[] GetEmptyChannels()
		{
			// These placeholder channels use the same address and port for every index, with a
			// name built from the index and options 0.
			ChannelDescription[] result = 
				new ChannelDescription[_config.MaxChannelCount];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new ChannelDescription(
					"10.0.0.1", (UInt16)7000, i,
					"channel " + i, 0);
			}
			return result;
		}

		private void SendChannelDescription(NetSocket socket)
		{
			SDKPacket packet = new SDKPacket(SDKPacketType.ChanelData);
			ChannelDescription[] dsc;
			// In test mode, meaning a test password was given, the database is never queried.
			if(_sdkTestPsw == null)
			{
				try {
					dsc = ChannelsRequester.GetChannels(_config.ApplicationKey);
				}
				catch {
					/*
					 * Если не смогли подключиться к БД,
					 * отсылаем пустые описания каналов
					 */
					dsc = GetEmptyChannels();
				}
			}
			else
			{
				dsc = GetEmptyChannels ();
			}
			packet.SetChannels(dsc);
			socket.AddMessage(packet);
			packet.Release();
		}

		protected override void OnPacketReceived(NetSocket socket, NetPacketBase packet)
		{
			// The only client request the server handles is a new channel description request.
			// Other packet types are ignored.
			SDKPacketType pType = ((SDKPacket)packet).Type;
			if(pType == SDKPacketType.DescribeChannelsRequest)
			{
				SendChannelDescription(socket);
			}
		}
			
		/// <summary>
		/// send last messages for the channel
		/// </summary>
		private void SendLastMessages(SDKServerSocket sock)
		{
			for (int i = 0; i < _config.MaxChannelCount; i++)
			{
				// Only channels for which this socket needs last events receive one.
				if (sock.IsNeedSendLastMessages(i))
				{
					CarDescription dsc = LastCarsHelper.Instance.GetLastCar(i);
					if(!dsc.IsEmpty)
					{
						try
						{
							SDKPacket packet = new SDKPacket(SDKPacketType.EventData);
							packet.SetCar(dsc, dsc.IsAddedToDatabase);
							sock.AddMessage(packet);
							packet.Release();
						}
						finally
						{
							// The last-car description is released whether or not the packet was
							// built.
							dsc.Release();
						}
					}
				}
			}
		}
		public void SendSDKTestMessage(EventArgIfaceSDK ev)
		{
			SDKPacket packet = new SDKPacket(SDKPacketType.EventData);
			packet.SetCar(ev);
			SendToAll(packet);
			packet.Release();
		}
		private readonly string _sdkTestPsw;
		private Mirivio.Extentions.Configuration.IServerConfig _config;
	}
}
