/*
 * Event data that carries the current list of analytics channels when a server's channels change.
 */
namespace DominationAnalytics.AnalyticsServer
{
    using System;
    using System.Collections.ObjectModel;
    using NetVideo.Analytics.SDK;

    public class ServerAnalyticsChannelsChangedEventArgs : EventArgs
    {
        public ServerAnalyticsChannelsChangedEventArgs(ReadOnlyCollection<IAnalyticsChannel> actualChannels)
        {
            ActualChannels = actualChannels;
        }

        /// <summary>
        /// The whole current channel list, not only the channels that were added or removed,
        /// wrapped so that handlers cannot change it.
        /// </summary>
        public ReadOnlyCollection<IAnalyticsChannel> ActualChannels { get; }
    }
}
