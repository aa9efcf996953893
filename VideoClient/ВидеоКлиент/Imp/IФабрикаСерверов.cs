/*
 * Declares a server factory that builds unconnected, found, dispatcher-managed and tunneled
 * servers and reports whether automatic server search is on.
 */
using System.ServiceModel;
using Domination.Net;
using vi;

namespace ВидеоКлиент.Imp
{
    public interface IФабрикаСерверов
    {
        IНеподключённыйСервер создатьНеподключённыйСервер(NetAddress address);
        IНайденныйСервер создатьНайденныйСервер(ServerDescription desc);
        IСерверВДиспетчере создатьСервер(NetAddress address, ДиспетчерСерверов диспетчерСерверов);
        bool АвтопоискСерверов { get; }
        TunneledServer CreateTunneledServer(IНеподключённыйСервер parentServer, TunneledServerDescription description);
    }
}
