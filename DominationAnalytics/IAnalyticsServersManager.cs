using System;
using System.Collections.ObjectModel;
using vi;

namespace DominationAnalytics
{
    /// <summary>
    /// Holds the server collection and also exposes their events as an observable stream of
    /// VideoAnalyticsEvent.
    /// </summary>
    public interface IAnalyticsServersManager : IVideoAnalyticsSource, IObservable<VideoAnalyticsEvent>
    {
        /// <summary>
        /// Возвращает коллекцию доступных серверов.
        /// </summary>
        ObservableCollection<IAnalyticsServer> Servers { get; }

        /// <summary>
        /// Добавляет сервер к коллекции серверов аналитики.
        /// </summary>
        void AddServer(IAnalyticsServerConnectionInfo connectionInfo);

        /// <summary>
        /// Добавляет сервер к коллекции серверов аналитики.
        /// </summary>
        void AddServer(IAnalyticsServer server);

        /// <summary>
        /// Удаляет сервер из коллекции серверов аналитики.
        /// </summary>
        void RemoveServer(IAnalyticsServerConnectionInfo connectionInfo);

        /// <summary>
        /// Удаляет сервер из коллекции серверов аналитики.
        /// </summary>
        void RemoveServer(IAnalyticsServer server);
    }
}
