// Stand-in for an ONVIF camera (a device, not rebuilt): a small HTTP server on 127.0.0.1 that
// answers the SOAP requests the client sends (device, device IO, media, PTZ, imaging, analytics)
// from its own state: clock, presets and position, relays and inputs, image settings, encoders,
// motion cells. WS-Security digests are checked against its account and clock. WS-Discovery probes are
// answered on UDP 3702 of this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OnvifCamera
{
    public class Camera : IDisposable
    {
        public static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        public static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        public static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
        public static readonly XNamespace Tmd = "http://www.onvif.org/ver10/deviceIO/wsdl";
        public static readonly XNamespace Trt = "http://www.onvif.org/ver10/media/wsdl";
        public static readonly XNamespace Tptz = "http://www.onvif.org/ver20/ptz/wsdl";
        public static readonly XNamespace Timg = "http://www.onvif.org/ver20/imaging/wsdl";
        public static readonly XNamespace Tan = "http://www.onvif.org/ver20/analytics/wsdl";
        public static readonly XNamespace Ter = "http://www.onvif.org/ver10/error";
        static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        private readonly TcpListener _listener;
        private readonly UdpClient _discovery;
        private readonly object _sync = new object();

        public string UserName = "admin";
        public string Password = "admin";
        /// <summary>The camera's clock runs this far from the machine's.</summary>
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public int RebootCount;
        public readonly List<string> Requests = new List<string>();

        public float Pan, Tilt, Zoom, PanSpeed, TiltSpeed, ZoomSpeed;
        public float HomePan, HomeTilt, HomeZoom;
        public readonly Dictionary<string, (string Name, float Pan, float Tilt, float Zoom)> Presets = new Dictionary<string, (string, float, float, float)>();
        private int _nextPreset = 1;

        public readonly Dictionary<string, bool> RelayActive = new Dictionary<string, bool> { { "relay0", false }, { "relay1", false } };
        public readonly Dictionary<string, (string Mode, string Delay, string Idle)> RelaySettings = new Dictionary<string, (string, string, string)>
        {
            { "relay0", ("Bistable", "PT1S", "open") }, { "relay1", ("Monostable", "PT5S", "closed") }
        };
        public readonly Dictionary<string, string> InputIdleStates = new Dictionary<string, string> { { "input0", "open" }, { "input1", "closed" } };

        public float Brightness = 50, Contrast = 50, Sharpness = 30;
        public float FocusSpeed;

        public int Width = 1920, Height = 1080, FrameRate = 25, Bitrate = 4096, GovLength = 50;
        public float Quality = 70;
        public string HttpPortList = "80";
        public int RtspPort = 554;
        public string Address = "192.168.0.90";
        public bool Dhcp;

        public int Columns = 22, Rows = 15;
        public string MotionMask = "1wA=";
        public int MotionSensitivity = 50;

        public int Port { get; }

        /// <summary>UDP port answering WS-Discovery probes: 3702 of this machine, bound with address reuse, so that a
        /// probe to the loopback broadcast reaches every camera stand-in running here.</summary>
        public int DiscoveryPort { get; } = 3702;

        public Camera(int port = 0)
        {
            // Listens only on the loopback address, on a free port when 0 is passed, where a real
            // device serves HTTP on its network address.
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
            _discovery = new UdpClient();
            _discovery.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _discovery.Client.Bind(new IPEndPoint(IPAddress.Any, DiscoveryPort));
            Task.Run(DiscoveryLoop);
        }

        public DateTime Now => DateTime.UtcNow + ClockOffset;

        public void Dispose()
        {
            _listener.Stop();
            _discovery.Close();
        }

        /// <summary>
        /// Answers a Probe for network video transmitters with a ProbeMatch naming this camera's
        /// device service.
        /// </summary>
        private async Task DiscoveryLoop()
        {
            XNamespace a = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
            XNamespace d = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
            while (true)
            {
                UdpReceiveResult received;
                try { received = await _discovery.ReceiveAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                try
                {
                    var probe = XDocument.Parse(Encoding.UTF8.GetString(received.Buffer));
                    // Only probes naming NetworkVideoTransmitter are answered, and any Scopes in
                    // the probe are ignored; under WS-Discovery a probe without Types matches
                    // every device, but here it gets no reply.
                    var types = (string)probe.Root.Element(S + "Body").Element(d + "Probe")?.Element(d + "Types") ?? "";
                    if (!types.Contains("NetworkVideoTransmitter")) continue;
                    var messageId = (string)probe.Root.Element(S + "Header").Element(a + "MessageID");
                    // A fresh endpoint uuid is made for each reply, whereas a WS-Discovery device
                    // keeps one stable endpoint address.
                    var reply = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "a", a), new XAttribute(XNamespace.Xmlns + "d", d),
                        new XElement(S + "Header", new XElement(a + "Action", "http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches"),
                            new XElement(a + "MessageID", "uuid:" + Guid.NewGuid()), new XElement(a + "RelatesTo", messageId)),
                        new XElement(S + "Body", new XElement(d + "ProbeMatches", new XElement(d + "ProbeMatch",
                            new XElement(a + "EndpointReference", new XElement(a + "Address", "urn:uuid:" + Guid.NewGuid())),
                            new XElement(d + "Types", "dn:NetworkVideoTransmitter"),
                            new XElement(d + "Scopes", "onvif://www.onvif.org/type/video_encoder onvif://www.onvif.org/name/StandIn onvif://www.onvif.org/hardware/PTZ-1"),
                            new XElement(d + "XAddrs", "http://127.0.0.1:" + Port + "/onvif/device_service"),
                            new XElement(d + "MetadataVersion", 1)))));
                    var bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
                    await _discovery.SendAsync(bytes, bytes.Length, received.RemoteEndPoint).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                // The request line and path are never looked at, so every service URL reaches the
                // same dispatcher, unlike a device that routes by service path.
                var request = ReadHttpRequest(stream);
                var (status, envelope) = Answer(request);
                var body = Encoding.UTF8.GetBytes(envelope);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/soap+xml; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        /// Only a Content-Length body is read; a chunked request body, which HTTP/1.1 servers
        /// accept, is not decoded here.
        /// </summary>
        private static string ReadHttpRequest(Stream stream)
        {
            var buffer = new List<byte>();
            int headerEnd = -1, length = 0;
            var chunk = new byte[4096];
            while (true)
            {
                var n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0) break;
                buffer.AddRange(chunk.Take(n));
                if (headerEnd < 0)
                {
                    var text = Encoding.ASCII.GetString(buffer.ToArray());
                    headerEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (headerEnd >= 0)
                    {
                        var line = text.Substring(0, headerEnd).Split('\n').FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                        length = line == null ? 0 : int.Parse(line.Substring(15).Trim());
                        headerEnd += 4;
                    }
                }
                if (headerEnd >= 0 && buffer.Count >= headerEnd + length) break;
            }
            return Encoding.UTF8.GetString(buffer.ToArray(), Math.Max(headerEnd, 0), Math.Max(buffer.Count - Math.Max(headerEnd, 0), 0));
        }

        /// <summary>Answers one SOAP envelope: the HTTP status and the reply envelope.</summary>
        public (string Status, string Envelope) Answer(string soap)
        {
            XElement op;
            XDocument doc;
            try
            {
                doc = XDocument.Parse(soap);
                op = doc.Root.Element(S + "Body").Elements().First();
            }
            catch (Exception)
            {
                return ("400 Bad Request", Fault("Sender", "WellFormed", "Request is not a SOAP envelope"));
            }
            lock (_sync)
            {
                Requests.Add(op.Name.LocalName);
                if (op.Name.LocalName != "GetSystemDateAndTime" && !Authorized(doc.Root.Element(S + "Header")))
                    return ("400 Bad Request", Fault("Sender", "NotAuthorized", "Sender not authorized"));
                try
                {
                    var reply = Handle(op);
                    if (reply == null)
                        return ("400 Bad Request", Fault("Receiver", "ActionNotSupported", "Optional Action Not Implemented"));
                    return ("200 OK", Envelope(reply));
                }
                catch (ArgumentException e)
                {
                    return ("400 Bad Request", Fault("Sender", "InvalidArgVal", e.Message));
                }
            }
        }

        /// <summary>
        /// Only a WS-Security UsernameToken digest is checked; the HTTP Digest authentication that
        /// ONVIF also defines is never read.
        /// </summary>
        private bool Authorized(XElement header)
        {
            var token = header?.Element(Wsse + "Security")?.Element(Wsse + "UsernameToken");
            if (token == null) return false;
            var created = (string)token.Element(Wsu + "Created");
            var nonce = Convert.FromBase64String((string)token.Element(Wsse + "Nonce") ?? "");
            if ((string)token.Element(Wsse + "Username") != UserName || created == null) return false;
            var createdTime = DateTime.Parse(created, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            if (Math.Abs((createdTime - Now).TotalMinutes) > 5) return false;
            var all = nonce.Concat(Encoding.UTF8.GetBytes(created)).Concat(Encoding.UTF8.GetBytes(Password)).ToArray();
            using (var sha1 = SHA1.Create())
                return Convert.ToBase64String(sha1.ComputeHash(all)) == (string)token.Element(Wsse + "Password");
        }

        private string Envelope(XElement body)
        {
            return new XElement(S + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "tt", Tt),
                new XElement(S + "Body", body)).ToString(SaveOptions.DisableFormatting);
        }

        private string Fault(string code, string subcode, string reason)
        {
            return Envelope(new XElement(S + "Fault",
                new XAttribute(XNamespace.Xmlns + "ter", Ter),
                new XElement(S + "Code", new XElement(S + "Value", "s:" + code),
                    new XElement(S + "Subcode", new XElement(S + "Value", "ter:" + subcode))),
                new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason))));
        }

        private static string F(float v) => v.ToString(CultureInfo.InvariantCulture);
        private static float Float(XElement e) => float.Parse(e.Value, CultureInfo.InvariantCulture);
        private static XElement T(string name, params object[] content) => new XElement(Tt + name, content);

        /// <summary>
        /// Operations are picked by local name alone, whatever their service namespace, and only
        /// Stop tells imaging from PTZ; names not listed return null, which Answer turns into
        /// ActionNotSupported.
        /// </summary>
        private XElement Handle(XElement op)
        {
            var ns = op.Name.Namespace;
            var name = op.Name.LocalName;
            XElement R(params object[] content) => new XElement(ns + (name + "Response"), content);
            string Arg(string child) => (string)op.Element(ns + child);

            switch (name)
            {
                // Only UTC time is given, with no TimeZone or LocalDateTime.
                case "GetSystemDateAndTime":
                    var now = Now;
                    return R(new XElement(Tds + "SystemDateAndTime", T("DateTimeType", "Manual"), T("DaylightSavings", "false"),
                        T("UTCDateTime", T("Time", T("Hour", now.Hour), T("Minute", now.Minute), T("Second", now.Second)),
                            T("Date", T("Year", now.Year), T("Month", now.Month), T("Day", now.Day)))));
                case "GetCapabilities":
                    // Service addresses are built from the Address field with no port, not from
                    // the loopback endpoint this stub listens on.
                    string X(string path) => "http://" + Address + "/onvif/" + path;
                    return R(new XElement(Tds + "Capabilities",
                        T("Analytics", T("XAddr", X("analytics_service")), T("RuleSupport", "true"), T("AnalyticsModuleSupport", "true")),
                        T("Device", T("XAddr", X("device_service"))),
                        T("Events", T("XAddr", X("event_service")), T("WSSubscriptionPolicySupport", "false"), T("WSPullPointSupport", "true"), T("WSPausableSubscriptionManagerInterfaceSupport", "false")),
                        T("Imaging", T("XAddr", X("imaging_service"))),
                        T("Media", T("XAddr", X("media_service"))),
                        T("PTZ", T("XAddr", X("ptz_service")))));
                case "GetServices":
                    return R(new XElement(Tds + "Service", new XElement(Tds + "Namespace", Tmd.NamespaceName), new XElement(Tds + "XAddr", "http://" + Address + "/onvif/deviceio_service"),
                        new XElement(Tds + "Version", T("Major", 2), T("Minor", 0))));
                case "GetDeviceInformation":
                    return R(new XElement(Tds + "Manufacturer", "StandIn"), new XElement(Tds + "Model", "PTZ-1"), new XElement(Tds + "FirmwareVersion", "1.0"),
                        new XElement(Tds + "SerialNumber", "SN" + Port), new XElement(Tds + "HardwareId", "1"));
                // Nothing restarts: the connection and listener stay up, RebootCount counts the
                // call, and position and speeds drop to zero while presets and home are kept.
                case "SystemReboot":
                    RebootCount++;
                    Pan = Tilt = Zoom = PanSpeed = TiltSpeed = ZoomSpeed = 0;
                    return R(new XElement(Tds + "Message", "Rebooting"));
                case "GetNetworkInterfaces":
                    var address = T(Dhcp ? "FromDHCP" : "Manual", T("Address", Address), T("PrefixLength", 24));
                    return R(new XElement(Tds + "NetworkInterfaces", new XAttribute("token", "eth0"), T("Enabled", "true"),
                        T("IPv4", T("Enabled", "true"), T("Config", address, T("DHCP", Dhcp ? "true" : "false")))));
                // Only the reported fields change; the listener keeps its loopback address even
                // after SystemReboot, where a real device would take on the new address.
                case "SetNetworkInterfaces":
                    var ipv4 = op.Element(Tds + "NetworkInterface").Element(Tt + "IPv4");
                    Dhcp = (bool)ipv4.Element(Tt + "DHCP");
                    var manual = ipv4.Element(Tt + "Manual");
                    if (manual != null) Address = (string)manual.Element(Tt + "Address");
                    return R(new XElement(Tds + "RebootNeeded", "true"));
                case "GetNetworkProtocols":
                    return R(new XElement(Tds + "NetworkProtocols", T("Name", "HTTP"), T("Enabled", "true"), HttpPortList.Split(' ').Select(p => T("Port", p))),
                        new XElement(Tds + "NetworkProtocols", T("Name", "RTSP"), T("Enabled", "true"), T("Port", RtspPort)));
                // Only the reported ports change; the listener and discovery sockets keep theirs.
                case "SetNetworkProtocols":
                    foreach (var protocol in op.Elements(Tds + "NetworkProtocols"))
                        if ((string)protocol.Element(Tt + "Name") == "RTSP") RtspPort = (int)protocol.Element(Tt + "Port");
                        else if ((string)protocol.Element(Tt + "Name") == "HTTP") HttpPortList = string.Join(" ", protocol.Elements(Tt + "Port").Select(p => p.Value));
                    return R();

                case "GetRelayOutputs":
                    return R(RelaySettings.Select(r => new XElement(ns + "RelayOutputs", new XAttribute("token", r.Key),
                        T("Properties", T("Mode", r.Value.Mode), T("DelayTime", r.Value.Delay), T("IdleState", r.Value.Idle)))));
                case "GetRelayOutputOptions":
                    return R(RelaySettings.Keys.Select(k => new XElement(Tmd + "RelayOutputOptions", new XAttribute("token", k),
                        new XElement(Tmd + "Mode", "Monostable"), new XElement(Tmd + "Mode", "Bistable"), new XElement(Tmd + "DelayTimes", "PT1S PT5S PT1M"))));
                case "SetRelayOutputSettings":
                    var relay = op.Element(Tmd + "RelayOutput");
                    var relayToken = relay != null ? (string)relay.Attribute("token") : Arg("RelayOutputToken");
                    var props = relay != null ? relay.Element(Tt + "Properties") : op.Element(ns + "Properties");
                    if (!RelaySettings.ContainsKey(relayToken)) throw new ArgumentException("No such relay");
                    RelaySettings[relayToken] = ((string)props.Element(Tt + "Mode"), (string)props.Element(Tt + "DelayTime"), (string)props.Element(Tt + "IdleState"));
                    return R();
                // The state is only recorded: a Monostable relay is not returned to its idle state
                // after its DelayTime as ONVIF describes.
                case "SetRelayOutputState":
                    if (!RelayActive.ContainsKey(Arg("RelayOutputToken"))) throw new ArgumentException("No such relay");
                    RelayActive[Arg("RelayOutputToken")] = Arg("LogicalState") == "active";
                    return R();
                case "GetDigitalInputs":
                    return R(InputIdleStates.Select(i => new XElement(Tmd + "DigitalInputs", new XAttribute("token", i.Key), new XAttribute("IdleState", i.Value))));
                case "GetDigitalInputConfigurationOptions":
                    return R(new XElement(Tmd + "DigitalInputOptions", new XElement(Tmd + "IdleState", "closed"), new XElement(Tmd + "IdleState", "open")));
                case "SetDigitalInputConfigurations":
                    foreach (var input in op.Elements(Tmd + "DigitalInputs"))
                        InputIdleStates[(string)input.Attribute("token")] = (string)input.Attribute("IdleState");
                    return R();

                case "GetVideoSources":
                    return R(new XElement(Trt + "VideoSources", new XAttribute("token", "source0"), T("Framerate", FrameRate), T("Resolution", T("Width", Width), T("Height", Height))));
                case "GetVideoEncoderConfigurations":
                    return R(new XElement(Trt + "Configurations", EncoderContent()));
                case "GetVideoEncoderConfigurationOptions":
                    return R(new XElement(Trt + "Options", T("QualityRange", T("Min", 0), T("Max", 100)),
                        T("H264", T("ResolutionsAvailable", T("Width", 1920), T("Height", 1080)), T("ResolutionsAvailable", T("Width", 1280), T("Height", 720)),
                            T("ResolutionsAvailable", T("Width", 640), T("Height", 360)),
                            T("GovLengthRange", T("Min", 1), T("Max", 100)), T("FrameRateRange", T("Min", 1), T("Max", 30)), T("EncodingIntervalRange", T("Min", 1), T("Max", 1)), T("H264ProfilesSupported", "Main"))));
                // Values are copied without checking them against the ranges
                // GetVideoEncoderConfigurationOptions reports, where a device would reject invalid
                // ones with a fault.
                case "SetVideoEncoderConfiguration":
                    var configuration = op.Element(Trt + "Configuration");
                    Width = (int)configuration.Element(Tt + "Resolution").Element(Tt + "Width");
                    Height = (int)configuration.Element(Tt + "Resolution").Element(Tt + "Height");
                    Quality = Float(configuration.Element(Tt + "Quality"));
                    FrameRate = (int)configuration.Element(Tt + "RateControl").Element(Tt + "FrameRateLimit");
                    Bitrate = (int)configuration.Element(Tt + "RateControl").Element(Tt + "BitrateLimit");
                    GovLength = (int)configuration.Element(Tt + "H264").Element(Tt + "GovLength");
                    return R();
                case "GetProfiles":
                    return R(new XElement(Trt + "Profiles", new XAttribute("token", "profile0"), new XAttribute("fixed", "true"), T("Name", "MainStream"),
                        T("VideoSourceConfiguration", new XAttribute("token", "vsc0"), T("Name", "vsc"), T("UseCount", 1), T("SourceToken", "source0")),
                        T("VideoEncoderConfiguration", EncoderContent()),
                        T("VideoAnalyticsConfiguration", AnalyticsContent()),
                        T("PTZConfiguration", new XAttribute("token", "ptz0"), T("Name", "ptz"), T("UseCount", 1), T("NodeToken", "node0"))));
                case "GetStreamUri":
                    // No RTSP server stands behind the returned address.
                    if (Arg("ProfileToken") != "profile0") throw new ArgumentException("No such profile");
                    return R(new XElement(Trt + "MediaUri", T("Uri", "rtsp://" + Address + ":" + RtspPort + "/" + Arg("ProfileToken")), T("InvalidAfterConnect", "false"), T("InvalidAfterReboot", "false"), T("Timeout", "PT0S")));
                case "GetVideoAnalyticsConfigurations":
                    return R(new XElement(Trt + "Configurations", AnalyticsContent()));

                case "GetNodes":
                    XElement Space(string element, string uri, bool twoD) => T(element, T("URI", uri), T("XRange", T("Min", -1), T("Max", 1)), twoD ? T("YRange", T("Min", -1), T("Max", 1)) : null);
                    return R(new XElement(Tptz + "PTZNode", new XAttribute("token", "node0"), T("Name", "node"),
                        T("SupportedPTZSpaces",
                            Space("RelativePanTiltTranslationSpace", "http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationGenericSpace", true),
                            Space("RelativeZoomTranslationSpace", "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationGenericSpace", false),
                            Space("ContinuousPanTiltVelocitySpace", "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace", true),
                            Space("ContinuousZoomVelocitySpace", "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace", false)),
                        T("MaximumNumberOfPresets", 64), T("HomeSupported", "true")));
                case "ContinuousMove":
                    var velocity = op.Element(Tptz + "Velocity");
                    var panTilt = velocity?.Element(Tt + "PanTilt");
                    var zoom = velocity?.Element(Tt + "Zoom");
                    // The speeds are added to the position once, with no clamping to the -1..1
                    // space, rather than moving it over time until Stop as a real PTZ head does.
                    PanSpeed = panTilt == null ? 0 : float.Parse((string)panTilt.Attribute("x"), CultureInfo.InvariantCulture);
                    TiltSpeed = panTilt == null ? 0 : float.Parse((string)panTilt.Attribute("y"), CultureInfo.InvariantCulture);
                    ZoomSpeed = zoom == null ? 0 : float.Parse((string)zoom.Attribute("x"), CultureInfo.InvariantCulture);
                    Pan += PanSpeed; Tilt += TiltSpeed; Zoom += ZoomSpeed;
                    return R();
                case "Stop":
                    if (ns == Timg) { FocusSpeed = 0; return R(); }
                    // Stop only zeroes the speeds, since the position never moves on its own here.
                    if (Arg("PanTilt") != "false") PanSpeed = TiltSpeed = 0;
                    if (Arg("Zoom") != "false") ZoomSpeed = 0;
                    return R();
                case "GetPresets":
                    return R(Presets.Select(p => new XElement(Tptz + "Preset", new XAttribute("token", p.Key), T("Name", p.Value.Name),
                        T("PTZPosition", T("PanTilt", new XAttribute("x", F(p.Value.Pan)), new XAttribute("y", F(p.Value.Tilt))), T("Zoom", new XAttribute("x", F(p.Value.Zoom)))))));
                case "SetPreset":
                    var presetToken = Arg("PresetToken");
                    // The MaximumNumberOfPresets of 64 reported by GetNodes is not enforced.
                    if (string.IsNullOrEmpty(presetToken)) presetToken = "preset" + _nextPreset++;
                    else if (!Presets.ContainsKey(presetToken)) throw new ArgumentException("No such preset");
                    Presets[presetToken] = (Arg("PresetName"), Pan, Tilt, Zoom);
                    return R(new XElement(Tptz + "PresetToken", presetToken));
                case "RemovePreset":
                    if (!Presets.Remove(Arg("PresetToken"))) throw new ArgumentException("No such preset");
                    return R();
                case "GotoPreset":
                    if (!Presets.TryGetValue(Arg("PresetToken"), out var preset)) throw new ArgumentException("No such preset");
                    // The position jumps at once to the preset; no movement takes time.
                    Pan = preset.Pan; Tilt = preset.Tilt; Zoom = preset.Zoom;
                    return R();
                case "GotoHomePosition":
                    Pan = HomePan; Tilt = HomeTilt; Zoom = HomeZoom;
                    return R();
                case "SetHomePosition":
                    HomePan = Pan; HomeTilt = Tilt; HomeZoom = Zoom;
                    return R();

                case "GetImagingSettings":
                    return R(new XElement(Timg + "ImagingSettings", T("Brightness", F(Brightness)), T("Contrast", F(Contrast)), T("Focus", T("AutoFocusMode", "MANUAL")), T("Sharpness", F(Sharpness))));
                case "SetImagingSettings":
                    var settings = op.Element(Timg + "ImagingSettings");
                    // No range check is made against the 0..100 that GetOptions reports.
                    if (settings.Element(Tt + "Brightness") != null) Brightness = Float(settings.Element(Tt + "Brightness"));
                    if (settings.Element(Tt + "Contrast") != null) Contrast = Float(settings.Element(Tt + "Contrast"));
                    if (settings.Element(Tt + "Sharpness") != null) Sharpness = Float(settings.Element(Tt + "Sharpness"));
                    return R();
                case "GetOptions":
                    return R(new XElement(Timg + "ImagingOptions", T("Brightness", T("Min", 0), T("Max", 100)), T("Contrast", T("Min", 0), T("Max", 100)), T("Sharpness", T("Min", 0), T("Max", 100))));
                case "GetMoveOptions":
                    return R(new XElement(Timg + "MoveOptions", T("Continuous", T("Speed", T("Min", -1), T("Max", 1)))));
                case "Move":
                    var continuous = op.Element(Timg + "Focus")?.Element(Tt + "Continuous");
                    if (continuous == null) throw new ArgumentException("Only continuous focus moves");
                    // The focus speed is only stored; no focus position exists to move.
                    FocusSpeed = Float(continuous.Element(Tt + "Speed"));
                    return R();

                case "GetServiceCapabilities":
                    return R(new XElement(Tan + "Capabilities", new XAttribute("RuleSupport", "true"), new XAttribute("AnalyticsModuleSupport", "true"), new XAttribute("CellBasedSceneDescriptionSupported", "true")));
                case "GetRules":
                    return R(new XElement(Tan + "Rule", RuleContent()));
                case "GetAnalyticsModules":
                    return R(new XElement(Tan + "AnalyticsModule", ModuleContent()));
                case "ModifyRules":
                    // Only ActiveCells is taken; MinCount and the alarm delays stay fixed in
                    // RuleContent, and the rule's name is not checked.
                    foreach (var item in op.Element(Tan + "Rule").Element(Tt + "Parameters").Elements(Tt + "SimpleItem"))
                        if ((string)item.Attribute("Name") == "ActiveCells") MotionMask = (string)item.Attribute("Value");
                    return R();
                case "ModifyAnalyticsModules":
                    // Only Sensitivity is taken; the cell layout stays as Columns and Rows set it.
                    foreach (var item in op.Element(Tan + "AnalyticsModule").Element(Tt + "Parameters").Elements(Tt + "SimpleItem"))
                        if ((string)item.Attribute("Name") == "Sensitivity") MotionSensitivity = int.Parse((string)item.Attribute("Value"));
                    return R();
            }
            return null;
        }

        private object[] EncoderContent()
        {
            return new object[]
            {
                new XAttribute("token", "encoder0"), T("Name", "h264"), T("UseCount", 1), T("Encoding", "H264"),
                T("Resolution", T("Width", Width), T("Height", Height)), T("Quality", F(Quality)),
                T("RateControl", T("FrameRateLimit", FrameRate), T("EncodingInterval", 1), T("BitrateLimit", Bitrate)),
                T("H264", T("GovLength", GovLength), T("H264Profile", "Main")), T("SessionTimeout", "PT60S")
            };
        }

        private object[] RuleContent()
        {
            return new object[]
            {
                new XAttribute("Name", "MyMotionDetectorRule"), new XAttribute("Type", "tt:CellMotionDetector"),
                T("Parameters", T("SimpleItem", new XAttribute("Name", "MinCount"), new XAttribute("Value", "5")),
                    T("SimpleItem", new XAttribute("Name", "AlarmOnDelay"), new XAttribute("Value", "1000")),
                    T("SimpleItem", new XAttribute("Name", "AlarmOffDelay"), new XAttribute("Value", "1000")),
                    T("SimpleItem", new XAttribute("Name", "ActiveCells"), new XAttribute("Value", MotionMask)))
            };
        }

        private object[] ModuleContent()
        {
            return new object[]
            {
                new XAttribute("Name", "MyCellMotionModule"), new XAttribute("Type", "tt:CellMotionEngine"),
                T("Parameters", T("SimpleItem", new XAttribute("Name", "Sensitivity"), new XAttribute("Value", MotionSensitivity)),
                    T("ElementItem", new XAttribute("Name", "Layout"),
                        T("CellLayout", new XAttribute("Columns", Columns), new XAttribute("Rows", Rows),
                            T("Transformation", T("Translate", new XAttribute("x", "-1.0"), new XAttribute("y", "-1.0")), T("Scale", new XAttribute("x", "0.09"), new XAttribute("y", "0.13"))))))
            };
        }

        private object[] AnalyticsContent()
        {
            return new object[]
            {
                new XAttribute("token", "analytics0"), T("Name", "analytics"), T("UseCount", 1),
                T("AnalyticsEngineConfiguration", T("AnalyticsModule", ModuleContent())),
                T("RuleEngineConfiguration", T("Rule", RuleContent()))
            };
        }
    }
}
