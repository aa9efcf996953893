using System;

namespace vi
{
    /// <summary>
    /// Something that reports video-analytics events (a Domination server's cameras, the analytics servers):
    /// the real-time events panel subscribes to each.
    /// </summary>
    public interface IVideoAnalyticsSource : IObservable<VideoAnalyticsEvent>
    {
    }
}
