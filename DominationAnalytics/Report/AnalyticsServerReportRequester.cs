/*
 * Fetches per-hour in/out counter reports from analytics servers for one date and groups them by
 * camera source. RequestEventsCounters first stores the given sources in a static field. It then
 * starts one HTTP request per server channel through PrepareRetrieveTasks and waits for all of
 * them. PrepareEventsCountersBySource turns each successful report into a list of HourCount
 * values. It calls GetVideoInput to map a server and channel index back to a source held in that
 * static field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DominationAnalytics.Report;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using NetVideo.Analytics.SDK.Types;
using NetVideo.Analytics.Utils.HttpApi;
using WpfCustomControlLibrary;

namespace DominationAnalytics.Report
{
	public static class AnalyticsServerReportRequester
	{
		/// <summary>
		/// Sources from the latest call; GetVideoInput searches this field, so it must be set
		/// before results are mapped.
		/// </summary>
		private static ReadOnlyCollection<VideoInputAndAnalyticDataSource> _videoInputAndAnalyticDataSources;

		public static async Task<Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>>
			RequestEventsCounters(IEnumerable<VideoInputAndAnalyticDataSource> videoInputAndAnalyticDataSources,
				DateTime date)
		{
			// ToList enumerates the input once, so later lookups see a fixed set.
			_videoInputAndAnalyticDataSources = new ReadOnlyCollection<VideoInputAndAnalyticDataSource>(
				videoInputAndAnalyticDataSources.ToList());

			var retrieveTasks = PrepareRetrieveTasks(date, _videoInputAndAnalyticDataSources);

			try
			{
				// WhenAll waits for every channel request, including failed ones. The exception
				// from a failed request is swallowed here, and faulted tasks are left out of the
				// result instead of failing the whole call.
				await Task.WhenAll(retrieveTasks.Values.SelectMany(x => x.Values));
			}
			catch (Exception)
			{
			}

			var result = PrepareEventsCountersBySource(retrieveTasks);

			return result;
		}

		private static Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>
			PrepareEventsCountersBySource(
				Dictionary<IAnalyticsServerConnectionInfo, Dictionary<int, Task<CounterReport>>> retrieveTasks)
		{
			var counters = new Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>();
			// Walks server, then channel. Faulted tasks are skipped, so a server whose request
			// failed yields no entries for its channels.
			foreach (var connectionToChannelsCounters in retrieveTasks)
			foreach (var channelCounter in connectionToChannelsCounters.Value)
			{
				var counterTask = channelCounter.Value;
				if (!counterTask.IsFaulted)
				{
					var videoInput = GetVideoInput(connectionToChannelsCounters.Key,
						channelCounter.Key);
					var counterReport = counterTask.Result;

					var counter = new List<HourCount>();
					
					// Each report interval becomes one HourCount in the report's order, using the
					// interval start as the hour.
					foreach (var result in counterReport.Results)
					{
						var hourCounter = new HourCount
						{
							Hour = result.IntervalFrom,
							InsOuts = new InsOutsCounter(result.IntervalInCount, result.IntervalOutCount)
						};
						counter.Add(hourCounter);
					}

					// Only the first list for a given source is kept; a later channel that maps to
					// the same source is dropped.
					if (!counters.ContainsKey(videoInput))
					{
						counters.Add(videoInput, counter);
					}
				}
			}
			return counters;
		}

		private static Dictionary<IAnalyticsServerConnectionInfo, Dictionary<int, Task<CounterReport>>>
			PrepareRetrieveTasks(DateTime date,
				IEnumerable<VideoInputAndAnalyticDataSource> dataSources)
		{
			// Groups the sources' server entries by connection info, so each distinct server gets
			// one base address and the list of its channel indexes.
			var servers
				= from x in dataSources
					let s = x.AnalyticsServerSource
					group s by s.ConnectionInfo
					into g
					select new
					{
						ServerConnection = g.Key,
						Channels = from r in g select r.Index
					};

			var connectionInfoToChannelsCounters =
				new Dictionary<IAnalyticsServerConnectionInfo, Dictionary<int, Task<CounterReport>>>();

			var httpService = new AnalyticServiceHttp();

			foreach (var server in servers)
			{
				// The base address is built from host and port only, with no path.
				var uri = new Uri(string.Format("http://{0}:{1}", server.ServerConnection.Host,
					server.ServerConnection.Port));

				var channelsToTasks = new Dictionary<int, Task<CounterReport>>();

				connectionInfoToChannelsCounters.Add(
					server.ServerConnection,
					channelsToTasks);

				foreach (var channel in server.Channels)
				{
					// Each request starts here, not at the await. Each channel gets its own call,
					// passing 15 seconds as the TimeSpan argument along with the server's
					// credentials.
					channelsToTasks.Add(
						channel,
						httpService.GetCounterReportAsync(uri, TimeSpan.FromSeconds(15), date,
							channel, server.ServerConnection.UserCredentials));
				}
			}
			return connectionInfoToChannelsCounters;
		}

		/// <summary>
		/// Matches on connection info equality plus channel index, ignoring sources without a
		/// server entry; returns null if nothing matches.
		/// </summary>
		private static VideoInputAndAnalyticDataSource GetVideoInput(IAnalyticsServerConnectionInfo connectionInfo,
			int serversChannelIndex)
		{
			return _videoInputAndAnalyticDataSources
				.Where(v => v.AnalyticsServerSource != null)
				.FirstOrDefault(v =>
					v.AnalyticsServerSource.ConnectionInfo.Equals(connectionInfo)
					&& v.AnalyticsServerSource.Index == serversChannelIndex);
		}
	}
}
