/*
 * Builds report data for a set of cameras over a time range. RequestEventsAsync takes the cameras
 * that are not on server in/out analytics and groups them by server. It gives each server a bit
 * mask of its cameras, fetches events from all servers in parallel, drops events that share a
 * timestamp when debouncing is on, and merges the results while combining per-server progress into
 * one percentage. RequestCountersAsync asks for in/out counters for the other cameras and gives
 * each of them an entry, which is empty when nothing came back.
 */
namespace DominationAnalytics.Report {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Collections.Concurrent;
	using NetVideo.Analytics.SDK;
	using Utils;
	using vi;
	using WpfCustomControlLibrary;

	public class ReportGenerator : IReportGenerator {
		public ReadOnlyCollection<VideoInputAndAnalyticDataSource> Cameras { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public TimeSpan Division { get; set; }
		public AnalyticsEventType[] EventTypes { get; set; }
		public ObservableCollection<AnalyticsSourceType> AvailableAnalyticsSources { get; set; }

		public TimeSpan DebounceInterval { get; set; }
	//**********************************************************************
		public async Task<ReadOnlyCollection<ReportEvent>> RequestEventsAsync(IProgress<int> progress, CancellationToken cancellationToken){
			var nonAnalyticsServerCameras = (from c in Cameras where c.AnalyticDataSource != CameraAnalyticDataSource.ServerAnalyticsInOut
							   select c.VideoInput as ВидеоКлиент.Imp.Видеовход).ToArray();

			var analyticsServers = nonAnalyticsServerCameras.
				Select(c => c.Сервер).Distinct().ToArray();

			var arrays = new ReadOnlyCollection<ReportEvent>[] { };

			// With no servers, arrays stays empty, so the method reports 100 and returns an empty
			// list.
			if(analyticsServers.Length > 0) {
				var compositeProgress = new CompositeProgress(analyticsServers.Length);
				compositeProgress.PropertyChanged += (sender, args) => {
					if(args.PropertyName == "CurrentProgress") {
						progress.Report(compositeProgress.CurrentProgress);
					}
				};
				arrays = await Task.WhenAll(
					analyticsServers.Select(async (server, i) => {
								var mask = GetMask(nonAnalyticsServerCameras.Where(c => c.Сервер == server));
								var result = FilterChatter(await ProcessServer(server, mask, part => compositeProgress[i] = part, cancellationToken));
								// Per-event progress is only the time of day of the last event, so
								// it may never reach 1 on its own; this marks the server as
								// finished.
								compositeProgress[i] = 1.0;
								return result;
							}));
			}

			progress.Report(100);

			var allEvents = new List<ReportEvent>();
			foreach(var array in arrays)
				allEvents.AddRange(array);

			return allEvents.AsReadOnly();
		}

		/// <summary>
		/// Combines per-part fractions into one integer percentage and signals each update through
		/// CurrentProgress.
		/// </summary>
		class CompositeProgress : NotifyObject {
			readonly double[] _parts;
			int _currentProgress;

			public int CurrentProgress {
				get { return _currentProgress; }
				private set {
					this.RaisePropertyChanged(ref _currentProgress, value, "CurrentProgress");
				}
			}

			public CompositeProgress(int partCount) {
				if (partCount <= 0)
					throw new ArgumentOutOfRangeException("partCount");

				_parts = new double[partCount];
			}

			public double this[int idx]{get{ return _parts[idx]; } set {
				_parts[idx] = value;
				// Example: with parts 1.0 and 0.5, the average is 0.75, which becomes 75 percent.
				var cur = _parts.Sum() / _parts.Length;
				var newPercent = (int)(cur * 100.0);

				CurrentProgress = Math.Max(0, Math.Min(newPercent,100));
			}
			}
		}
		public async Task<Dictionary<VideoInputAndAnalyticDataSource, List<HourCount>>> RequestCountersAsync(CancellationToken cancellationToken){

			var serverInCounters = Cameras.
				Where(c => c.AnalyticDataSource == CameraAnalyticDataSource.ServerAnalyticsInOut).
				ToList();

			var counters =
				await AnalyticsServerReportRequester.RequestEventsCounters(
					from c in serverInCounters 
					where AvailableAnalyticsSources.
						FirstOrDefault(
							a => c.VideoInput.Маркер.Host.ToString().Contains(a.RealHost.ToString()) 
							&& a.RealIndex == c.VideoInput.Маркер.Номер) 
							!= null
						select c,
					StartTime
				);

			// Cameras that were filtered out or returned no data still get an empty list, so
			// callers can index by every server-counter camera.
			foreach(var c in serverInCounters) {
				if(!counters.ContainsKey(c))
					counters.Add(c, new List<HourCount>());
			}

			return counters;
		}

		ReadOnlyCollection<ReportEvent> FilterChatter(ReadOnlyCollection<ReportEvent> chattered){
			if(this.DebounceInterval <= TimeSpan.Zero)
				return chattered;

			// Keeps the first event for each exact timestamp; apart from being positive, the
			// interval's length has no effect here.
			return chattered.GroupBy(ev => ev.Time).
				Select(g => g.FirstOrDefault()).
				ToList().AsReadOnly();
		}

		static UInt32 GetMask(IEnumerable<ВидеоКлиент.Imp.Видеовход> cameras){
			uint mask = 0;
			foreach(var c in cameras)
				mask |= 1u << c.ПорядковыйНомер;
			return mask;
		}

		Task<ReadOnlyCollection<ReportEvent>> ProcessServer(ВидеоКлиент.Imp.Сервер server, uint cameras, Action<double> progress, CancellationToken cancellationToken){
			return this.ProcessServer(server.Host.Host, server.Host.Port, server.Login, server.Password, cameras, progress, cancellationToken);
		}

		public async Task<ReadOnlyCollection<ReportEvent>> ProcessServer(string host, int port, string username, string password, uint cameraMask, Action<double> onProgress, CancellationToken cancellationToken){

			var tcs = new TaskCompletionSource<ReadOnlyCollection<ReportEvent>>();

			// Cancelling completes tcs as cancelled, so the await below throws instead of waiting
			// for the requester.
			var registration = cancellationToken.Register(() => tcs.TrySetCanceled());

			try {
				using(var requester = new AnalyticEventsRequester(host, port, username, password, cameraMask, EventTypes)){
					await requester.Initialize(StartTime.Date);
					requester.NewEventReceived += ev => {
						// Fraction of the day reached by the event; an event at 06:00 gives 0.25.
						var progress = ev.Time.TimeOfDay.TotalSeconds/(double)(24*60*60);
						onProgress.Invoke(progress);
				 	};
					// Completes tcs on a separate task, so the awaiting code does not continue
					// inside the requester's event callback.
					requester.AllEventsReceived += events => Task.Factory.StartNew(() => tcs.TrySetResult(events), cancellationToken);
					requester.StartGetEventsImages();
					return await tcs.Task;
				}
			} finally {
				registration.Dispose();
			}
		}
	}
}
