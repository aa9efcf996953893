using Domination.Net;

namespace DominationAnalytics.AnalyticsServer
{
    /// <summary>
    /// A channel as the analytics server lists it: its number and name on the server and the camera it analyses.
    /// </summary>
    public class AnalyticsChannel : IAnalyticsChannel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public IAnalyticsServer Server { get; set; }
        public NetAddress RealHost { get; set; }
        public int RealIndex { get; set; }

        public override string ToString() => Name;
    }
}
