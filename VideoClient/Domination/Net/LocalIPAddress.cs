using System.Net;

namespace Domination.Net
{
    /// <summary>
    /// This machine at a port: the address a connection accepted on that port came to.
    /// </summary>
    public sealed class LocalIPAddress : NetAddress
    {
        public LocalIPAddress(int port)
            : base(System.Net.IPAddress.Loopback.ToString(), port)
        {
        }

        public override EndPoint GetEndPoint(int portIncrement)
        {
            return new IPEndPoint(System.Net.IPAddress.Loopback, Port + portIncrement);
        }
    }
}
