/*
 * Network address given by a host name and turned into a DnsEndPoint on request; TryParse accepts
 * only text of the form name:port.
 */
using System.Net;
using Domination.Utils;

namespace Domination.Net
{
    public sealed class DNSAddress : NetAddress
    {
        public DNSAddress(string host, int port)
            : base(host, port)
        {
        }

        public override EndPoint GetEndPoint(int portIncrement)
        {
            return new DnsEndPoint(Host, Port + portIncrement);
        }

        /// <summary>
        /// Example: "camera:8080" yields host camera and port 8080; "camera", "camera:" and
        /// "camera:80x" yield null because the colon, the number or the end of the text is missing.
        /// </summary>
        public static DNSAddress TryParse(string host)
        {
            var tokenizer = new StringTokenizer(host);
            const char delimiter = ':';
            var server = tokenizer.TryGetToken(delimiter);
            if(string.IsNullOrEmpty(server))
                return null;
            var port = tokenizer.TryGetNumber();
            if(port == null || !tokenizer.IsDone)
                return null;
            return new DNSAddress(server, port.Value);
        }
    }
}
