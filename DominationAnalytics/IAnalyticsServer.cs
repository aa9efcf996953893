using System;
using NetVideo.Analytics.SDK;
using NetVideo.Analytics.SDK.Types;
using vi;

namespace DominationAnalytics
{
    /// <summary>
    /// A described server that can also stream analytics events and event images.
    /// </summary>
    public interface IAnalyticsServer : IAnalyticsServerDescription
    {
	    /// <summary>
		/// Получает состояние подключения к серверу аналитики: трансляции событий.
		/// </summary>
        bool IsRecievingAnalyticsEvents { get; }

		/// <summary>
		/// Инициализирует получение событий выбранного канала от сервера аналитики.
		/// </summary>
		void StartRecievingAnalyticsEventsAsync(EventsStreamFilter eventsStreamFilter);

		/// <summary>
		/// Останавливает получение событий выбранного канала от сервера аналитики.
		/// </summary>
		void StopRecievingEvents();
        
        /// <summary>
        /// Raised for each event received once StartRecievingAnalyticsEventsAsync has begun
        /// streaming.
        /// </summary>
        event Action<VideoAnalyticsEvent> EventRecieved;

	    /// <summary>
	    /// Stops the availability checks that drive IsOnline and ChangedOnlineStatus.
	    /// </summary>
	    void StopCheckingStatus();
        
        event Action<EventImage> EventImageRecieved;

    }
}
