/*
 * Issues process-wide, thread-safe sequence numbers.
 */
using System.Threading;

namespace ВидеоКлиент.Imp.Onvif
{
    public class SeqNumberManager
    {
        static int _seqNo;
        public static int GetNextValue()
        {
            // The 15-bit mask wraps the counter, so 32768 gives 0.
            return Interlocked.Increment(ref _seqNo) & 0x7fff;
        }
    }
}
