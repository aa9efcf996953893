/*
 * Layout of a remote server configuration for native SDK interop; the name, user and password
 * fields are inline 64-character buffers, as set by MarshalAs.
 */
using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public struct SDK_RemoteServerConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] ServerName;

        public CONFIG_IPAddress ip;

        public int Port;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        private char[] UserName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        private char[] Password;

        private bool Anonymity;
    }
}
