using System.Collections.Generic;

namespace DominationAnalytics
{
    /// <summary>
    /// Which channels of one analytics server the events panel shows: the servers manager streams the events of
    /// these channels only.
    /// </summary>
    public class FilterEventSettings
    {
        public IAnalyticsServerConnectionInfo ServerConnectionInfo { get; set; }

        public List<int> Channels { get; set; } = new List<int>();
    }
}
