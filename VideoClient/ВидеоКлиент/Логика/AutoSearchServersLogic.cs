/*
 * Runs server discovery over UDP. The UDP client is created lazily on first access to UdpClient,
 * handed to the TCP client list, and its packets are turned into ServerDescription entries for the
 * server manager. SendHelloMessage calls Hello and then raises SearchServers. DeleteFoundedServers
 * drops found but unconnected servers and raises DeleteServers. Dispose detaches the client from
 * the list and from the packet callback.
 */
using System;
using ВидеоКлиент.Imp;
using vi;
using Connections;
using Clients;
using Domination.Net;
using System.Collections.Concurrent;

namespace ВидеоКлиент.Логика
{
	public class AutoSearchServersLogic : IAutoSearchServersCommands
	{
		#region IAutoSearchServersCommands members
		public event Action SearchServers;
        public event Action DeleteServers;
        public IUDPClient UdpClient { get { return udpClient.Value; } }

		public AutoSearchServersLogic(ДиспетчерСерверов диспетчерСерверов, TProject рабочийПроект, Action<Host, bool> общиеДействияПриВыключенииУдаленииСерверов, ILogSystem logSystem, TTCPClientList clientList, Func<bool> isAnonimous, TServerList serverList)
		{
			this.диспетчерСерверов = диспетчерСерверов;
			this.рабочийПроект = рабочийПроект;
			this.общиеДействияПриВыключенииУдаленииСерверов = общиеДействияПриВыключенииУдаленииСерверов;
			// Creation is deferred until UdpClient is first read, which is also when clientList
			// receives the client.
			this.udpClient = new Lazy<IUDPClient>(CreateUdp);
			this.logSystem = logSystem;
			this.clientList = clientList;
			this.isAnonimous = isAnonimous;
			this.serverList = serverList;
		}

		private IUDPClient CreateUdp()
		{
			try
			{
				TUDPClient udp = TUDPClient.create(logSystem);

				clientList.UDPClient = udp;

				udp.OnPacketReadCallback += new TUDPClient.OnPacketCallback(UdpPacketRecieved);
				return udp;
			}
			catch (Exception ex)
			{
				logSystem.logException(ex, "Инициализация UDP-протокола");

				string sMessage = "Ошибка при инициализации UDP-протокола: " + ex.Message + " Механизм поиска и конфигурации серверов отключён.";

				logSystem.log_добавитьСобытие(new Событие(sMessage, ТипСобытияEnum.Ошибка));

				// On failure the field gets a fresh Lazy, so the next read of UdpClient retries
				// creation. The stub is returned only to the current caller.
				this.udpClient = new Lazy<IUDPClient>(CreateUdp);

				return new UDPClientStub();
			}
		}
		/// <summary>
		/// Packets are ignored in anonymous mode. If the manager reports that connections for this
		/// inn need checking, the server list is resumed first. A packet whose ip and port don't
		/// form an address goes no further.
		/// </summary>
		private void UdpPacketRecieved(string inn, string ip, int port, string title, Int32? webport)
		{
			if (isAnonimous())
				return;

			if (диспетчерСерверов.нужноПроверитьПодключенияСерверов(inn))
				serverList.Resume();

			IPAddress address;
			if (IPAddress.TryCreateFrom(ip, port, out address))
				диспетчерСерверов.полученUDPпакет(new ServerDescription(address, inn, title, webport));
		}

		public void DeleteFoundedServers()
		{
			foreach (IНайденныйСервер p in диспетчерСерверов.Найденные)
			{
				NetAddress server = p.Host;

				диспетчерСерверов.удалитьНеподключённый(p);

				// The server leaves the project only when no connecting or connected entry with
				// the same address remains after the unconnected one is deleted.
				if (диспетчерСерверов.найти(server, СостоянияСерверов.Подключаемый | СостоянияСерверов.Подключённый) == null)
				{
					общиеДействияПриВыключенииУдаленииСерверов(server, true);
					рабочийПроект.RemoveServer(server);
				}
			}

			if (DeleteServers != null)
				DeleteServers.Invoke();
		}

		/// <summary>
		/// Hello failures are logged, not thrown, and SearchServers is raised in either case.
		/// </summary>
		public void SendHelloMessage()
		{
			try
			{
				UdpClient.Hello();
			}
			catch (Exception ex)
			{
				string sErrorMessage = "Ошибка при попытке выполнить поиск серверов : " + ex.Message;

				logSystem.log_добавитьСобытие(new Событие(sErrorMessage, ТипСобытияEnum.Ошибка));
			}

			if (SearchServers != null)
				SearchServers();
		}
		#endregion

		public void Dispose()
		{
			// The disposed flag makes repeated calls return at once.
			if (disposed)
				return;

			disposed = true;

			clientList.UDPClient = null;
			UdpClient.OnPacketReadCallback -= new TUDPClient.OnPacketCallback(UdpPacketRecieved);
			((IDisposable)UdpClient).Dispose();

			if(udpClient.IsValueCreated)
				((IDisposable)udpClient.Value).Dispose();
		}

		#region private
		ДиспетчерСерверов диспетчерСерверов;
		TProject рабочийПроект;
		Action<Host, bool> общиеДействияПриВыключенииУдаленииСерверов;
		Lazy<IUDPClient> udpClient;
		ILogSystem logSystem;
		TTCPClientList clientList;
		Func<bool> isAnonimous;
		TServerList serverList;
		Boolean disposed;
		#endregion
	}
}
