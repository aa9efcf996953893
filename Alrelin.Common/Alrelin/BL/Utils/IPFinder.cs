/*
 * Looks up this machine's own host name in DNS and returns the text form of every IPv4 address it
 * resolves to, in the listed order, skipping other address families such as IPv6.
 */
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Alrelin.BL.Utils
{
    public class IPFinder
    {
        public static List<string> GetLocalInterNetworkIPAddresses()
        {
            var res = new List<string>();

            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    var s = ip.ToString();
                    res.Add(s);
                }
            }

            return res;
        }
    }
}
