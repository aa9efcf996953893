using System;
using Domination.Net;

namespace vi
{
    /// <summary>
    /// An event reported by an analytics server: for the camera it analyses (Host, ChannelID), with the
    /// server's identifier of the event's object.
    /// </summary>
    public class AnalyticsServerEvent : VideoAnalyticsEvent
    {
        public AnalyticsServerEvent(Host host, int channelID, DateTime timestamp, AnalyticsEventType eventType, string objectID)
            : base(host, channelID, timestamp, eventType)
        {
            ObjectID = objectID;
            IsStart = true;
        }

        public string ObjectID { get; }
    }
}
