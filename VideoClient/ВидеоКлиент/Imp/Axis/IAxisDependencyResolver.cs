/*
 * Declares a factory that gives an Axis camera connection, either direct or through a given proxy
 * IP and port.
 */
using AxisCommon;

namespace ВидеоКлиент.Imp.Axis
{
    public interface IAxisDependencyResolver
    {
        IAxisConnection CreateConnection(string camHost, string username, string password);
        IAxisConnection CreateProxyConnection(string camHost, string username, string password, string proxyIp, int proxyPort);
    }
}
