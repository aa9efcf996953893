// Stand-in for the analytics server's SDK (NetVideo.Analytics.SDK), which is not in the repo: the members the
// analytics plug-in (DominationAnalytics) calls, over the plain HTTP/UDP protocol of the analytics-server stand-in
// (stubs/AnalyticsServer):
//   GET  /channels                          one line a channel: index;name;enabled;realHost;realIndex
//   GET  /counters?channel=N&date=yyyy-MM-dd one line an hour: yyyy-MM-ddTHH:mm:ss;ins;outs
//   GET  /events?channels=1,2               a stream of lines: channel;yyyy-MM-ddTHH:mm:ss.fff;type;objectId
//   GET  /images?id=N                       the JPEG of an event
//   UDP  "DISCOVER" to DiscoveryPort        answer: the server's http URI, a line feed, the server's name
// Every HTTP request carries the user by Basic authentication.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetVideo.Analytics.SDK.Types;

namespace NetVideo.Analytics.SDK
{
    public class ServerUser
    {
        public ServerUser(string userName, string userPassword)
        {
            UserName = userName;
            UserPassword = userPassword;
        }

        public string UserName { get; set; }
        public string UserPassword { get; set; }

        internal void Authorize(WebRequest request)
        {
            request.Headers[HttpRequestHeader.Authorization] =
                "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + UserPassword));
        }
    }

    /// <summary>Channels whose events a stream carries (all when empty).</summary>
    public class EventsStreamFilter
    {
        public EventsStreamFilter(params int[] channels)
        {
            Channels = channels;
        }

        public int[] Channels { get; }
    }

    /// <summary>Reads the server's event stream until it ends or is cancelled.</summary>
    public class EventsStreamReader
    {
        private readonly Uri uri;
        private readonly ServerUser credentials;
        private readonly EventsStreamFilter filter;

        public EventsStreamReader(Uri uri, ServerUser credentials, EventsStreamFilter filter)
        {
            this.uri = uri;
            this.credentials = credentials;
            this.filter = filter;
        }

        public event Action<AnalyticsServerEventInfo> EventReceived;

        public async Task StartAsync(CancellationToken token)
        {
            var request = WebRequest.Create(new Uri(uri, "events?channels=" + string.Join(",", filter?.Channels ?? new int[0])));
            credentials?.Authorize(request);
            using (token.Register(request.Abort))
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string line;
                while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                {
                    token.ThrowIfCancellationRequested();
                    var f = line.Split(';');
                    if (f.Length < 4)
                        continue;
                    var ev = new AnalyticsServerEventInfo
                    {
                        Channel = int.Parse(f[0]),
                        Timestamp = DateTime.ParseExact(f[1], "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture),
                        Type = f[2],
                        Id = long.Parse(f[3])
                    };
                    EventReceived?.Invoke(ev);
                }
            }
            token.ThrowIfCancellationRequested();
        }

        /// <summary>The picture of an event that the stream announced.</summary>
        public Task<EventImage> GetImageAsync(AnalyticsServerEventInfo ev)
        {
            return HttpApi.GetAsync(new Uri(uri, "images?id=" + ev.Id), TimeSpan.FromSeconds(15), credentials,
                stream =>
                {
                    var data = new MemoryStream();
                    stream.CopyTo(data);
                    return new EventImage { EventId = ev.Id, Channel = ev.Channel, Timestamp = ev.Timestamp, Jpeg = data.ToArray() };
                });
        }
    }

