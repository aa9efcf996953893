using System;
using Domination.Net;

namespace DominationAnalytics
{
    /// <summary>
    /// A camera of a Domination video server whose analytics the plug-in follows: the server's address and the
    /// camera's number on it. Two sources are the same when both match (the configuration's lists and the
    /// connections manager's dictionary look them up by value).
    /// </summary>
    public class DominationSourceType : IEquatable<DominationSourceType>
    {
        public NetAddress Host { get; set; }

        public int Index { get; set; }

        public bool Equals(DominationSourceType other)
        {
            return other != null && Equals(Host, other.Host) && Index == other.Index;
        }

        public override bool Equals(object obj) => Equals(obj as DominationSourceType);

        public override int GetHashCode() => ((Host?.GetHashCode() ?? 0) * 397) ^ Index;

        public override string ToString() => Host + " #" + Index;
    }
}
