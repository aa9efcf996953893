/*
 * A host address as an ip string, marshalled as a BSTR, and a port, built from the two parts or
 * parsed from one host string.
 */
namespace Domination
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("D6398B76-7F86-47b1-8378-D7048EDFFF5D")]
    public struct HOST
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string ip;
        public ushort port;

        internal HOST(string ip, ushort port)
        {
            this.ip = ip;
            this.port = port;
        }

        internal HOST(string host)
        {
            Net.NetAddress na = Net.Host.TryParse(host) as Net.NetAddress;
            if(na != null)
            {
                ip = na.Host;
                port = (ushort)na.Port;
            }
            else
            {
                // A string that does not parse as a NetAddress is kept whole as ip, with port 0.
                ip = host;
                port = 0;
            }
        }

        public override string ToString()
        {
            // Port 0 stands for no port, so only ip is shown; ip "cam" with port 8080 gives
            // "cam:8080".
            return port == 0 ? ip : ip + ":" + port;
        }
    }
}
