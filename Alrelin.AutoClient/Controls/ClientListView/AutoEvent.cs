/*
 * Holds the data for one event in public fields, set once by the constructor, with a check for the
 * empty case.
 */
using System;

namespace Alrelin.AutoClient.Controls.ClientListView
{
    public class AutoEvent
    {
        public UInt64 eventId;
        public string channelName;
        public DateTime time;
        public string carNo;
        public bool tmp;
        public int direction;

        public AutoEvent(UInt64 id, string channelName, DateTime time, string carNo, bool tmp,int direction)
        {
            eventId = id;
            this.channelName = channelName;
            this.time = time;
            this.carNo = carNo;
            this.tmp = tmp;
            this.direction = direction;
        }

        /// <summary>
        /// True only when eventId is 0 and channelName is null, e.g. an instance built as new
        /// AutoEvent(0, null, ...).
        /// </summary>
        public bool Uncorrect
        {
            get { return (eventId == 0) && (channelName == null); }
        }
    }
}