    public class DiscoveredServerInfo
    {
        public Uri ServerUri { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Asks by UDP who serves analytics and reports each answer.</summary>
    public class ServerDiscovery
    {
        public static int DiscoveryPort = 5001;

        /// <summary>Where the probe goes: the local network's broadcast and this machine.</summary>
        public static IPAddress[] ProbeAddresses = { IPAddress.Broadcast, IPAddress.Loopback };

        public async Task FindDominationAnalyticsServersAsync(Action<DiscoveredServerInfo> found, CancellationToken token)
        {
            using (var udp = new UdpClient(0) { EnableBroadcast = true })
            using (token.Register(udp.Close))
            {
                var probe = Encoding.ASCII.GetBytes("DISCOVER");
                foreach (var address in ProbeAddresses)
                    try
                    {
                        await udp.SendAsync(probe, probe.Length, new IPEndPoint(address, DiscoveryPort)).ConfigureAwait(false);
                    }
                    catch (SocketException)
                    {
                        // no route for the broadcast: the other addresses are still asked
                    }
                var seen = new HashSet<string>();
                while (!token.IsCancellationRequested)
                {
                    UdpReceiveResult answer;
                    try
                    {
                        answer = await udp.ReceiveAsync().ConfigureAwait(false);
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    // the answer: the server's address, then its name on the next line
                    var text = Encoding.UTF8.GetString(answer.Buffer).Split('\n');
                    if (seen.Add(text[0]) && Uri.TryCreate(text[0], UriKind.Absolute, out var serverUri))
                        found(new DiscoveredServerInfo { ServerUri = serverUri, Name = text.Length > 1 ? text[1] : serverUri.Host });
                }
            }
        }
    }
}

namespace NetVideo.Analytics.SDK.Types
{
    public class CounterReport
    {
        public List<CounterReportResult> Results { get; } = new List<CounterReportResult>();
    }

    public class CounterReportResult
    {
        public DateTime IntervalFrom { get; set; }
        public int IntervalInCount { get; set; }
        public int IntervalOutCount { get; set; }
    }

    public class AnalyticsServerEventInfo
    {
        public long Id { get; set; }
        public int Channel { get; set; }
        public DateTime Timestamp { get; set; }
        public string Type { get; set; }
    }

    public class EventImage
    {
        public long EventId { get; set; }
        public int Channel { get; set; }
        public DateTime Timestamp { get; set; }
        public byte[] Jpeg { get; set; }
    }

    public class AnalyticsChannelInfo
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public string RealHost { get; set; }
        public int RealIndex { get; set; }
    }
}

namespace NetVideo.Analytics.Utils.HttpApi
{
    using NetVideo.Analytics.SDK;

    public class AnalyticServiceHttp
    {
        /// <summary>The hourly in/out counts of one channel over one day.</summary>
        public Task<CounterReport> GetCounterReportAsync(Uri server, TimeSpan timeout, DateTime date, int channel, ServerUser user)
        {
            return HttpApi.GetAsync(new Uri(server, "counters?channel=" + channel + "&date=" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                timeout, user, stream =>
                {
                    var report = new CounterReport();
                    foreach (var f in HttpApi.Lines(stream))
                        report.Results.Add(new CounterReportResult
                        {
                            IntervalFrom = DateTime.ParseExact(f[0], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                            IntervalInCount = int.Parse(f[1]),
                            IntervalOutCount = int.Parse(f[2])
                        });
                    return report;
                });
        }

        /// <summary>The server's analytics channels.</summary>
        public Task<List<AnalyticsChannelInfo>> GetChannelsAsync(Uri server, TimeSpan timeout, ServerUser user)
        {
            return HttpApi.GetAsync(new Uri(server, "channels"), timeout, user, stream =>
            {
                var list = new List<AnalyticsChannelInfo>();
                foreach (var f in HttpApi.Lines(stream))
                    list.Add(new AnalyticsChannelInfo
                    {
                        Index = int.Parse(f[0]), Name = f[1], IsEnabled = f[2] == "1", RealHost = f[3], RealIndex = int.Parse(f[4])
                    });
                return list;
            });
        }
    }
}

namespace NetVideo.Analytics.SDK
{
    internal static class HttpApi
    {
        internal static async Task<T> GetAsync<T>(Uri uri, TimeSpan timeout, ServerUser user, Func<Stream, T> read)
        {
            var request = WebRequest.Create(uri);
            request.Timeout = (int)timeout.TotalMilliseconds;
            user?.Authorize(request);
            var responseTask = request.GetResponseAsync();
            if (await Task.WhenAny(responseTask, Task.Delay(timeout)).ConfigureAwait(false) != responseTask)
            {
                request.Abort();
                throw new TimeoutException(uri + " did not answer in " + timeout);
            }
            using (var response = await responseTask.ConfigureAwait(false))
            using (var stream = response.GetResponseStream())
                return read(stream);
        }

        internal static IEnumerable<string[]> Lines(Stream stream)
        {
            var reader = new StreamReader(stream, Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
                if (line.Length > 0)
                    yield return line.Split(';');
        }
    }
}
