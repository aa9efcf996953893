/*
 * Builds the server objects the client works with and announces each new one to subscribers.
 * Unconnected, found and tunneled servers are reported through СозданиеНеподключённого, the last
 * two cast to НеподключённыйСервер. Connected servers from создатьСервер are reported through
 * СозданиеПодключённого. Each connected server gets the dependencies stored at construction, the
 * current name and password, and a dispatcher given with that call.
 */
using System;
using vi;
using Domination.Net;
using Connections;

namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Фабрика серверов. Создает требуемый объект сервера по задаваемому состоянию.
	/// </summary>
	public class ФабрикаСерверов : IФабрикаСерверов
	{
        /// <summary>
        /// Credentials given to every Сервер built afterwards. сменаПользователя changes them only
        /// for servers created later.
        /// </summary>
        string имя = null;
        string пароль = null;

        /// <summary>
        /// These dependencies are set once in the constructor and handed as they are to every
        /// Сервер that создатьСервер builds.
        /// </summary>
        readonly Decoders.IDecodersManager decodersManager;
        readonly СистемныеОбъекты системныеОбъекты;
        readonly TTCPClientList clientList;
        readonly Clients.TServerList serverList;
        readonly ICamSubscribeManager camSubscribeManager;
        readonly Логика.ServerBiosTimeObserver serverBiosTimeObserver;
        readonly Логика.ServerTimeObserver serverTimeObserver;
        /// <summary>
        /// Passed unchanged as the last constructor argument of every Сервер.
        /// </summary>
        readonly bool isNVR;

        public bool АвтопоискСерверов { get; set; }

        public bool ТолькоПодводкаВремени { get; set; }

        public event Action<НеподключённыйСервер> СозданиеНеподключённого;
        public event Action<Сервер> СозданиеПодключённого;


        public ФабрикаСерверов(string имя, string пароль,
            Decoders.IDecodersManager decodersManager,
            СистемныеОбъекты системныеОбъекты,
            TTCPClientList clientList,
            Clients.TServerList serverList,
            ICamSubscribeManager camSubscribeManager,
            Логика.ServerBiosTimeObserver serverBiosTimeObserver,
            Логика.ServerTimeObserver serverTimeObserver, bool isNVR
            )
        {
            // Credentials go through сменаПользователя, so startup and later account changes store
            // them the same way.
            сменаПользователя(имя, пароль);

            this.decodersManager = decodersManager;
            this.системныеОбъекты = системныеОбъекты;
            this.clientList = clientList;
            this.serverList = serverList;
            this.camSubscribeManager = camSubscribeManager;
            this.serverBiosTimeObserver = serverBiosTimeObserver;
            this.serverTimeObserver = serverTimeObserver;
            this.isNVR = isNVR;
        }

        /// <summary>
        /// Смена учетной записи
        /// </summary>
        public void сменаПользователя(string имя, string пароль)
        {
            this.имя = имя;
            this.пароль = пароль;
        }



        public IНеподключённыйСервер создатьНеподключённыйСервер(NetAddress address)
        {
            НеподключённыйСервер cервер = new НеподключённыйСервер(address);
            // Handlers run before the server is returned. With no subscribers, the event is
            // skipped and the server is still returned.
            if (СозданиеНеподключённого != null)
                СозданиеНеподключённого(cервер);
            return cервер;
        }

        public IНайденныйСервер создатьНайденныйСервер(vi.ServerDescription desc)
        {
            НайденныйСервер cервер = new НайденныйСервер(desc);
            // Found servers share the unconnected-server event, so one handler sees both kinds.
            if (СозданиеНеподключённого != null)
                СозданиеНеподключённого((НеподключённыйСервер)cервер);
            return cервер;
        }

        public TunneledServer CreateTunneledServer(IНеподключённыйСервер parentServer, TunneledServerDescription description)
        {
            TunneledServer cервер = new TunneledServer(parentServer, description);
            // A tunneled server is announced like an unconnected one. parentServer is passed
            // straight to its constructor.
            if (СозданиеНеподключённого != null)
                СозданиеНеподключённого((НеподключённыйСервер)cервер);
            return cервер;
        }

        public IСерверВДиспетчере создатьСервер(NetAddress address, ДиспетчерСерверов диспетчерСерверов)
		{
            // Unlike the stored dependencies, the dispatcher comes with each call, so servers from
            // one factory can belong to different dispatchers.
            Сервер cервер = new Сервер(address, имя, пароль,
                this.decodersManager,
                this.системныеОбъекты,
                this.clientList,
                this.serverList, диспетчерСерверов,
                this.serverBiosTimeObserver,
                this.serverTimeObserver,
                this.camSubscribeManager, isNVR);

            // Only ever switches the flag on. With the factory flag off, the server keeps its own
            // default.
            if (this.ТолькоПодводкаВремени)
                cервер.ТолькоПодводкаВремени = true;

            // Subscribers get the server before it is returned to the caller.
            if (СозданиеПодключённого != null)
                СозданиеПодключённого(cервер);
            return cервер;
		}
	}
}
