// Stand-in for an Axis PTZ camera's HTTP interface (VAPIX): answers the requests AxisService's
// AxisCameraConnection sends (ptz.cgi, ptzconfig.cgi, ptzqueue.cgi, param.cgi,
// param_authenticate.cgi) on 127.0.0.1 and records what it was told.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;

namespace AxisCamera
{
    public class Preset
    {
        public int Number;
        public string Name;
        public int Time;
    }

    public class Camera
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string user, password;
        private readonly List<string> queue = new List<string>();
        private readonly List<string> told = new List<string>();

        public List<Preset> Presets = new List<Preset>();
        public bool RandomEnabled;
        public int ControlSeconds = 60;
        public int QueryPeriod = 1;
        /// <summary>So many control requests are answered with a server error before the queue answers again.</summary>
        public int QueueFailures;
        public int CurrentPreset;
        public bool GuardTourRunning;

        /// <summary>
        /// Each command as it came: "goto 3", "request root", "drop root", "guard yes", "move rpan=-50"...
        /// </summary>
        public event Action<string> Told;

        public Camera(int port, string user, string password)
        {
            this.user = user;
            this.password = password;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            // Only Basic credentials are checked here, while a real Axis camera can also be set to
            // ask for Digest authentication.
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
        }

        public string[] Commands
        {
            get { lock (told) return told.ToArray(); }
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(onContext, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void onContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(onContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            var identity = ctx.User?.Identity as HttpListenerBasicIdentity;
            if (identity == null || identity.Name != user || identity.Password != password)
            {
                reply(ctx, 401, "");
                return;
            }
            int status = 200;
            string body;
            lock (this)
                body = answer(ctx.Request.Url.AbsolutePath, ctx.Request.QueryString, identity.Name, ref status);
            reply(ctx, status, body);
        }

        private string answer(string path, NameValueCollection q, string who, ref int status)
        {
            switch (path)
            {
                case "/axis-cgi/com/ptz.cgi":
                    // The info answer is a fixed list of six commands, whatever is asked; a real
                    // camera lists the commands its own model supports.
                    if (q["info"] != null)
                        return "Available commands and their arguments for camera 1:\r\ngotoserverpresetno=<int>\r\nquery=presetposcam\r\nrpan=<int>\r\nrtilt=<int>\r\nrzoom=<int>\r\nrfocus=<int>\r\n";
                    if (q["query"] == "presetposcam")
                        return "Preset Positions for camera 1\r\n" + string.Concat(Presets.Select(p => "presetposno" + p.Number + "=" + p.Name + "\r\n"));
                    if (q["gotoserverpresetno"] != null)
                    {
                        int n = int.Parse(q["gotoserverpresetno"]);
                        if (!Presets.Any(p => p.Number == n))
                            return "Error:\r\nPreset " + n + " is not defined\r\n";
                        // Going to a preset only records its number and the command; a real camera
                        // turns its head to the stored position.
                        CurrentPreset = n;
                        tell("goto " + n);
                        return "";
                    }
                    var moves = q.AllKeys.Where(k => k != "camera").Select(k => k + "=" + q[k]).ToArray();
                    if (moves.Length == 0)
                        break;
                    // Relative moves are only recorded, with parameter names and values taken as
                    // they come; a real camera pans, tilts, zooms or focuses.
                    tell("move " + string.Join("&", moves));
                    return "";
                case "/axis-cgi/com/ptzconfig.cgi":
                    if (q["setserverpresetno"] == null)
                        break;
                    int no = int.Parse(q["setserverpresetno"]);
                    if (!Presets.Any(p => p.Number == no))
                        Presets.Add(new Preset { Number = no, Name = "Preset " + no });
                    tell("set " + no);
                    return "";
                case "/axis-cgi/com/ptzqueue.cgi":
                    if (q["control"] == "request")
                    {
                        if (QueueFailures > 0)
                        {
                            QueueFailures--;
                            status = 500;
                            return "";
                        }
                        if (!queue.Contains(who))
                            queue.Add(who);
                        tell("request " + who);
                        int pos = queue.IndexOf(who) + 1;
                        return "Queued requests for camera 1:  <a name=\"" + pos + "\"></a><a name=\"" + (pos == 1 ? ControlSeconds : 0)
                            + "\"></a><a name=\"" + QueryPeriod + "\"></a><br>\r\n";
                    }
                    if (q["control"] == "drop")
                    {
                        queue.Remove(who);
                        tell("drop " + who);
                        return "";
                    }
                    break;
                case "/axis-cgi/admin/param.cgi":
                    if (q["action"] != "list" || q["group"] != "Sequence")
                        break;
                    var sb = new StringBuilder("root.Sequence.S0.RandomEnabled=" + (RandomEnabled ? "yes" : "no") + "\r\n");
                    for (int i = 0; i < Presets.Count; i++)
                    {
                        string s = "root.Sequence.S0.Source.S" + i + ".";
                        sb.Append(s + "Type=Preset\r\n" + s + "Number=" + Presets[i].Number + "\r\n" + s + "Time=" + Presets[i].Time + "\r\n");
                    }
                    return sb.ToString();
                case "/axis-cgi/operator/param_authenticate.cgi":
                    string running = q["root.GuardTour.G0.Running"];
                    if (q["action"] != "update" || running == null)
                        break;
                    // Starting or stopping the guard tour only sets this flag; a real camera then
                    // moves through its tour's presets on its own.
                    GuardTourRunning = running == "yes";
                    tell("guard " + running);
                    return "OK\r\n";
            }
            status = 404;
            return "";
        }

        private void tell(string command)
        {
            lock (told)
                told.Add(command);
            Told?.Invoke(command);
        }

        private static void reply(HttpListenerContext ctx, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
