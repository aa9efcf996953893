/*
 * Application settings exposed as observable collections: the configured server connections, the
 * active and available analytics source types, and the Domination sources. It also offers an
 * asynchronous update of analytics sources and must be disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DominationAnalytics.Utils
{
    public interface IConfiguration : IDisposable
    {
		ObservableCollection<IAnalyticsServerConnectionInfo> AnalyticsServers { get; }
		
		ObservableCollection<AnalyticsSourceType> ActiveAnalyticsSources { get; }

		ObservableCollection<AnalyticsSourceType> AvailableAnalyticsSources { get; }

        ObservableCollection<DominationSourceType> DominationSources { get; }
		
		Task UpdateAnalyticSourcesAsync();
    }
}
