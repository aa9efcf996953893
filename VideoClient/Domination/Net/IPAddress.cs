/*
 * Network address backed by a parsed IP. Inside this class the bare name IPAddress means the class
 * itself, so the library type is written in full. Host holds the library's own text for the
 * address, which can differ from the input text, and equality compares that text.
 */
using System.Net;
using Domination.Utils;

namespace Domination.Net
{
    public sealed class IPAddress : NetAddress
    {
        #region Public

        public System.Net.IPAddress Address { get; private set; }

        public IPAddress(System.Net.IPAddress address, int port)
            : base(address.ToString(), port)
        {
            Address = address;
        }

        /// <summary>
        /// Expects the bare IP without a port; the port is passed separately.
        /// </summary>
        public static bool TryCreateFrom(string ipString, int port, out IPAddress address)
        {
            System.Net.IPAddress ip;
            if(!System.Net.IPAddress.TryParse(ipString, out ip))
            {
                address = null;
                return false;
            }
            address = new IPAddress(ip, port);
            return true;
        }

        public override EndPoint GetEndPoint(int portIncrement)
        {
            return new IPEndPoint(Address, Port + portIncrement);
        }

        public static IPAddress TryParse(string host)
        {
            var tokenizer = new StringTokenizer(host);
            const char delimiter = ':';
            var ipString = tokenizer.TryGetToken(delimiter);
            if(string.IsNullOrEmpty(ipString))
                return null;
            System.Net.IPAddress address;
            if(!System.Net.IPAddress.TryParse(ipString, out address))
                return null;
            var port = tokenizer.TryGetNumber();
            if(port == null || !tokenizer.IsDone)
                return null;
            return new IPAddress(address, port.Value);
        }

        #endregion
    }
}
