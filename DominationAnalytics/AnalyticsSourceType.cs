using System;
using Domination.Net;

namespace DominationAnalytics
{
    /// <summary>
    /// A channel of an analytics server (its connection and channel number) together with the camera it
    /// analyses (RealHost, RealIndex: the video server's address and camera number). Compared by value, as the
    /// configuration keeps its available and active lists by Contains.
    /// </summary>
    public class AnalyticsSourceType : IEquatable<AnalyticsSourceType>
    {
        public IAnalyticsServerConnectionInfo ConnectionInfo { get; set; }

        public int Index { get; set; }

        public NetAddress RealHost { get; set; }

        public int RealIndex { get; set; }

        public bool Equals(AnalyticsSourceType other)
        {
            return other != null && Equals(ConnectionInfo, other.ConnectionInfo) && Index == other.Index
                   && Equals(RealHost, other.RealHost) && RealIndex == other.RealIndex;
        }

        public override bool Equals(object obj) => Equals(obj as AnalyticsSourceType);

        public override int GetHashCode() => ((ConnectionInfo?.GetHashCode() ?? 0) * 397) ^ Index;
    }
}
