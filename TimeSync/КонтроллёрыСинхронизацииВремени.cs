using System;
using vi;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ILoginManager = ВидеоКлиент.Логика.ILoginManager;

namespace TimeSync
{
	/// <summary>
	/// Sets each server's clock on its own: a server whose clock sync is switched on gets this
	/// computer's time through its connection.
	/// </summary>
	public class КонтроллёрИндивидуальнойСинхронизацииВремени : IКонтроллёрСинхронизацииВремени
	{
		private readonly ILogSystem logSystem;

		public КонтроллёрИндивидуальнойСинхронизацииВремени(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
		}

		public void синхронизация(Сервер сервер)
		{
			if (!сервер.ВключенаСинхронизацияВремени)
				return;
			var сейчас = DateTime.Now;
			сервер.изменитьНастройку("time", Utils.TimeConverter.time2timeIndex(сейчас));
			logSystem.log_добавитьСобытие(new Событие(string.Format("Время сервера {0} установлено: {1:dd.MM.yyyy HH:mm:ss}", сервер, сейчас), ТипСобытияEnum.Информация));
		}
	}

	/// <summary>
	/// Sets the clocks of all the servers of the network at once: this computer's time goes out
	/// over UDP with the login of the user, whenever a server's clock sync is switched on.
	/// </summary>
	public class КонтроллёрГрупповойСинхронизацииВремени : IКонтроллёрСинхронизацииВремени
	{
		private readonly ILogSystem logSystem;
		private readonly ILoginManager loginManager;
		private readonly Clients.IUDPClient udpClient;

		public КонтроллёрГрупповойСинхронизацииВремени(ILogSystem logSystem, ILoginManager loginManager, Clients.IUDPClient udpClient)
		{
			this.logSystem = logSystem;
			this.loginManager = loginManager;
			this.udpClient = udpClient;
		}

		public void синхронизация(Сервер сервер)
		{
			if (!сервер.ВключенаСинхронизацияВремени || udpClient == null)
				return;
			var сейчас = DateTime.Now;
			udpClient.TimeCfg(loginManager.Name, loginManager.Password, Utils.TimeConverter.time2timeIndex(сейчас));
			logSystem.log_добавитьСобытие(new Событие(string.Format("Время серверов сети установлено: {0:dd.MM.yyyy HH:mm:ss}", сейчас), ТипСобытияEnum.Информация));
		}
	}
}
