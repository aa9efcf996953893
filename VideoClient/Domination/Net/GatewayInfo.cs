/*
 * Network address paired with an Inn text, written host:port#Inn. It wraps any NetAddress, copies
 * that address's host and port into its own base, and takes equality, hashing and endpoints from
 * the wrapped address.
 */
using Domination.Utils;

namespace Domination.Net
{
    public sealed class GatewayInfo : NetAddress
    {
        public NetAddress NetAddress { get; private set; }
        public string Inn { get; private set; }

        public GatewayInfo(NetAddress netAddress, string inn)
            : base(netAddress.Host, netAddress.Port)
        {
            NetAddress = netAddress;
            Inn = inn;
        }

        public static bool operator ==(GatewayInfo left, GatewayInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GatewayInfo left, GatewayInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Two gateways match only when the wrapped addresses have the same runtime type, host and
        /// port, and the Inn texts match ordinally.
        /// </summary>
        public bool Equals(GatewayInfo other)
        {
            return NetAddress.Equals(other.NetAddress) && string.Equals(Inn, other.Inn);
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;
            if(ReferenceEquals(this, obj))
                return true;
            if(obj.GetType() != GetType())
                return false;
            return Equals((GatewayInfo)obj);
        }

        public override int GetHashCode()
        {
            return (NetAddress.GetHashCode() * 397) ^ Inn.GetHashCode();
        }

        /// <summary>
        /// Delegates with an increment of zero, so the endpoint is the wrapped host and port
        /// whatever portIncrement is passed.
        /// </summary>
        public override System.Net.EndPoint GetEndPoint(int portIncrement)
        {
            return NetAddress.GetEndPoint(0);
        }

        public override string ToString()
        {
            return Host + ":" + Port + "#" + Inn;
        }

        public static GatewayInfo TryParse(string host)
        {
            var tokenizer = new StringTokenizer(host);
            var endpointString = tokenizer.TryGetTokenGreedily('#');
            if(string.IsNullOrEmpty(endpointString))
                return null;
            var endpoint = NetAddress.TryParse(endpointString);
            if(endpoint == null)
                return null;
            string inn = tokenizer.GetReminder();
            return new GatewayInfo(endpoint, inn);
        }
    }
}
