/*
 * Tests the plug-in's server side against a local AnalyticsServer: the servers manager following
 * the configured server list and passing events on, the Domination sources' connections manager,
 * the description of a server that rejects the user, and network discovery through the find-server
 * view model. Config is an in-memory IConfiguration, and Observer collects the events a manager
 * hands on. StartStandIn starts a server on a free port, and Post feeds it events over HTTP.
 * Process-wide statics that a test changes are put back in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DominationAnalytics;
using DominationAnalytics.PluginLogic;
using DominationAnalytics.Utils;
using NetVideo.Analytics.SDK;
using vi;
using Xunit;

namespace Tests
{
    [Collection("packetConsts")]
    public class PluginTests
    {
        /// <summary>
        /// In-memory IConfiguration whose collections start empty. Updates counts the calls of
        /// UpdateAnalyticSourcesAsync, incremented with Interlocked so that concurrent calls are
        /// all counted.
        /// </summary>
        internal class Config : IConfiguration
        {
            public ObservableCollection<IAnalyticsServerConnectionInfo> AnalyticsServers { get; } = new ObservableCollection<IAnalyticsServerConnectionInfo>();
            public ObservableCollection<AnalyticsSourceType> ActiveAnalyticsSources { get; } = new ObservableCollection<AnalyticsSourceType>();
            public ObservableCollection<AnalyticsSourceType> AvailableAnalyticsSources { get; } = new ObservableCollection<AnalyticsSourceType>();
            public ObservableCollection<DominationSourceType> DominationSources { get; } = new ObservableCollection<DominationSourceType>();
            public int Updates;
            public Task UpdateAnalyticSourcesAsync() { Interlocked.Increment(ref Updates); return Task.FromResult(0); }
            public void Dispose() { }
        }

        /// <summary>
        /// Queues each event it is given, so a test can wait for one with a timeout through
        /// TryTake.
        /// </summary>
        class Observer : IObserver<VideoAnalyticsEvent>
        {
            public readonly BlockingCollection<VideoAnalyticsEvent> Events = new BlockingCollection<VideoAnalyticsEvent>();
            public void OnNext(VideoAnalyticsEvent value) => Events.Add(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        internal static AnalyticsServer.AnalyticsServer StartStandIn(out int port)
        {
            port = ObserverTests.FreePort();
            return new AnalyticsServer.AnalyticsServer(port, "admin:secret", new[] { "0;Вход;127.0.0.1:7000;3" }, ObserverTests.FreePort());
        }

        internal static void Post(int port, string lines)
        {
            using (var client = new WebClient())
            {
                // Basic authorization with the same admin:secret the server is started with.
                // UploadString posts the lines to /events and throws a WebException on an error
                // status.
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret"));
                client.UploadString("http://127.0.0.1:" + port + "/events", lines);
            }
        }

        [Fact]
        public void ServersManagerHandsOnTheChosenChannelsEventsAsTheCamerasEvents()
        {
            using (StartStandIn(out var port))
            {
                var config = new Config();
                // The manager follows config.AnalyticsServers: adding info below creates its
                // server entry, and removing it drops the entry.
                var manager = AnalyticsServersManager.InitNew(config, config.UpdateAnalyticSourcesAsync);
                var observer = new Observer();
                manager.Subscribe(observer);
                var info = new AnalyticsServerConnectionInfo("127.0.0.1", port, new ServerUser("admin", "secret"));
                config.AnalyticsServers.Add(info);
                try
                {
                    var server = Assert.Single(manager.Servers);
                    for (var i = 0; i < 100 && !server.IsOnline; i++)
                        Thread.Sleep(50);
                    Assert.True(server.IsOnline);
                    Assert.True(config.Updates > 0);
                    var channel = Assert.Single(server.AnalyticsChannels);
                    Assert.Equal(3, channel.RealIndex);

                    manager.UpdateServersFilter(new System.Collections.Generic.List<FilterEventSettings>
                        { new FilterEventSettings { ServerConnectionInfo = info, Channels = { 0 } } });
                    VideoAnalyticsEvent ev = null;
                    // The event is posted again on each of up to 50 rounds of 100 ms waits, so an
                    // event posted before the filter reaches the server does not leave the test
                    // waiting in vain.
                    for (var i = 0; i < 50 && ev == null; i++)
                    {
                        Post(port, "0;2026-12-14T10:15:00;CrossLine");
                        observer.Events.TryTake(out ev, 100);
                    }
                    Assert.NotNull(ev);
                    Assert.Equal(AnalyticsEventType.CrossLine, ev.EventType);
                    // The event carries the channel entry's RealIndex 3 and host, not the server's
                    // own channel 0, so the manager hands it on as the camera's event.
                    Assert.Equal(3, ev.ChannelID);
                    Assert.Equal("127.0.0.1:7000", ev.Host.ToString());

                    config.AnalyticsServers.Remove(info);
                    Assert.Empty(manager.Servers);
                }
                finally
                {
                    manager.Dispose();
                }
            }
        }

        /// <summary>The Domination sources' connections manager as the plug-in makes it, with the client's services; the source lists a port that nothing listens on yet.</summary>
        static void WithSourcesManager(Action<ObservableCollection<DominationSourceType>, DominationSourceType, int> job) =>
            ClientStartTests.СФормой(форма =>
            {
                var sources = new ObservableCollection<DominationSourceType>();
                var owned = new List<IDisposable>();
                // InitNew adds the disposables it creates to owned, and the finally block disposes
                // them after the job.
                DominationAnalyticsConnectionsManager.InitNew(new ReadOnlyObservableCollection<DominationSourceType>(sources), форма.создатьСервисы(), owned);
                var port = ObserverTests.FreePort();
                try { job(sources, new DominationSourceType { Host = Domination.Net.NetAddress.Create("127.0.0.1", port), Index = 0 }, port); }
                finally { owned.ForEach(o => o.Dispose()); }
            });

        [Fact]
        public void ASourceAddedAgainKeepsItsConnection() =>
            WithSourcesManager((sources, source, port) =>
            {
                sources.Add(source);
                // The test passes when the second Add of the same source returns without throwing.
                sources.Add(source); // a re-login reads the saved sources into the list again
            });

        [Fact]
        public void ARemovedSourceIsNotReconnectedByItsPendingRetry() =>
            WithSourcesManager((sources, source, port) =>
            {
                sources.Add(source);
                Thread.Sleep(1000); // the connect is refused: a retry is due 5 s later
                sources.Remove(source);
                // The port is only listened on now, so a connect that arrives during the wait
                // below can only come from the removed source's retry.
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                try
                {
                    // Seven seconds outlast the retry due 5 s after the refused connect. Pending
                    // stays false only if no connect reached the listener.
                    Thread.Sleep(7000);
                    Assert.False(listener.Pending());
                }
                finally { listener.Stop(); }
            });

        [Fact]
        public void ServerThatRefusesTheUserIsOffline()
        {
            using (StartStandIn(out var port))
            {
                // The password for admin is wrong, so the description must come back offline with
                // no channels rather than fail. Result blocks until it does.
                var description = AnalyticsServersManager.GetAnalyticsServerDescriptionAsync(
                    new AnalyticsServerConnectionInfo("127.0.0.1", port, new ServerUser("admin", "wrong"))).Result;
                Assert.False(description.IsOnline);
                Assert.Empty(description.AnalyticsChannels);
            }
        }

        [Fact]
        public void AServerFoundOnTheNetworkIsAddedWithTheOperatorsUser()
        {
            var port = ObserverTests.FreePort();
            var discoveryPort = ObserverTests.FreePort();
            // The discovery settings and the synchronization context are process-wide, so the old
            // values are kept and put back in finally for the other tests.
            var oldPort = ServerDiscovery.DiscoveryPort;
            var oldAddresses = ServerDiscovery.ProbeAddresses;
            var oldContext = SynchronizationContext.Current;
            ServerDiscovery.DiscoveryPort = discoveryPort;
            // Probes only loopback on its own free port, so only the server started below can
            // answer.
            ServerDiscovery.ProbeAddresses = new[] { IPAddress.Loopback };
            // the view model hands found servers on through the context it is made in (the thread pool's here)
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                using (new AnalyticsServer.AnalyticsServer(port, "admin:secret", new[] { "0;Вход;127.0.0.1:7000;3" }, discoveryPort))
                {
                    var config = new Config();
                    // the servers dialog's "Найти" view: the search starts with the view
                    var vmType = typeof(IConfiguration).Assembly.GetType("DominationAnalytics.AnalyticsServer.ViewModels.FindAnalyticsServerVm");
                    // The view model is made with the config, the description getter the plug-in
                    // uses, and null, and it starts its search at once. FoundedServers fills as
                    // servers answer.
                    var vm = Activator.CreateInstance(vmType, new object[] { config,
                        new Func<IAnalyticsServerConnectionInfo, Task<IAnalyticsServerDescription>>(AnalyticsServersManager.GetAnalyticsServerDescriptionAsync), null });
                    var found = (System.Collections.IList)vmType.GetProperty("FoundedServers").GetValue(vm);
                    Assert.True(ClientStartTests.ЖдатьПока(() => found.Count > 0));
                    var server = (DominationAnalytics.AnalyticsServer.AnalyticsServerVm)found[0];
                    Assert.Equal(port, server.ServerConnectionInfo.Port);

                    // Choosing the found server, typing the password and running the add command
                    // must put one entry into config.AnalyticsServers. That entry holds the
                    // server's host and port, the user admin and the typed password.
                    vmType.GetProperty("SelectedServer").SetValue(vm, server);
                    vmType.GetProperty("Password").SetValue(vm, "secret");
                    ((System.Windows.Input.ICommand)vmType.GetProperty("AddAnalyticsServersCommand").GetValue(vm)).Execute(null);

                    var added = Assert.Single(config.AnalyticsServers);
                    Assert.Equal("127.0.0.1:" + port + ":admin:secret", added.Host + ":" + added.Port + ":" + added.UserCredentials.UserName + ":" + added.UserCredentials.UserPassword);
                }
            }
            finally
            {
                ServerDiscovery.DiscoveryPort = oldPort;
                ServerDiscovery.ProbeAddresses = oldAddresses;
                SynchronizationContext.SetSynchronizationContext(oldContext);
            }
        }
    }
}
