/*
 * Event data that carries a server's new online or offline state.
 */
namespace DominationAnalytics.AnalyticsServer
{
    using System;

    public class ServerOnlineStatusChangedEventArgs : EventArgs
    {
        public ServerOnlineStatusChangedEventArgs(bool isOnline)
        {
            IsOnline = isOnline;
        }

        public bool IsOnline { get; }
    }
}
