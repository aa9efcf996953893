/*
 * Host, port and user credentials for reaching one analytics server, all settable.
 */
using NetVideo.Analytics.SDK;

namespace DominationAnalytics
{
    public interface IAnalyticsServerConnectionInfo
    {
        string Host { get; set; }

        int Port { get; set; }

        ServerUser UserCredentials { get; set; }
    }
}
