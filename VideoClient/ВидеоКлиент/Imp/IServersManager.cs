/*
 * Declares the server registry. It holds a sequence of servers plus four collections split by
 * connection state. Events fire on connect, disconnect and removal. Join merges in another manager
 * and returns a disposable handle. Two methods map addresses between the registration form and the
 * connect form, in opposite directions.
 */
using System.Collections.Generic;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    public interface IServersManager
    {
        IEnumerable<IСерверВДиспетчере> Servers { get; }
        event System.Action<IСерверВДиспетчере> ПодключениеСервера;
        event System.Action<IСерверВДиспетчере> ОтключениеСервера;
        event System.Action<IНеподключённыйСервер> УдалениеСервера;
        System.IDisposable Join(IServersManager serversManager);
        ICollection<IНеподключённыйСервер> Неподключённые { get; }
        ICollection<IНайденныйСервер> Найденные { get; }
        ICollection<IСерверВДиспетчере> Подключаемые { get; }
        ICollection<IСерверВДиспетчере> Подключённые { get; }
        /// <summary>
        /// маскаПоиска is a СостоянияСерверов flags value, so states can be combined; for example,
        /// Все (15) covers all four.
        /// </summary>
        IНеподключённыйСервер Find(NetAddress host, СостоянияСерверов маскаПоиска);
        void Reset();
        NetAddress HostRegToHostConnect(IPAddress ipAddress);
        NetAddress HostConnectToHostReg(NetAddress netAddress);
    }
}
