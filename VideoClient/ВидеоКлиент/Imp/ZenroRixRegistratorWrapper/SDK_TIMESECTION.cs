using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    /// <summary>
    /// One section of the encoder's work schedule: whether it is on and its start and end time of
    /// day.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_TIMESECTION
    {
        public int enable;
        public int startHour;
        public int startMinute;
        public int startSecond;
        public int endHour;
        public int endMinute;
        public int endSecond;
    }
}
