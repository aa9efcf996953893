using System;
using System.Collections.ObjectModel;

namespace DominationAnalytics
{
    /// <summary>
    /// Описание сервера аналитики.
    /// </summary>
    public interface IAnalyticsServerDescription
    {
        /// <summary>
        /// Возвращает информацию о подключении к серверу аналитики.
        /// </summary>
        IAnalyticsServerConnectionInfo ServerConnectionInfo { get; }

        /// <summary>
        /// Возвращает информацию о доступных каналах (обнаружение датчика, пересечение периметра).
        /// </summary>
        ReadOnlyCollection<IAnalyticsChannel> AnalyticsChannels { get; }

        /// <summary>
        /// Возвращает псевдоним сервера аналитики.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Получает и задает состояние доступности сервера аналитики.
        /// </summary>
        bool IsOnline { get; set; }
		
        /// <summary>
        /// Событие, возникающее при смене состояния доступности сервера аналитики.
        /// </summary>
        event EventHandler ChangedOnlineStatus;

        /// <summary>
        /// Raised when the AnalyticsChannels collection is replaced or changes.
        /// </summary>
        event EventHandler AnalyticsChannelsChanged;
    }
}
