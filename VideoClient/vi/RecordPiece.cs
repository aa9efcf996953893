/*
 * Represents a prioritized half-open span of time indices, with Start inclusive and End exclusive;
 * End is computed from Start and Duration, so writing End adjusts only Duration.
 */
using System.Diagnostics;

namespace vi
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class RecordPiece : IRecordPiece
    {
        public int Start { get; set; }
        public int Duration { get; set; }
        public uint Priority { get; set; }

        public int End
        {
            get { return Start + Duration; }
            set { Duration = value - Start; }
        }

        public bool Include(int position)
        {
            return position >= Start && position < End;
        }

        public void ShiftStart(int start)
        {
            // End is captured first because setting Start alone would move End along with it.
            var end = End;
            Start = start;
            End = end;
        }

        public string ToDebugString()
        {
            return "Start = " + Utils.TimeConverter.timeIndex2time(Start) + ", Duration = " + Duration;
        }
    }
}
