/*
 * Search parameters passed to native code: a type code, a server IP, a port and serial info, with
 * the strings marshaled into inline buffers of 64 and 16 characters.
 */
using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    public struct SearchMode
    {
        public int nType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szSerIP;

        public int nSerPort;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szSerialInfo;
    }

    internal enum SearchModeType
    {
        DDNS_SERIAL = 0,
        DDNS_USERNAME = 1
    }
}
