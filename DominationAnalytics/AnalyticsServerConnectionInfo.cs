using System;
using NetVideo.Analytics.SDK;

namespace DominationAnalytics
{
    /// <summary>
    /// Where an analytics server listens and who logs in to it. Host and Port identify the server: two infos
    /// with the same pair are equal (the report groups channels by it, the dialogs find duplicates by it).
    /// </summary>
    public class AnalyticsServerConnectionInfo : IAnalyticsServerConnectionInfo, IEquatable<IAnalyticsServerConnectionInfo>
    {
        public AnalyticsServerConnectionInfo()
        {
        }

        public AnalyticsServerConnectionInfo(string host, int port, ServerUser userCredentials)
        {
            Host = host;
            Port = port;
            UserCredentials = userCredentials;
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public ServerUser UserCredentials { get; set; }

        public Uri Uri => new Uri("http://" + Host + ":" + Port + "/");

        public bool Equals(IAnalyticsServerConnectionInfo other)
        {
            return other != null && string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase) && Port == other.Port;
        }

        public override bool Equals(object obj) => Equals(obj as IAnalyticsServerConnectionInfo);

        public override int GetHashCode() => ((Host ?? "").ToLowerInvariant().GetHashCode() * 397) ^ Port;

        public override string ToString() => Host + ":" + Port;
    }
}
