/*
 * Base for host-and-port addresses in IP, DNS and gateway forms. It supplies the host:port text,
 * equality and hashing, plus two factories: Create picks IP or DNS for a given host and port, and
 * TryParse tries IP text, then DNS text, then gateway text.
 */
using System.Net;

namespace Domination.Net
{
    public abstract class NetAddress : Host
    {
        #region Public

        public string Host { get; protected set; }
        public int Port { get; protected set; }

        protected NetAddress(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        /// <summary>
        /// The IP and DNS forms add portIncrement to Port, so port 8000 with increment 2 gives
        /// 8002.
        /// </summary>
        public abstract EndPoint GetEndPoint(int portIncrement);

        public override string ToString()
        {
            return Host + ":" + Port;
        }

        protected bool Equals(NetAddress other)
        {
            return string.Equals(Host, other.Host) && Port == other.Port;
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;
            if(ReferenceEquals(this, obj))
                return true;
            // Runtime types must match, so an IPAddress and a DNSAddress with the same host and
            // port are not equal.
            if(obj.GetType() != GetType())
                return false;
            return Equals((NetAddress)obj);
        }

        public override int GetHashCode()
        {
            return ((Host != null ? Host.GetHashCode() : 0) * 397) ^ Port;
        }

        #endregion

        #region Static

        public static NetAddress Create(string host, int port)
        {
            IPAddress ipAddress;
            if(IPAddress.TryCreateFrom(host, port, out ipAddress))
                return ipAddress;
            return new DNSAddress(host, port);
        }

        public static NetAddress TryParse(string host)
        {
            NetAddress netAddress = IPAddress.TryParse(host);
            if(netAddress == null)
            {
                netAddress = DNSAddress.TryParse(host);
                if(netAddress == null)
                    return GatewayInfo.TryParse(host);
            }
            return netAddress;
        }

        #endregion
    }
}
