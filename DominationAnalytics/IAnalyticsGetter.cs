using System;
using System.Threading.Tasks;

namespace DominationAnalytics
{
    /// <summary>
    /// Интерфейс для работы с базой событий сервера аналитики
    /// </summary>
    public interface IAnalyticsGetter : IDisposable
    {
        /// <summary>
        /// Инициализация объекта, после вызова инициализации объект может запрашивать события аналитики
        /// </summary>
        Task Initialize();

        /// <summary>
        /// Начинает загрузку картинок событий
        /// </summary>
        void StartGetEventsImages();

        /// <summary>
        /// Полная остановка работы итератора
        /// </summary>
        void PlayerStop();

        /// <summary>
        /// Инициализирован ли объект
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Время начала пакета событий
        /// </summary>
        DateTime FromTime { get; set; }

        /// <summary>
        /// Колличество загружаемых кадров с сервера
        /// </summary>
        int FramesToLoadCount { get; set; }
        
        /// <summary>
        /// Вызывается при получении пакета событий
        /// </summary>
        event Action<AnalyticsEvent[]> NewEventsReceived;

        /// <summary>
        /// Вызывается при получении нового события
        /// </summary>
        event Action<AnalyticsEvent> OnNewEventAction;
    }
}
