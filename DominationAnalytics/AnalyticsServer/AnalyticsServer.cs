/*
 * The constructor builds the server's HTTP address from Host and Port. StartCheckingStatus runs
 * RefreshAsync at once and then every StatusCheckPeriod. Each refresh reads the channel list and
 * raises AnalyticsChannelsChanged only when the list differs, then sets IsOnline, which raises
 * ChangedOnlineStatus only on a real change. StartRecievingAnalyticsEventsAsync replaces the one
 * event connection. Each streamed event is turned into an event of the channel's real camera,
 * raised first and given its picture later. The connection field is shared by the stream's threads
 * and the callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Domination.Net;
using NetVideo.Analytics.SDK;
using NetVideo.Analytics.SDK.Types;
using NetVideo.Analytics.Utils.HttpApi;
using vi;

namespace DominationAnalytics.AnalyticsServer
{
    /// <summary>
    /// One analytics server: its channels (asked again every StatusCheckPeriod, which also tells whether it is
    /// online) and its stream of events, handed on as events of the cameras the channels analyse.
    /// </summary>
    public class AnalyticsServer : IAnalyticsServer, IDisposable
    {
        /// <summary>
        /// Static and writable, so the values are shared by every server; a timer reads the period
        /// only when it is created.
        /// </summary>
        public static TimeSpan StatusCheckPeriod = TimeSpan.FromSeconds(10);
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

        private readonly Uri uri;
        private Timer statusTimer;
        private AnalyticsEventsConnection connection;
        /// <summary>
        /// Starts false, so the first refresh that gets an answer raises ChangedOnlineStatus.
        /// </summary>
        private bool isOnline;

        public AnalyticsServer(IAnalyticsServerConnectionInfo connectionInfo)
        {
            ServerConnectionInfo = connectionInfo;
            uri = new Uri("http://" + connectionInfo.Host + ":" + connectionInfo.Port + "/");
            AnalyticsChannels = new ReadOnlyCollection<IAnalyticsChannel>(new List<IAnalyticsChannel>());
        }

        public IAnalyticsServerConnectionInfo ServerConnectionInfo { get; }

        public ReadOnlyCollection<IAnalyticsChannel> AnalyticsChannels { get; private set; }

        public string Name => ServerConnectionInfo.ToString();

        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                if (isOnline == value)
                    return;
                isOnline = value;
                ChangedOnlineStatus?.Invoke(this, new ServerOnlineStatusChangedEventArgs(value));
            }
        }

        public bool IsRecievingAnalyticsEvents => connection != null;

        public event EventHandler ChangedOnlineStatus;
        public event EventHandler AnalyticsChannelsChanged;
        public event Action<VideoAnalyticsEvent> EventRecieved;
        public event Action<EventImage> EventImageRecieved;

        /// <summary>Asks the server for its channels once; false when it does not answer.</summary>
        public async Task<bool> RefreshAsync()
        {
            List<AnalyticsChannelInfo> list;
            try
            {
                list = await new AnalyticServiceHttp().GetChannelsAsync(uri, RequestTimeout, ServerConnectionInfo.UserCredentials).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                IsOnline = false;
                return false;
            }
            var channels = list.Select(c => (IAnalyticsChannel)new AnalyticsChannel
            {
                Index = c.Index, Name = c.Name, IsEnabled = c.IsEnabled, Server = this,
                RealHost = NetAddress.TryParse(c.RealHost), RealIndex = c.RealIndex
            }).ToList();
            // Channels are compared pairwise by position. The same channels in a new order
            // therefore count as a change.
            var changed = channels.Count != AnalyticsChannels.Count || channels.Zip(AnalyticsChannels, (a, b) =>
                a.Index != b.Index || a.Name != b.Name || a.IsEnabled != b.IsEnabled || !Equals(a.RealHost, b.RealHost) || a.RealIndex != b.RealIndex).Any(x => x);
            if (changed)
            {
                AnalyticsChannels = new ReadOnlyCollection<IAnalyticsChannel>(channels);
                AnalyticsChannelsChanged?.Invoke(this, new ServerAnalyticsChannelsChangedEventArgs(AnalyticsChannels));
            }
            // Set after the channels event, so on the first answer the AnalyticsChannelsChanged
            // subscribers still see IsOnline false.
            IsOnline = true;
            return true;
        }

        public void StartCheckingStatus()
        {
            // The task is not awaited. A failure is caught inside RefreshAsync and only turns
            // IsOnline off.
            statusTimer = new Timer(_ => RefreshAsync(), null, TimeSpan.Zero, StatusCheckPeriod);
        }

        public void StopCheckingStatus()
        {
            statusTimer?.Dispose();
            statusTimer = null;
        }

        public void StartRecievingAnalyticsEventsAsync(EventsStreamFilter eventsStreamFilter)
        {
            // Closes any running stream first, so a server has at most one connection.
            StopRecievingEvents();
            var c = new AnalyticsEventsConnection(uri, ServerConnectionInfo.UserCredentials, eventsStreamFilter);
            c.EventReceived += ev => OnEvent(c, ev);
            // Clears the field only if it still holds this connection, so a late disconnect of a
            // replaced stream leaves the newer one in place.
            c.Disconnected += (s, e) => Interlocked.CompareExchange(ref connection, null, c);
            connection = c;
            c.Start();
        }

        private async void OnEvent(AnalyticsEventsConnection c, AnalyticsServerEventInfo ev)
        {
            // An index the server did not list gives Host.Empty and the server's own channel
            // number.
            var channel = AnalyticsChannels.FirstOrDefault(ch => ch.Index == ev.Channel);
            AnalyticsEventType type;
            if (!Enum.TryParse(ev.Type, true, out type))
                type = ev.Type == "in" || ev.Type == "out" ? AnalyticsEventType.EnterOrExit : AnalyticsEventType.Unknown;
            var analyticsEvent = new AnalyticsServerEvent((Host)channel?.RealHost ?? Host.Empty, channel?.RealIndex ?? ev.Channel,
                ev.Timestamp, type, ev.Id.ToString());
            // Subscribers get the event before its picture is fetched. The picture is added to the
            // same object afterwards, or never if the fetch fails.
            EventRecieved?.Invoke(analyticsEvent);
            try
            {
                var image = await c.GetImageAsync(ev).ConfigureAwait(false);
                EventImageRecieved?.Invoke(image);
                using (var stream = new System.IO.MemoryStream(image.Jpeg))
                    analyticsEvent.UpdateImage(new System.Drawing.Bitmap(stream));
            }
            catch (Exception ex)
            {
                // the event stands without its picture
                Trace.WriteLine(ex.Message);
            }
        }

        public void StopRecievingEvents()
        {
            // Taking and clearing the field in one atomic step means concurrent stops dispose a
            // connection only once.
            var c = Interlocked.Exchange(ref connection, null);
            c?.Dispose();
        }

        public void Dispose()
        {
            StopCheckingStatus();
            StopRecievingEvents();
        }
    }
}
