/*
 * The private constructor, reached through InitNew, adds a server for each configured connection
 * info and follows the configuration's list of servers. Each server's online and channel changes
 * go to ServerChanged, which starts a stream for a server that came online and then calls
 * updateSources. The filters set by UpdateServersFilter decide which channels each server streams.
 * Every streamed event is passed to all subscribed observers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using commonUtils;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using vi;
using Server = DominationAnalytics.AnalyticsServer.AnalyticsServer;

namespace DominationAnalytics
{
    /// <summary>
    /// The analytics servers of the configuration: each is watched (online, channels), a change refreshes the
    /// configuration's analytics sources, and the events of the channels chosen by the filters are handed on to
    /// the subscribers.
    /// </summary>
    public class AnalyticsServersManager : IAnalyticsServersManager, IDisposable
    {
        private readonly IConfiguration config;
        private readonly Func<Task> updateSources;
        private readonly List<IObserver<VideoAnalyticsEvent>> observers = new List<IObserver<VideoAnalyticsEvent>>();
        private List<FilterEventSettings> filters = new List<FilterEventSettings>();

        public ObservableCollection<IAnalyticsServer> Servers { get; } = new ObservableCollection<IAnalyticsServer>();

        /// <summary>
        /// The initial servers do not call updateSources here; it runs only on later changes. The
        /// filters are still empty, so no stream starts.
        /// </summary>
        private AnalyticsServersManager(IConfiguration config, Func<Task> updateSources)
        {
            this.config = config;
            this.updateSources = updateSources;
            foreach (var info in config.AnalyticsServers)
                AddServer(info);
            config.AnalyticsServers.CollectionChanged += AnalyticsServersOnCollectionChanged;
        }

        public static AnalyticsServersManager InitNew(IConfiguration config, Func<Task> updateSources)
        {
            return new AnalyticsServersManager(config, updateSources);
        }

        /// <summary>
        /// The server's description as it answers now: its channels, and IsOnline false when it does not answer.
        /// </summary>
        public static async Task<IAnalyticsServerDescription> GetAnalyticsServerDescriptionAsync(IAnalyticsServerConnectionInfo connectionInfo)
        {
            // The server is refreshed once, with no timer and no stream, and is returned as the
            // description.
            var server = new Server(connectionInfo);
            await server.RefreshAsync().ConfigureAwait(false);
            return server;
        }

        private void AnalyticsServersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // A reset carries no old items, so every server is removed. The list's new contents
            // are not added here.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var server in Servers.ToList())
                    RemoveServer(server);
                return;
            }
            // A replace is handled as removal of the old infos, then addition of the new ones.
            foreach (var info in args.OldItems?.OfType<IAnalyticsServerConnectionInfo>() ?? Enumerable.Empty<IAnalyticsServerConnectionInfo>())
                RemoveServer(info);
            foreach (var info in args.NewItems?.OfType<IAnalyticsServerConnectionInfo>() ?? Enumerable.Empty<IAnalyticsServerConnectionInfo>())
                AddServer(info);
        }

        public void AddServer(IAnalyticsServerConnectionInfo connectionInfo)
        {
            // An info equal to that of a listed server is ignored.
            if (Servers.Any(s => s.ServerConnectionInfo.Equals(connectionInfo)))
                return;
            var server = new Server(connectionInfo);
            AddServer(server);
            // The status checks start only after the events are hooked, so the first refresh
            // already reaches ServerChanged.
            server.StartCheckingStatus();
        }

        public void AddServer(IAnalyticsServer server)
        {
            server.ChangedOnlineStatus += ServerChanged;
            server.AnalyticsChannelsChanged += ServerChanged;
            server.EventRecieved += OnNext;
            Servers.Add(server);
            StartEvents(server);
        }

        public void RemoveServer(IAnalyticsServerConnectionInfo connectionInfo)
        {
            var server = Servers.FirstOrDefault(s => s.ServerConnectionInfo.Equals(connectionInfo));
            if (server != null)
                RemoveServer(server);
        }

        public void RemoveServer(IAnalyticsServer server)
        {
            server.ChangedOnlineStatus -= ServerChanged;
            server.AnalyticsChannelsChanged -= ServerChanged;
            server.EventRecieved -= OnNext;
            server.StopCheckingStatus();
            server.StopRecievingEvents();
            Servers.Remove(server);
            // The returned task is not awaited.
            updateSources();
        }

        private void ServerChanged(object sender, EventArgs e)
        {
            var server = (IAnalyticsServer)sender;
            // A stream that has ended is restarted only at the server's next online or channels
            // change. If no filter chooses any of the server's channels, StartEvents stops the
            // stream instead.
            if (server.IsOnline && !server.IsRecievingAnalyticsEvents)
                StartEvents(server);
            updateSources();
        }

        /// <summary>
        /// The channels of the events panel's filters: each server streams the events of its chosen channels,
        /// a server that none is chosen of streams none.
        /// </summary>
        public void UpdateServersFilter(List<FilterEventSettings> settings)
        {
            // A null list stops every server's stream.
            filters = settings ?? new List<FilterEventSettings>();
            foreach (var server in Servers)
                StartEvents(server);
        }

        private void StartEvents(IAnalyticsServer server)
        {
            // Joins the chosen channels of all filters for this server. For example, filters with
            // channels 1,2 and 2,3 give one stream of 1,2,3. Each call restarts the stream even if
            // the channels are unchanged.
            var channels = filters.Where(f => server.ServerConnectionInfo.Equals(f.ServerConnectionInfo))
                .SelectMany(f => f.Channels).Distinct().ToArray();
            if (channels.Length == 0)
                server.StopRecievingEvents();
            else
                server.StartRecievingAnalyticsEventsAsync(new EventsStreamFilter(channels));
        }

        public IDisposable Subscribe(IObserver<VideoAnalyticsEvent> observer)
        {
            lock (observers)
                observers.Add(observer);
            // Disposing the returned object removes the observer under the same lock.
            return new DisposableWrapper<IObserver<VideoAnalyticsEvent>>(observer, o => { lock (observers) observers.Remove(o); });
        }

        private void OnNext(VideoAnalyticsEvent ev)
        {
            IObserver<VideoAnalyticsEvent>[] list;
            // A copy is taken under the lock, so an observer can unsubscribe while being called.
            // The calls run on the stream's thread.
            lock (observers)
                list = observers.ToArray();
            foreach (var observer in list)
                observer.OnNext(ev);
        }

        /// <summary>
        /// Stops each server's checks and stream without calling updateSources.
        /// </summary>
        public void Dispose()
        {
            config.AnalyticsServers.CollectionChanged -= AnalyticsServersOnCollectionChanged;
            foreach (var server in Servers.ToList())
            {
                server.StopCheckingStatus();
                server.StopRecievingEvents();
            }
            Servers.Clear();
        }
    }
}
