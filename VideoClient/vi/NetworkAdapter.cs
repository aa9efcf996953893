/*
 * Builds one NetworkAdapterConfig for each non-loopback interface that has at least one IPv4
 * unicast address. Each config holds that interface's addresses and masks and whether it is up,
 * and the configs are returned boxed in an ArrayList.
 */
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace vi
{
    /// <summary>
    /// The IPv4 configuration of the machine's network adapters.
    /// </summary>
    public static class NetworkAdapter
    {
        /// <summary>
        /// One NetworkAdapterConfig a adapter that has IPv4 addresses (loopback left out).
        /// </summary>
        public static ArrayList GetConfig()
        {
            var result = new ArrayList();
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                var addresses = nic.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToArray();
                // Interfaces that have only non-IPv4 addresses are skipped.
                if (addresses.Length == 0)
                    continue;
                // ip and subnet line up by index, and an address whose mask is not reported gets
                // 255.255.255.0.
                result.Add(new NetworkAdapterConfig
                {
                    ip = addresses.Select(a => a.Address.ToString()).ToArray(),
                    subnet = addresses.Select(a => a.IPv4Mask == null ? "255.255.255.0" : a.IPv4Mask.ToString()).ToArray(),
                    connected = nic.OperationalStatus == OperationalStatus.Up,
                });
            }
            return result;
        }
    }
}
