/*
 * Keeps one network connection per configured analytics source and republishes the analytics
 * events they deliver to any number of observers. The constructor opens connections for the
 * current config and then follows its Add, Remove and Reset changes. Each ConnectionWrapper owns
 * one TControlClient and drives it through open, accept, login and a subscribe command, reopening
 * it 5 seconds after a failed attempt or a disconnect. Events whose channel matches the wrapper's
 * camera index go to all observers. I-frames from the same connection are decoded into the shared
 * ImageCache, so start events lacking a picture can be given one by timestamp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using commonUtils;
using Connections;
using Decoders;
using Domination.Net;
using DominationAnalytics.Utils;
using packetParser;
using vi;
using ВидеоКлиент;

namespace DominationAnalytics.PluginLogic
{
    public class DominationAnalyticsConnectionsManager : IVideoAnalyticsSource, IDisposable
    {

        private readonly ILoginManager loginManager;
        private readonly ILogSystem logSystem;
        private readonly ReadOnlyObservableCollection<DominationSourceType> config;
        private readonly ImageCache imageCache;

        /// <summary>
        /// Worker that runs connected clients. A client is added once its connection attempt
        /// succeeds and removed when its wrapper is disposed; Dispose aborts the worker.
        /// </summary>
        private readonly MultiClientWorkThread clientList;

        private readonly List<IObserver<VideoAnalyticsEvent>> observers = new List<IObserver<VideoAnalyticsEvent>>();

        /// <summary>
        /// Keyed by source. Each entry owns its connection and is disposed when it is removed from
        /// here.
        /// </summary>
        private readonly Dictionary<DominationSourceType, ConnectionWrapper> _subscriptions =
            new Dictionary<DominationSourceType, ConnectionWrapper>();


        private DominationAnalyticsConnectionsManager(ILoginManager loginManager, ILogSystem logSystem, ReadOnlyObservableCollection<DominationSourceType> config, ImageCache imageCache)
        {
            this.loginManager = loginManager;
            this.logSystem = logSystem;
            this.config = config;
            this.imageCache = imageCache;

            this.clientList = new MultiClientWorkThread("AnalyticsConnectionsList", logSystem, false);
            
            // Distinct keeps one connection per source; a later Add event that repeats an
            // existing source keeps its connection too.
            AddCams(config.Distinct());
            loginManager.OnReLogin += LoginManager_ReLogin;
            ((INotifyCollectionChanged)config).CollectionChanged += ConfigOnCollectionChanged;
        }

        private void AddCams(IEnumerable<DominationSourceType> list)
        {
            foreach (var cam in list)
            {
                if (_subscriptions.ContainsKey(cam))
                    continue;
                var netAddress = cam.Host;
                // The wrapper opens the connection in its own constructor, so connecting starts as
                // soon as the source is added.
                _subscriptions.Add(cam, new ConnectionWrapper(new Clients.TControlClient(netAddress, logSystem, new MemoryWatcher()), netAddress, cam.Index, this));
            }
        }

        private void RemoveCams(IEnumerable<DominationSourceType> list)
        {
            foreach (var cam in list)
            {
                ConnectionWrapper subscription;
                if (_subscriptions.TryGetValue(cam, out subscription))
                {
                    _subscriptions.Remove(cam);
                    subscription.Dispose();
                }
            }
        }

        /// <summary>
        /// Observers are kept in a list under its lock; disposing the returned wrapper removes
        /// the observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<VideoAnalyticsEvent> observer)
        {
            lock (observers)
                observers.Add(observer);
            return new DisposableWrapper<IObserver<VideoAnalyticsEvent>>(observer, _observer => { lock (observers) observers.Remove(_observer); });
        }

        /// <summary>
        /// Events come from connection threads; the loop goes over a copy of the list, so an
        /// observer may subscribe or unsubscribe meanwhile.
        /// </summary>
        private void OnNext(VideoAnalyticsEvent current)
        {
            IObserver<VideoAnalyticsEvent>[] list;
            lock (observers)
                list = observers.ToArray();
            foreach (var observer in list)
                observer.OnNext(current);
        }

        /// <summary>
        /// Used when a server refuses a connection. Every observer gets the same exception, through
        /// a copy of the list as in OnNext.
        /// </summary>
        private void OnError(Exception exception)
        {
            IObserver<VideoAnalyticsEvent>[] list;
            lock (observers)
                list = observers.ToArray();
            foreach (var observer in list)
                observer.OnError(exception);
        }


        private void ConfigOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Replace and Move actions match no case and leave the connections unchanged.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddCams(args.NewItems.OfType<DominationSourceType>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveCams(args.OldItems.OfType<DominationSourceType>());
                    break;
                // Reset disposes every wrapper and empties the map without reading the collection
                // again.
                case NotifyCollectionChangedAction.Reset:
                    foreach (var connectionsWrapper in _subscriptions.Values)
                    {
                        connectionsWrapper.Dispose();
                    }
                    _subscriptions.Clear();
                    break;
            }
        }

        private void LoginManager_ReLogin()
        {

        }

        #region IDisposable Support

        /// <summary>
        /// Handlers are detached first, so no config change can add a connection while the wrappers
        /// are being closed. The worker is aborted last, after every wrapper has removed its client
        /// from it.
        /// </summary>
        public void Dispose()
        {
            loginManager.OnReLogin -= LoginManager_ReLogin;
            ((INotifyCollectionChanged)config).CollectionChanged -= ConfigOnCollectionChanged;
            foreach (var subscription in _subscriptions.Values)
            {
                subscription.Dispose();
            }
            _subscriptions.Clear();
            clientList.Abort();
        }


        #endregion

        /// <summary>
        /// Resolves the three required services and throws if any is missing, before anything is
        /// created. The cache and the manager are appended to disposableObjects, cache first, and
        /// the caller owns their disposal; the manager's Dispose does not dispose the cache.
        /// </summary>
        public static DominationAnalyticsConnectionsManager InitNew(ReadOnlyObservableCollection<DominationSourceType> config, IServiceProvider serviceProvider, List<IDisposable> disposableObjects)
        {
            var loginManager = serviceProvider.GetService(typeof(ILoginManager)) as ILoginManager;
            if (loginManager == null)
                throw new Exception("ILoginManager service couldn't be found");

            var logSystem = serviceProvider.GetService(typeof(ILogSystem)) as ILogSystem;
            if (logSystem == null)
                throw new Exception("ILogSystem service couldn't be found");

            var decoderManager = serviceProvider.GetService(typeof(IDecodersManager)) as IDecodersManager;
            if (decoderManager == null)
                throw new Exception("IDecodersManager service couldn't be found");


            var imageCache = new ImageCache(decoderManager);

            var analyticsConnectionsManager = new DominationAnalyticsConnectionsManager(loginManager, logSystem, config, imageCache);

            disposableObjects.Add(imageCache);
            disposableObjects.Add(analyticsConnectionsManager);

            return analyticsConnectionsManager;
        }


        /// <summary>
        /// Owns one TControlClient for one source and camera index. Control is event driven: a
        /// successful connect registers the client with the worker, acceptance triggers login, and
        /// login sends the subscribe command. A failed attempt or a disconnect schedules a reopen
        /// after 5 seconds.
        /// </summary>
        private class ConnectionWrapper
        {
            private readonly Clients.TControlClient connection;
            private readonly NetAddress host;
            private readonly int camIndex;

            private readonly DominationAnalyticsConnectionsManager context;
            /// <summary>
            /// Guarded by the connection's SyncRoot. The delayed reopen callbacks check it before
            /// calling Open.
            /// </summary>
            private bool disposed;

            public ConnectionWrapper(Clients.TControlClient connection, NetAddress host, int camIndex, DominationAnalyticsConnectionsManager context)
            {
                this.connection = connection;
                this.host = host;
                this.camIndex = camIndex;
                this.context = context;

                // Handlers are attached before Open, so callbacks raised by the opening connection
                // find them in place.
                connection.VideoAnalytics += ClientOnVideoAnalytics;
                connection.ImageRecieved += ClientOnImageRecieved;

                connection.ConnectionAttemptCompleted += ClientOnConnectionCompleted;
                connection.DisconnectCompleted += ConnectionOnDisconnectCompleted;
                connection.AcceptCompleted += ConnectionOnAcceptCompleted;
                connection.AcceptFailed += ClientOnAcceptFailed;

                connection.LoginCompleted += DoSubscription;

                connection.Open();
            }

            public void Dispose()
            {
                connection.VideoAnalytics -= ClientOnVideoAnalytics;
                connection.ImageRecieved -= ClientOnImageRecieved;
                connection.ConnectionAttemptCompleted -= ClientOnConnectionCompleted;
                connection.DisconnectCompleted -= ConnectionOnDisconnectCompleted;
                connection.AcceptCompleted -= ConnectionOnAcceptCompleted;
                connection.AcceptFailed -= ClientOnAcceptFailed;
                connection.LoginCompleted -= DoSubscription;

                // Closed here, as the worker may already be stopped or not yet hold the connection;
                // a reconnect already delayed by 5 seconds then finds the wrapper disposed.
                using (TimedLock.Lock(connection.SyncRoot))
                {
                    disposed = true;
                    connection.Close();
                }
                // Removal from the worker comes after Close, once no delayed reopen can run.
                context.clientList.RemoveClient(connection);
            }

            private void ConnectionOnAcceptCompleted(TTCPClient sender)
            {
                // Only an accepted connection logs in, using the login manager's current name and
                // password.
                if (sender.Accepted)
                    sender.Login(context.loginManager.Name, context.loginManager.Password, false);
            }

            private void ClientOnAcceptFailed(Clients.TControlClient sender)
            {
                // The message names the host and is sent to every observer through OnError. No
                // reopen is scheduled here.
                var error = $"Превышен лимит подключений на сервере \"{host}\"";
                context.OnError(new Exception(error));
            }

            private void ClientOnConnectionCompleted(Clients.TControlClient sender)
            {
                if (sender.Connected)
                {
                    context.clientList.AddClient(sender);
                }
                else
                {
                    // A failed attempt is retried after 5 seconds on a task continuation. The
                    // disposed check under the client's lock keeps a removed source from
                    // reconnecting.
                    Task.Delay(TimeSpan.FromSeconds(5)).ContinueWith(t => { using (TimedLock.Lock(sender.SyncRoot)) if (!disposed) sender.Open(); });
                }
            }

            private void ConnectionOnDisconnectCompleted(Clients.TControlClient controlClient)
            {
                // Same delayed reopen as for a failed attempt. The client is not removed from the
                // worker here.
                Task.Delay(TimeSpan.FromSeconds(5)).ContinueWith(t => { using (TimedLock.Lock(controlClient.SyncRoot)) if (!disposed) controlClient.Open(); });
            }

            private void DoSubscription(Clients.TControlClient sender)
            {
                // Sent after each successful login, so a reconnect subscribes again. The argument
                // is the camera index plus 0x108 as decimal text: camIndex 2 gives 266, sent as
                // "266".
                sender.SendCommand(0x0B, (0x108 + camIndex).ToString());
            }

            private void ClientOnImageRecieved(Clients.TControlClient sender)
            {
                // Only I-frames are passed to the cache, which decodes each buffer by itself.
                if (!PacketTypeHelper.IsIFrame(sender.OutBuffer.PacketType))
                    return;

                // The header time plus the connection's TimeOffset is computed as long, then cast
                // to uint for TimeConverter. ImageCache does the same for frames decoded
                // elsewhere.
                var timeIndex = (long)sender.OutBuffer.ImageHeader.time + sender.TimeOffset;
                var timestampUtc = global::Utils.TimeConverter.timeIndex2time((uint)timeIndex);
                // Keyed by the client's Host and this wrapper's camera index, the same key
                // UpdateImageAsync builds below.
                context.imageCache.Put(sender.Host, camIndex, timestampUtc, sender.OutBuffer);
            }

            private void ClientOnVideoAnalytics(IClient sender, VideoAnalyticsEvent vaEvent)
            {
                // Events on other channels are dropped, so each wrapper forwards only its own
                // camera's events.
                if (vaEvent.ChannelID != camIndex)
                    return;

                // Observers get the event before any picture is attached. The image arrives later
                // through the UpdateImage callback, possibly after they have handled the event.
                context.OnNext(vaEvent);

                if (!vaEvent.IsStart)
                    return;

                if (vaEvent is DominationFaceEvent || vaEvent.Image != null)
                    return;

                // The cache answers at once from its latest frame if that frame lies within 5
                // seconds of the event timestamp. Otherwise it waits for a later frame, so the
                // callback may run on another thread.
                context.imageCache.UpdateImageAsync(sender.Host, camIndex, vaEvent.Timestamp, vaEvent.UpdateImage);
            }
        }

    }
}
