// Stand-in for the analytics server (not in the repo) that the analytics plug-in (DominationAnalytics) talks to through the SDK
// stand-in (stubs/NetVideo; protocol at the top of its Sdk.cs). It listens on 127.0.0.1 only, knows the channels
// and users it is started with, takes analytics events (POST /events, one line each: channel;yyyy-MM-ddTHH:mm:ss;type
// where type "in"/"out" is a person counted going in/out), hands them on to the event streams and counts them by
// the hour for the counter reports.
//   mono AnalyticsServer.exe [port] [user:password] [channel;name;realHost;realIndex ...]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AnalyticsServer
{
    public class AnalyticsServer : IDisposable
    {
        private class Event
        {
            public long Id;
            public int Channel;
            public DateTime Time;
            public string Type;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly UdpClient discovery;
        private readonly string user;
        private readonly List<string[]> channels;
        private readonly List<Event> events = new List<Event>();
        private readonly List<Tuple<HttpListenerResponse, int[]>> streams = new List<Tuple<HttpListenerResponse, int[]>>();

        public int Port { get; }

        public AnalyticsServer(int port, string user, IEnumerable<string> channels, int discoveryPort = 5001)
        {
            Port = port;
            this.user = user;
            this.channels = channels.Select(c => c.Split(';')).ToList();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            try
            {
                discovery = new UdpClient(new IPEndPoint(IPAddress.Any, discoveryPort));
                new Thread(AnswerDiscovery) { IsBackground = true }.Start();
            }
            catch (SocketException)
            {
                // another server answers discovery on this machine already
            }
        }

        private void AnswerDiscovery()
        {
            // the address and the name the server goes by (this machine's)
            var answer = Encoding.UTF8.GetBytes("http://127.0.0.1:" + Port + "/\n" + Environment.MachineName);
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    if (Encoding.ASCII.GetString(discovery.Receive(ref from)) == "DISCOVER")
                        discovery.Send(answer, answer.Length, from);
                }
            }
            catch (Exception)
            {
                // closed
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var auth = request.Headers["Authorization"];
                if (auth == null || !auth.StartsWith("Basic ") ||
                    Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) != user)
                {
                    response.StatusCode = 401;
                    response.Close();
                    return;
                }
                var path = request.Url.AbsolutePath.Trim('/');
                if (path == "events" && request.HttpMethod == "POST")
                    Post(new StreamReader(request.InputStream).ReadToEnd(), response);
                else if (path == "events")
                    Subscribe(request.QueryString["channels"], response);
                else if (path == "channels")
                    Write(response, channels.Select(c => c[0] + ";" + c[1] + ";1;" + c[2] + ";" + c[3]));
                else if (path == "counters")
                    Write(response, Counters(int.Parse(request.QueryString["channel"]),
                        DateTime.ParseExact(request.QueryString["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture)));
                else if (path == "images")
                    Image(long.Parse(request.QueryString["id"]), response);
                else
                {
                    response.StatusCode = 404;
                    response.Close();
                }
            }
            catch (Exception)
            {
                response.StatusCode = 400;
                response.Close();
            }
        }

        private static void Write(HttpListenerResponse response, IEnumerable<string> lines)
        {
            var data = Encoding.UTF8.GetBytes(string.Concat(lines.Select(l => l + "\n")));
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        private void Post(string body, HttpListenerResponse response)
        {
            foreach (var line in body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var f = line.Trim().Split(';');
                Event ev;
                lock (events)
                {
                    ev = new Event
                    {
                        Id = events.Count + 1,
                        Channel = int.Parse(f[0]),
                        Time = DateTime.ParseExact(f[1], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                        Type = f[2]
                    };
                    events.Add(ev);
                }
                var text = Encoding.UTF8.GetBytes(ev.Channel + ";" + ev.Time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + ";" + ev.Type + ";" + ev.Id + "\n");
                lock (streams)
                    foreach (var s in streams.ToList())
                        if (s.Item2.Length == 0 || s.Item2.Contains(ev.Channel))
                            try
                            {
                                s.Item1.OutputStream.Write(text, 0, text.Length);
                                s.Item1.OutputStream.Flush();
                            }
                            catch (Exception)
                            {
                                streams.Remove(s);
                            }
            }
            Write(response, new string[0]);
        }

        private void Subscribe(string channelList, HttpListenerResponse response)
        {
            response.SendChunked = true;
            response.OutputStream.Flush();
            var wanted = (channelList ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            lock (streams)
                streams.Add(Tuple.Create(response, wanted));
        }

        /// <summary>The in/out events of a channel counted by the hour of the day.</summary>
        private IEnumerable<string> Counters(int channel, DateTime date)
        {
            List<Event> day;
            lock (events)
                day = events.Where(e => e.Channel == channel && e.Time.Date == date.Date).ToList();
            return day.GroupBy(e => e.Time.Hour).OrderBy(g => g.Key).Select(g =>
                date.Date.AddHours(g.Key).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + ";" +
                g.Count(e => e.Type == "in") + ";" + g.Count(e => e.Type == "out"));
        }

        /// <summary>A blank placeholder picture for an event (the stand-in sees no video).</summary>
        private void Image(long id, HttpListenerResponse response)
        {
            lock (events)
                if (id < 1 || id > events.Count)
                    throw new ArgumentOutOfRangeException(nameof(id));
            using (var bitmap = new Bitmap(64, 48))
            using (var data = new MemoryStream())
            {
                bitmap.Save(data, ImageFormat.Jpeg);
                response.ContentLength64 = data.Length;
                data.WriteTo(response.OutputStream);
            }
            response.Close();
        }

        public void Dispose()
        {
            discovery?.Close();
            listener.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            var user = args.Length > 1 ? args[1] : "admin:admin";
            var channels = args.Length > 2 ? args.Skip(2) : new[] { "0;Channel 0;127.0.0.1;0" };
            using (new AnalyticsServer(port, user, channels))
            {
                Console.WriteLine("analytics server stand-in on 127.0.0.1:" + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
