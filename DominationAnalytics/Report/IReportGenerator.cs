using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NetVideo.Analytics.SDK;
using vi;

namespace DominationAnalytics.Report
{
    /// <summary>
    /// Builds attendance reports for the chosen cameras over the StartTime to EndTime range.
    /// </summary>
    public interface IReportGenerator
    {
        /// <summary>
        /// Список камер для генерации отчетнсти. 
        /// </summary>
        ReadOnlyCollection<VideoInputAndAnalyticDataSource> Cameras { get; set; }

        /// <summary>
        /// Начало временного промежутка для построения отчетности.
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// Конец временного промежутка для построения отчетности.
        /// </summary>
        DateTime EndTime { get; set; }

        /// <summary>
        /// Деление с учетом дня или часа.
        /// </summary>
        TimeSpan Division { get; set; }
        
        /// <summary>
        /// Виды событий аналитики учитываемые при подсчете in/out (для корректной работы требуется установить DebounceInterval > 0)
        /// </summary>
        AnalyticsEventType[] EventTypes { get; set; }

        /// <summary>
        /// Интервал устранения дребезга
        /// </summary>
        TimeSpan DebounceInterval { get; set; }

    	/// <summary>
    	/// Reports progress through the given progress callback and stops when the token is
    	/// cancelled.
    	/// </summary>
    	Task<ReadOnlyCollection<ReportEvent>> RequestEventsAsync(IProgress<int> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Returns hourly counts for each camera and its data source.
        /// </summary>
        Task<Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>> RequestCountersAsync(CancellationToken cancellationToken);
    }
}
