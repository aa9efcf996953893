using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    /// <summary>
    /// The encoder SDK's date and time (file times, build time, device clock): eight ints in the
    /// native order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_SYSTEM_TIME
    {
        public int year;
        public int month;
        public int day;
        public int wday;
        public int hour;
        public int minute;
        public int second;
        public int isdst;
    }
}
