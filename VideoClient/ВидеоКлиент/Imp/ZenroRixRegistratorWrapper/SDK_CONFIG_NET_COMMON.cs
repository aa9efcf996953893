using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    /// <summary>
    /// The encoder's basic network settings (name, addresses, ports, connection limits, MAC), as
    /// DEV_INFO embeds them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_NET_COMMON
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string HostName;
        public CONFIG_IPAddress HostIP;
        public CONFIG_IPAddress Submask;
        public CONFIG_IPAddress Gateway;
        public int HttpPort;
        public int TCPPort;
        public int SSLPort;
        public int UDPPort;
        public int MaxConn;
        public int MonMode;
        public int MaxBps;
        public int TransferPlan;
        public bool bUseHSDownLoad;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sMac;
    }
}
