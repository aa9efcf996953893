/*
 * Keeps a client's servers in four lists by state (unconnected, found from UDP descriptions,
 * connecting and connected) and moves each server between them as it is connected, disconnected or
 * removed. When a server changes state, its tree display is handed from the old object to the new
 * one. UDP descriptions enter through полученUDPпакет or AddTunneledServerInfo and pass through
 * Process, which creates or updates found servers. If a server at that address is still
 * connecting, Process parks the description instead and replays it once the connection completes
 * or is abandoned. Server events move servers between the connecting and connected lists, and
 * state changes are reported through ИзменилосьСостояниеСервера. List access happens under
 * SyncRoot, while managers attached with Join sit under a separate reader-writer lock and are
 * merged into queries, lookups, Reset and forwarded events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domination.Net;
using vi;
using commonUtils;
using Action = System.Action;
using Exception = System.Exception;

namespace ВидеоКлиент.Imp
{
	public class ДиспетчерСерверов : IServersManager
	{
		/// <summary>
		/// Guards the four server lists and the parked descriptions; the private найти… helpers and
		/// the parking helpers take no lock themselves, so callers must already hold it.
		/// </summary>
		public readonly NamedObject SyncRoot = new NamedObject("ДиспетчерСерверов.SyncRoot");
		public delegate void ИзменилосьСостояниеСервераHandler(IНеподключённыйСервер сервер, СостоянияСерверов состояние, ДействиеССервером действие);
		public event ИзменилосьСостояниеСервераHandler ИзменилосьСостояниеСервера;
		private IФабрикаСерверов фабрикаСерверов;
		private readonly IФабрикаОтображений presentersManager;
		/// <summary>
		/// Servers added by address alone, with no description behind them.
		/// </summary>
		private readonly List<IНеподключённыйСервер> неподключённыеСервера = new List<IНеподключённыйСервер>();
		/// <summary>
		/// Servers built from a description; besides host, they are matched by INN.
		/// </summary>
		private readonly List<IНайденныйСервер> найденныеСервера = new List<IНайденныйСервер>();
		/// <summary>
		/// Servers with a connection attempt under way; while here they are subscribed to Подключён
		/// and ОшибкаПриПопыткеПодключения.
		/// </summary>
		private readonly List<IСерверВДиспетчере> подключаемыеСервера = new List<IСерверВДиспетчере>();
		/// <summary>
		/// Connected servers; while here they are subscribed to Отключён and ПлеерПодключён
		/// instead.
		/// </summary>
		private readonly List<IСерверВДиспетчере> подключённыеСервера = new List<IСерверВДиспетчере>();
		/// <summary>
		/// Descriptions held back while a server at their address is connecting, at most one per
		/// INN.
		/// </summary>
		private readonly List<ServerDescription> отложенныеUDPпакеты = new List<ServerDescription>();

		private readonly List<IServersManager> joinedManagers = new List<IServersManager>();
		/// <summary>
		/// A separate lock from SyncRoot; the getters take the two locks one after the other, never
		/// nested.
		/// </summary>
		private readonly NamedReaderWriterLock joinedManagers_SyncRoot = new NamedReaderWriterLock("ДиспетчерСерверов.joinedManagers_SyncRoot", false);

		public event Action<IСерверВДиспетчере> ПодключениеСервера;
		public event Action<IСерверВДиспетчере> ОтключениеСервера;
		public event Action<IНеподключённыйСервер> УдалениеСервера;

		private void OnИзменилосьСостояниеСервера(IНеподключённыйСервер сервер, СостоянияСерверов состояние, ДействиеССервером действие)
		{
			// Reading the delegate into a local once means an unsubscribe on another thread cannot
			// null it between the check and the call.
			var ch = ИзменилосьСостояниеСервера;
			ch?.Invoke(сервер, состояние, действие);
		}

		/// <summary>
		/// The local list is copied under SyncRoot and joined managers are appended afterwards, so
		/// the caller gets a fresh list it can enumerate without holding either lock.
		/// </summary>
		public ICollection<IНеподключённыйСервер> Неподключённые
		{
			get
			{
				List<IНеподключённыйСервер> result;
				using (TimedLock.Lock(SyncRoot))
					result = неподключённыеСервера.ToList();
				using (ReadLock.Lock(joinedManagers_SyncRoot))
					result.AddRange(joinedManagers.SelectMany(m => m.Неподключённые));
				return result;
			}
		}

		public ICollection<IНайденныйСервер> Найденные
		{
			get
			{
				List<IНайденныйСервер> result;
				using (TimedLock.Lock(SyncRoot))
					result = найденныеСервера.ToList();
				using (ReadLock.Lock(joinedManagers_SyncRoot))
					result.AddRange(joinedManagers.SelectMany(m => m.Найденные));
				return result;
			}
		}

		public ICollection<IСерверВДиспетчере> Подключаемые
		{
			get
			{
				List<IСерверВДиспетчере> result;
				using (TimedLock.Lock(SyncRoot))
					result = подключаемыеСервера.ToList();
				using (ReadLock.Lock(joinedManagers_SyncRoot))
					result.AddRange(joinedManagers.SelectMany(m => m.Подключаемые));
				return result;
			}
		}

		public ICollection<IСерверВДиспетчере> Подключённые
		{
			get
			{
				List<IСерверВДиспетчере> result;
				using (TimedLock.Lock(SyncRoot))
					result = подключённыеСервера.ToList();
				using (ReadLock.Lock(joinedManagers_SyncRoot))
					result.AddRange(joinedManagers.SelectMany(m => m.Подключённые));
				return result;
			}
		}

		/// <summary>
		/// Connected servers come first, then connecting ones, then whatever each joined manager
		/// reports.
		/// </summary>
		IEnumerable<IСерверВДиспетчере> IServersManager.Servers
		{
			get
			{
				List<IСерверВДиспетчере> result;
				using (TimedLock.Lock(SyncRoot))
					result = подключённыеСервера.Concat(подключаемыеСервера).ToList();
				using (ReadLock.Lock(joinedManagers_SyncRoot))
					result.AddRange(joinedManagers.SelectMany(m => m.Servers));
				return result;
			}
		}

		public ДиспетчерСерверов(IФабрикаСерверов фабрикаСерверов, IФабрикаОтображений presentersManager)
		{
			this.фабрикаСерверов = фабрикаСерверов;
			this.presentersManager = presentersManager;
		}

		/// <summary>
		/// Subscribes forwarders so that events raised by the joined manager are re-raised as this
		/// manager's own. The lambda given to the wrapper undoes both the subscription and the list
		/// entry. Joining the same manager twice adds it twice, and one undo removes only one entry
		/// and one subscription of each handler.
		/// </summary>
		public IDisposable Join(IServersManager serversManager)
		{
			using (WriteLock.Lock(joinedManagers_SyncRoot))
				joinedManagers.Add(serversManager);

			serversManager.ПодключениеСервера += ServersManagerOnПодключениеСервера;
			serversManager.ОтключениеСервера += ServersManagerOnОтключениеСервера;
			serversManager.УдалениеСервера += ServersManagerOnУдалениеСервера;

			return new DisposableWrapper<IServersManager>(serversManager, m =>
			{
				using (WriteLock.Lock(joinedManagers_SyncRoot))
				{
					serversManager.ПодключениеСервера -= ServersManagerOnПодключениеСервера;
					serversManager.ОтключениеСервера -= ServersManagerOnОтключениеСервера;
					serversManager.УдалениеСервера -= ServersManagerOnУдалениеСервера;

					joinedManagers.Remove(m);
				}
			});
		}

		private void ServersManagerOnУдалениеСервера(IНеподключённыйСервер server)
		{
			УдалениеСервера?.Invoke(server);
		}

		private void ServersManagerOnОтключениеСервера(IСерверВДиспетчере server)
		{
			ОтключениеСервера?.Invoke(server);
		}

		private void ServersManagerOnПодключениеСервера(IСерверВДиспетчере server)
		{
			ПодключениеСервера?.Invoke(server);
		}

		private IНеподключённыйСервер найтиНеподключённыйСервер(NetAddress host)
		{
			// The first match in list order wins; the caller holds SyncRoot.
			return неподключённыеСервера.FirstOrDefault(сервер => (Host) сервер.Host == (Host) host);
		}

		private IНайденныйСервер найтиНайденныйСервер(NetAddress host, string inn)
		{
			foreach (var сервер in найденныеСервера)
			{
				// A null host or null inn acts as a wildcard, so Process can call this with (null,
				// inn) to match by INN alone; with both null the first found server is returned.
				if (((Host) host == null || (Host) host == (Host) сервер.Host)
				    && (inn == null || inn == сервер.INN))
					return сервер;
			}
			return null;
		}

		private IСерверВДиспетчере найтиПодключаемыйСервер(NetAddress host)
		{
			foreach (var сервер in подключаемыеСервера)
			{
				if ((Host) host == (Host) сервер.Host)
					return сервер;
			}
			return null;
		}

		private IСерверВДиспетчере найтиПодключённыйСервер(NetAddress host, string inn)
		{
			foreach (var сервер in подключённыеСервера)
			{
				if (((Host) host == null || (Host) host == (Host) сервер.Host)
				    && (inn == null || inn == сервер.INN))
					return сервер;
			}
			return null;
		}

		/// <summary>
		/// Maps a registration address to the connect address of the connected server registered
		/// there. Each connected server is cast to Сервер, and an address with no match is returned
		/// unchanged.
		/// </summary>
		public NetAddress HostRegToHostConnect(IPAddress host)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var сервер0 in подключённыеСервера)
				{
					var сервер = (Сервер)сервер0;
					if (Equals(сервер.IP_reg, host.Address) && сервер.Порт_reg == host.Port)
						return сервер.Host;
				}
			}
			return host;
		}

		/// <summary>
		/// The reverse mapping: a connected server's connect address becomes a new IPAddress built
		/// from its registration IP and port; unmatched addresses come back unchanged.
		/// </summary>
		public NetAddress HostConnectToHostReg(NetAddress host)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var сервер0 in подключённыеСервера)
				{
					if ((Host) host == (Host) сервер0.Host)
					{
						var сервер = (Сервер) сервер0;
						return new IPAddress(сервер.IP_reg, сервер.Порт_reg);
					}
				}
			}
			return host;
		}

		public IНеподключённыйСервер Find(NetAddress host, СостоянияСерверов маскаПоиска)
		{
			return найти(host, маскаПоиска);
		}

		/// <summary>
		/// Lists are checked in the fixed order connected, connecting, found, unconnected, and only
		/// those whose bit is set in the mask are checked. The first hit is returned. For example,
		/// a host that is both unconnected and found, searched with Все, yields the found entry.
		/// </summary>
		public IНеподключённыйСервер найти(NetAddress host, СостоянияСерверов маскаПоиска)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				IНеподключённыйСервер result = null;

				if ((маскаПоиска & СостоянияСерверов.Подключённый) != 0)
				{
					result = найтиПодключённыйСервер(host, null);
					if (result != null)
						return result;
				}

				if ((маскаПоиска & СостоянияСерверов.Подключаемый) != 0)
				{
					result = найтиПодключаемыйСервер(host);
					if (result != null)
						return result;
				}

				if ((маскаПоиска & СостоянияСерверов.Найденный) != 0)
				{
					result = найтиНайденныйСервер(host, null);
					if (result != null)
						return result;
				}

				if ((маскаПоиска & СостоянияСерверов.Неподключённый) != 0)
				{
					result = найтиНеподключённыйСервер(host);
					if (result != null)
						return result;
				}
			}
			// Joined managers are asked only after SyncRoot is released. Because Select is lazy,
			// managers after the first one that answers are never queried.
			using (ReadLock.Lock(joinedManagers_SyncRoot))
			{
				foreach (var srv in joinedManagers.Select(m => m.Find(host, маскаПоиска)).Where(srv => srv != null))
					return srv;
			}

			return null;
		}

		public void Reset()
		{
			// Handlers are detached before the lists are cleared; otherwise a late Подключён or
			// Отключён from a dropped server would add it back into the emptied lists.
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var сервер in подключаемыеСервера)
				{
					сервер.Подключён -= сервер_Подключён;
					сервер.ОшибкаПриПопыткеПодключения -= сервер_ОшибкаПриПопыткеПодключения;
				}

				foreach (var сервер in подключённыеСервера)
				{
					сервер.Отключён -= сервер_Отключён;
					сервер.ПлеерПодключён -= сервер_ПлеерПодключён;
				}

				отложенныеUDPпакеты.Clear();
				подключаемыеСервера.Clear();
				подключённыеСервера.Clear();
				неподключённыеСервера.Clear();
				найденныеСервера.Clear();
			}

			using (ReadLock.Lock(joinedManagers_SyncRoot))
			{
				foreach (var m in joinedManagers)
					m.Reset();
			}
		}

		/// <summary>
		/// Создаёт неподключённый сервер.
		/// </summary>
		/// <param name="host">Адрес сервера.</param>
		/// <returns>Созданный неподключённый сервер.</returns>
		public IНеподключённыйСервер создатьНеподключённыйСервер(NetAddress host)
		{
			// The host is checked against all four local lists, and a match in any of them throws;
			// joined managers are not consulted here.
			using (TimedLock.Lock(SyncRoot))
			{
				var result = найтиНеподключённыйСервер(host);
				if (result == null)
				{
					result = найтиНайденныйСервер(host, null);
					if (result == null)
					{
						result = найтиПодключаемыйСервер(host);
						if (result == null)
							result = найтиПодключённыйСервер(host, null);
					}
				}
				if (result != null)
					throw new Exception("Сервер с адресом \"" + host + "\" уже существует.");

				return создатьНеподключённыйСерверБезПроверок(host);
			}
		}

		/// <summary>
		/// Lock-free creation, called with SyncRoot held. For a GatewayInfo, the gateway's own
		/// server is looked up in any state, or else created recursively as an unconnected server.
		/// The tunneled server is then built on top of it, so a new gateway raises its own Создание
		/// event before the tunneled one does.
		/// </summary>
		private IНеподключённыйСервер создатьНеподключённыйСерверБезПроверок(NetAddress host)
		{
			IНеподключённыйСервер result;
			var gInfo = host as GatewayInfo;
			if (gInfo != null)
			{
				var gServer = найти(gInfo.NetAddress, СостоянияСерверов.Все)
					?? создатьНеподключённыйСерверБезПроверок(gInfo.NetAddress);
				result = фабрикаСерверов.CreateTunneledServer(gServer, new TunneledServerDescription(gInfo, null));
			}
			else
				result = фабрикаСерверов.создатьНеподключённыйСервер(host);

			// The display exists before the server is listed and announced, so handlers of the
			// event see a server that already has one.
			создатьОтображение(result);

			неподключённыеСервера.Add(result);
			OnИзменилосьСостояниеСервера(result, СостоянияСерверов.Неподключённый, ДействиеССервером.Создание);

			return result;
		}

		/// <summary>
		/// Уничтожает неподключённый сервер.
		/// </summary>
		/// <param name="сервер">Удаляемый сервер.</param>
		public void удалитьНеподключённый(IНеподключённыйСервер сервер)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				неподключённыеСервера.Remove(сервер);

				// A found server may also be an IНеподключённыйСервер handed in here, so it is
				// removed from the found list as well.
				var нс = сервер as IНайденныйСервер;
				if (нс != null)
					найденныеСервера.Remove(нс);

				удалитьОтображение(сервер);
			}
			// Both events are raised after SyncRoot is released.
			OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Неподключённый, ДействиеССервером.Удаление);
			УдалениеСервера?.Invoke(сервер);
		}

		/// <summary>
		/// Отключает и уничтожает сервер.
		/// </summary>
		/// <param name="сервер">Удаляемый сервер.</param>
		public void удалитьСервер(IСерверВДиспетчере сервер)
		{
			// Handlers are detached before отключиться so that the disconnect does not reach
			// сервер_Отключён, which would move the server back into the connecting list.
			сервер.Подключён -= сервер_Подключён;
			сервер.ПлеерПодключён -= сервер_ПлеерПодключён;
			сервер.Отключён -= сервер_Отключён;
			сервер.ОшибкаПриПопыткеПодключения -= сервер_ОшибкаПриПопыткеПодключения;
			сервер.отключиться();
			удалитьОтображение(сервер);
			using (TimedLock.Lock(SyncRoot))
			{
				// The server is removed from whichever of the two lists holds it.
				if (!подключаемыеСервера.Remove(сервер))
					подключённыеСервера.Remove(сервер);
			}
			OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Неподключённый, ДействиеССервером.Удаление);
			УдалениеСервера?.Invoke(сервер);
		}

		/// <summary>
		/// True only when a connecting server carries the given non-empty INN; a null or empty INN
		/// on a server never matches.
		/// </summary>
		public bool нужноПроверитьПодключенияСерверов(string inn)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				foreach (var сервер in подключаемыеСервера)
					if (сервер.INN != null && сервер.INN != string.Empty && сервер.INN == inn)
						return true;

				return false;
			}
		}

		/// <summary>
		/// Отложить обработку UDP-пакета до окончания подключения.
		/// </summary>
		/// <param name="desc">UDP-пакет</param>
		/// <remarks>Метод должен вызываться под lock'ом на SyncRoot.</remarks>
		private void отложитьОбработкуUDPпакета(ServerDescription desc)
		{
			// Keeps one parked description per INN. For example, if INN 7 is parked at host H1, a
			// new INN 7 packet from H1 is dropped, while one from H2 replaces the older entry.
			var oldPacket = отложенныеUDPпакеты.FirstOrDefault(item => item.Inn == desc.Inn);
			if (oldPacket != null)
			{
				if ((Host)oldPacket.NetAddress == (Host)desc.NetAddress)
					return;

				отложенныеUDPпакеты.Remove(oldPacket);
			}

			отложенныеUDPпакеты.Add(desc);
		}

		/// <summary>
		/// Обработать отложенные UDP-пакеты.
		/// </summary>
		/// <remarks>
		/// Метод должен вызываться под lock'ом на SyncRoot.
		/// UDP-пакеты обрабатываются через полученUDPпакет.
		/// </remarks>
		private void обработатьОтложенныеUDPпакеты()
		{
			// The loop runs over a copy because replaying can park a description again via
			// Process. Each entry is removed before it is processed, so a re-park becomes a fresh
			// entry.
			foreach (var desc in new List<ServerDescription>(отложенныеUDPпакеты))
			{
				отложенныеUDPпакеты.Remove(desc);
				var tunneled = desc as TunneledServerDescription;
				if (tunneled != null)
					AddTunneledServerInfo(tunneled);
				else
					полученUDPпакет(desc);
			}
		}

		public void полученUDPпакет(ServerDescription desc)
		{
			// The factory call runs inside Process, under SyncRoot, and only if Process decides a
			// new found server is needed.
			Process(desc, () => фабрикаСерверов.создатьНайденныйСервер(desc));
		}

		public void AddTunneledServerInfo(TunneledServerDescription desc)
		{
			Process(desc, () =>
			{
				var gInfo = desc.NetAddress;
				// As in creation, the gateway server is reused in any state or created as an
				// unconnected server first.
				var gServer = найти(gInfo.NetAddress, СостоянияСерверов.Все)
				              ?? создатьНеподключённыйСерверБезПроверок(gInfo.NetAddress);
				return фабрикаСерверов.CreateTunneledServer(gServer, desc);
			});
		}

		private void Process(ServerDescription desc, Func<IНайденныйСервер> new_Server)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				// A description whose INN belongs to a connected server is ignored entirely.
				if (найтиПодключённыйСервер(null, desc.Inn) != null)
					return;

				var подключаемый = найтиПодключаемыйСервер(desc.NetAddress);
				if (подключаемый != null)
				{
					// A packet from an address still connecting triggers a retry and is parked
					// until that attempt ends.
					подключаемый.повторитьПопыткуПодключения();
					отложитьОбработкуUDPпакета(desc);
					return;
				}

				var найденный = найтиНайденныйСервер(null, desc.Inn);
				if (найденный != null)
				{
					// Если сетевые настройки были изменены, то обновить информацию.
					if ((Host)найденный.Host != (Host)desc.NetAddress)
					{
						// A known INN at a new address keeps the same found object and only
						// refreshes its description; the same address changes nothing.
						найденный.UpdateDescription(desc);
						OnИзменилосьСостояниеСервера(найденный, СостоянияСерверов.Неподключённый, ДействиеССервером.СменаСетевыхНастроек);
					}
					return;
				}

				var неподключённый = найтиНеподключённыйСервер(desc.NetAddress);
				// With automatic search off, only addresses the user already added can become
				// found. For example, a packet from an unknown address is dropped, but one
				// matching an unconnected server promotes it.
				if (!фабрикаСерверов.АвтопоискСерверов && неподключённый == null)
					return;

				найденный = new_Server();
				if (неподключённый != null)
				{
					// The unconnected entry hands its display to the new found server and leaves
					// its list, so no Найден event is raised for it.
					найденный.забратьОтображение(неподключённый);
					неподключённыеСервера.Remove(неподключённый);
				}
				else
				{
					создатьОтображение(найденный);
					OnИзменилосьСостояниеСервера(найденный, СостоянияСерверов.Неподключённый, ДействиеССервером.Найден);
				}
				найденныеСервера.Add(найденный);
			}
		}

		private void проверкаЧтоСерверНеПодключёнИнеПодключается(NetAddress host)
		{
			if (найтиПодключаемыйСервер(host) != null)
				throw new Exception(String.Format(главнаяФорма.res_GetString(Сообщение.СерверУжеПодключается), host));

			if (найтиПодключённыйСервер(host, null) != null)
				throw new Exception(String.Format(главнаяФорма.res_GetString(Сообщение.СерверУжеПодключён), host));
		}

		public IСерверВДиспетчере подключить(NetAddress host)
		{
			IНеподключённыйСервер result;
			using (TimedLock.Lock(SyncRoot))
			{
				проверкаЧтоСерверНеПодключёнИнеПодключается(host);

				// An existing unconnected entry is preferred, then a found one, and only then a
				// new server is created. The lock is released before delegating, and the overload
				// repeats the checks.
				result = (IНеподключённыйСервер)найтиНеподключённыйСервер(host)
					?? (IНеподключённыйСервер)найтиНайденныйСервер(host, null)
					?? создатьНеподключённыйСерверБезПроверок(host);
			}
			return подключить(result);
		}

		public IСерверВДиспетчере подключить(IНеподключённыйСервер подключаемый)
		{
			IСерверВДиспетчере result;
			using (TimedLock.Lock(SyncRoot))
			{
				проверкаЧтоСерверНеПодключёнИнеПодключается(подключаемый.Host);

				var найденный = подключаемый as IНайденныйСервер;
				// A fresh server object replaces the one passed in. Инициатор remembers the found
				// server it came from, or null when it came from the unconnected list.
				result = фабрикаСерверов.создатьСервер(подключаемый.Host, this);
				result.Инициатор = найденный;
				result.Подключён += сервер_Подключён;
				result.ОшибкаПриПопыткеПодключения += сервер_ОшибкаПриПопыткеПодключения;
				result.забратьОтображение(подключаемый);
				неподключённыеСервера.Remove(подключаемый);
				if (найденный != null)
					найденныеСервера.Remove(найденный);
				подключаемыеСервера.Add(result);
				OnИзменилосьСостояниеСервера(result, СостоянияСерверов.Подключаемый, ДействиеССервером.СоединениеНачато);
			}

			// The event and the connection start run after SyncRoot is released.
			ПодключениеСервера?.Invoke(result);
			result.подключиться();

			return result;
		}

		private static bool подключилисьККоторомуХотели(IСерверВДиспетчере сервер)
		{
			// True when there was no initiator, or when the server that answered has the INN the
			// initiator announced.
			return сервер.Инициатор == null || сервер.INN == сервер.Инициатор.INN;
		}

		private void сервер_ПлеерПодключён(IСерверВДиспетчере сервер)
		{
			OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Подключённый, ДействиеССервером.ПлеерПодключён);
		}

		private void сервер_Подключён(IСерверВДиспетчере сервер)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				// Subscriptions are switched from connecting events to connected ones, matching
				// the list the server moves into.
				сервер.Подключён -= сервер_Подключён;
				сервер.ОшибкаПриПопыткеПодключения -= сервер_ОшибкаПриПопыткеПодключения;
				сервер.Отключён += сервер_Отключён;
				сервер.ПлеерПодключён += сервер_ПлеерПодключён;
				подключаемыеСервера.Remove(сервер);
				подключённыеСервера.Add(сервер);

				// The address answered with a different INN. If no found entry for the intended
				// INN remains, one is rebuilt from the initiator's description, but only when
				// automatic search is on or a found entry with the answering INN exists. For
				// example, if INN 1 was wanted, INN 2 answered and found INN 2 is listed, then a
				// new found INN 1 takes over INN 2's display and INN 2's entry is dropped.
				if (!подключилисьККоторомуХотели(сервер))
				{
					сервер.OnПереподключениеКДругомуСерверу();

					if (найтиНайденныйСервер(null, сервер.Инициатор.INN) == null)
					{
						var дублировавший = найтиНайденныйСервер(null, сервер.INN);
						if (фабрикаСерверов.АвтопоискСерверов || дублировавший != null)
						{
							var найденный = фабрикаСерверов.создатьНайденныйСервер(ServersFactoryHelper.GetDescription(сервер.Инициатор));
							найденныеСервера.Add(найденный);
							if (дублировавший != null)
							{
								найденный.забратьОтображение(дублировавший);
								найденныеСервера.Remove(дублировавший);
							}
							else
								создатьОтображение(найденный);
						}
					}
				}
				// Cleared so that a later disconnect sets a fresh initiator, then parked
				// descriptions are replayed because this address is no longer connecting.
				сервер.Инициатор = null;
				обработатьОтложенныеUDPпакеты();
			}
			OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Подключённый, ДействиеССервером.СоединениеУстановлено);
		}

		/// <summary>
		/// A lost connection moves the server back to connecting and resubscribes it. Its current
		/// description becomes the initiator, so a reconnect can be checked by INN and an abandoned
		/// attempt can return it to the found list.
		/// </summary>
		private void сервер_Отключён(IСерверВДиспетчере сервер)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				сервер.Отключён -= сервер_Отключён;
				сервер.ПлеерПодключён -= сервер_ПлеерПодключён;
				сервер.Подключён += сервер_Подключён;
				сервер.ОшибкаПриПопыткеПодключения += сервер_ОшибкаПриПопыткеПодключения;
				подключённыеСервера.Remove(сервер);
				подключаемыеСервера.Add(сервер);
				сервер.Инициатор = фабрикаСерверов.создатьНайденныйСервер(ServersFactoryHelper.GetDescription(сервер));
				OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Подключаемый, ДействиеССервером.СоединениеПотеряно);
			}
		}

		public void отключить(IСерверВДиспетчере сервер)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				// A server in neither list is left alone, but both events are still raised, here
				// while SyncRoot is held.
				if (подключённыеСервера.Contains(сервер))
					отключитьПодключённыйСервер(сервер);
				else if (подключаемыеСервера.Contains(сервер))
					отключитьПодключаемыйСервер(сервер);

				OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Неподключённый, ДействиеССервером.Отключение);
				ОтключениеСервера?.Invoke(сервер);
			}
		}

		private void отключитьПодключённыйСервер(IСерверВДиспетчере сервер)
		{
			сервер.Отключён -= сервер_Отключён;
			сервер.ПлеерПодключён -= сервер_ПлеерПодключён;
			подключённыеСервера.Remove(сервер);
			// A new found entry built from the server's description takes over its display before
			// the server disconnects.
			var найденный = фабрикаСерверов.создатьНайденныйСервер(ServersFactoryHelper.GetDescription(сервер));
			найденныеСервера.Add(найденный);
			найденный.забратьОтображение(сервер);
			сервер.отключиться();
		}

		private void отключитьПодключаемыйСервер(IСерверВДиспетчере сервер)
		{
			сервер.Подключён -= сервер_Подключён;
			сервер.ОшибкаПриПопыткеПодключения -= сервер_ОшибкаПриПопыткеПодключения;
			подключаемыеСервера.Remove(сервер);
			IНеподключённыйСервер неподключённый = null;
			// An abandoned attempt returns to the initiator if there is one; otherwise the server
			// becomes unconnected when it has no INN, or found when it has one.
			var найденный = сервер.Инициатор;
			if (найденный != null)
			{
				неподключённый = найденный;
				найденныеСервера.Add(найденный);
			}
			else
			{
				if (string.IsNullOrEmpty(сервер.INN))
				{
					неподключённый = фабрикаСерверов.создатьНеподключённыйСервер(сервер.Host);
					неподключённыеСервера.Add(неподключённый);
				}
				else
				{
					найденный = фабрикаСерверов.создатьНайденныйСервер(ServersFactoryHelper.GetDescription(сервер));
					неподключённый = найденный;
					найденныеСервера.Add(найденный);
				}
			}
			неподключённый.забратьОтображение(сервер);
			сервер.отключиться();
			// The address is no longer connecting, so parked descriptions can now be processed
			// normally.
			обработатьОтложенныеUDPпакеты();
		}

		private void сервер_ОшибкаПриПопыткеПодключения(IСерверВДиспетчере сервер)
		{
			// A failed attempt leaves the server in the connecting list; only a state event is
			// raised.
			OnИзменилосьСостояниеСервера(сервер, СостоянияСерверов.Подключаемый, ДействиеССервером.СоединениеПотеряно);
		}

		private void создатьОтображение(IНеподключённыйСервер сервер)
		{
			// The server is cast to IОбъектВДереве and added to the tree with a null parent.
			presentersManager.создатьОтображение((IОбъектВДереве)сервер);
			presentersManager.добавитьОбъектВДерево(null, (IОбъектВДереве)сервер);
		}

		private void удалитьОтображение(IНеподключённыйСервер сервер)
		{
			presentersManager.убратьОтображение((IОбъектВДереве)сервер);
		}
	}
}
