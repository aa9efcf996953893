/*
 * Tests ONVIF handling against a test camera (OnvifCamera.Camera). PacketRelay does the video
 * server's part: it sends each command packet's bytes to the camera and returns the reply in that
 * same packet object. OnvifServerInteractionManager builds the packets over the relay, and
 * OnvifCameraManager, filled by FilledManager, drives the device, media, PTZ, imaging and
 * analytics requests. For model-side code, Настройки keeps settings in a dictionary and Камера
 * builds an IPКамера that uses it with no server. Each test instance gets its own camera, disposed
 * afterwards, and the collection runs without parallelism.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Domination.PTZ;
using Onvif;
using Onvif.Imp;
using Onvif.OnvifInterfaces;
using WpfCustomControlLibrary.Dialogs;
using packetParser;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// Does with a command packet what the video server does: sends its bytes to the camera address
    /// in the packet (TCP; a broadcast goes to the camera's discovery port on this machine by UDP)
    /// and hands back the camera's answers under the packet's sequence number.
    /// </summary>
    internal class PacketRelay : IServerOnvifPacketsInteractionManager
    {
        /// <summary>
        /// The UDP port on loopback that broadcast probes are sent to.
        /// </summary>
        private readonly int discoveryPort;

        public PacketRelay(int discoveryPort)
        {
            this.discoveryPort = discoveryPort;
        }

        public Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet)
        {
            return SendCommandToServerAndGetOneResponseAsync(packet, CancellationToken.None);
        }

        /// <summary>
        /// Opens a new TCP connection per packet to the address and port the packet names and
        /// writes its first datasize bytes. Everything read until the camera closes the connection
        /// becomes the answer. The cancellation token is not used.
        /// </summary>
        public async Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet, CancellationToken cancellationToken)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(packet.GetIP(), packet.port);
                var stream = client.GetStream();
                await stream.WriteAsync(packet.data, 0, packet.datasize);
                var answer = new MemoryStream();
                // CopyToAsync completes only at end of stream, so a reply counts as finished only
                // when the camera closes the connection.
                await stream.CopyToAsync(answer);
                return Answer(packet, answer.ToArray());
            }
        }

        /// <summary>
        /// Sends the probe once to discoveryPort on loopback. It then gathers every datagram that
        /// arrives before the time is up or the token is cancelled, calling onNext for each as it
        /// comes.
        /// </summary>
        public async Task<List<OnvifCommandsPacket>> SendCommandAndGetAllResponseForNSecondsAsync(OnvifCommandsPacket packet, TimeSpan time, Action<OnvifCommandsPacket> onNext, CancellationToken token)
        {
            var result = new List<OnvifCommandsPacket>();
            // Binding to an ephemeral loopback port gives the replies a socket to come back to.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                await udp.SendAsync(packet.data, packet.datasize, new IPEndPoint(IPAddress.Loopback, discoveryPort));
                var end = DateTime.UtcNow + time;
                while (true)
                {
                    var receive = udp.ReceiveAsync();
                    // The ContinueWith turns the delay's cancellation into plain completion, so
                    // cancelling ends the loop the same way the timeout does instead of throwing.
                    // Whichever task wins decides: a datagram continues the loop, time or
                    // cancellation breaks it.
                    if (await Task.WhenAny(receive, Task.Delay(end - DateTime.UtcNow, token).ContinueWith(_ => { })) != receive)
                        break;
                    // receive has completed at this point, so Result does not block.
                    var answer = Answer(packet, receive.Result.Buffer);
                    result.Add(answer);
                    onNext?.Invoke(answer);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the request object itself, with only its data and size replaced, so the answer
        /// keeps the request's other fields.
        /// </summary>
        private static OnvifCommandsPacket Answer(OnvifCommandsPacket packet, byte[] data)
        {
            packet.data = data;
            packet.datasize = data.Length;
            return packet;
        }

        /// <summary>
        /// Nothing to release: every socket is created and disposed inside one call.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Keeps each event and exception as text for asserts. The list is locked because ONVIF work
    /// may log from other threads than the test's.
    /// </summary>
    internal class EventLog : vi.ILogSystem
    {
        public readonly System.Collections.Generic.List<string> Events = new System.Collections.Generic.List<string>();

        public void log_добавитьСобытие(vi.Событие событие)
        {
            lock (Events) Events.Add(событие.ToString());
        }

        public void logException(Exception e, string actionDescription)
        {
            lock (Events) Events.Add(actionDescription + ": " + e.Message);
        }
    }

    /// <summary>Runs the ONVIF tests alone, so their camera traffic does not slow other tests' waits.</summary>
    [CollectionDefinition("Onvif", DisableParallelization = true)]
    public class OnvifCollection
    {
    }

    /// <summary>
    /// The ONVIF jobs through OnvifCameraManager: requests go as command packets through the
    /// server's relay (PacketRelay) to the camera stand-in.
    /// </summary>
    [Collection("Onvif")]
    public class OnvifTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test talks to a fresh camera.
        /// </summary>
        private readonly OnvifCamera.Camera camera = new OnvifCamera.Camera();
        private readonly PacketRelay relay;
        private readonly OnvifServerInteractionManager server;
        private readonly EventLog log = new EventLog();

        public OnvifTests()
        {
            relay = new PacketRelay(camera.DiscoveryPort);
            // The manager builds its packets in the OnvifCommandsPacketVer2 format and sends them
            // through the relay.
            server = new OnvifServerInteractionManager(relay, new vi.OnvifCommandsPacketVer2());
        }

        public void Dispose()
        {
            camera.Dispose();
        }

        /// <summary>
        /// Builds a manager for the camera's loopback URL with admin/admin. It reads the camera's
        /// date and time, then its settings. onlyPTZ limits the fill to PTZ, and speeds, when
        /// given, set the PTZ velocities.
        /// </summary>
        private async Task<OnvifCameraManager> FilledManager(bool onlyPTZ = false, PTZVelocitySettings speeds = null)
        {
            var manager = new OnvifCameraManager(server, new NetworkCredential("admin", "admin"), log,
                new Uri("http://127.0.0.1:" + camera.Port), 1, speeds, relay);
            await manager.OnvifDeviceManager.FillSystemDateAndTimeAsync();
            await manager.FillCameraSettingsAsync(onlyPTZ);
            return manager;
        }

        [Fact]
        public async Task CamerasAreFoundByDiscovery()
        {
            var found = new List<Tuple<string, Uri>>();
            // A 1 s discovery: exactly one camera must answer, with its name and the URL of its
            // port.
            await server.StartDiscovery(TimeSpan.FromSeconds(1), CancellationToken.None, (name, uri) => found.Add(Tuple.Create(name, uri))).Await();
            Assert.Equal("StandIn", found.Single().Item1);
            Assert.Equal(new Uri("http://127.0.0.1:" + camera.Port), found.Single().Item2);
        }

        [Fact]
        public async Task CameraSettingsAreFilledThroughTheServer()
        {
            // The camera's clock is set five hours off; the fill that follows must still succeed.
            camera.ClockOffset = TimeSpan.FromHours(-5);
            var manager = await FilledManager();

            Assert.True(manager.OnvifDeviceManager.IsOnvif);
            Assert.True(manager.IsVideo);
            Assert.True(manager.IsPTZ);
            Assert.True(manager.IsImaging);
            Assert.True(manager.FocusMovementSupported);
            Assert.True(manager.IsVideoAnalytics);
            Assert.Equal(554, manager.OnvifDeviceManager.RTSPPort);
            // The address the camera reports for itself, not the loopback address used to reach
            // it.
            Assert.Equal("192.168.0.90", manager.OnvifDeviceManager.DeviceAddress);
            await manager.OnvifDeviceManager.FillDeviceInformationAsync();
            Assert.Equal("StandIn", manager.OnvifDeviceManager.Manufacturer);
            var streams = await manager.OnvifMediaManager.TryGetStreamsUrisAsync();
            Assert.Equal("rtsp://192.168.0.90:554/profile0", streams.Single().Uri);
        }

        [Fact]
        public async Task PresetsAreAddedVisitedAndRemoved()
        {
            var manager = await FilledManager(onlyPTZ: true);
            Assert.True(manager.IsPTZ);
            var ptz = manager.OnvifPTZManager;
            // Trace: Gate is stored at pan 0.5 and Yard at -0.3. Home is set while the pan is
            // still -0.3. Going to Gate therefore gives 0.5, and going home gives -0.3.
            camera.Pan = 0.5f;
            var gate = await ptz.AddPresetAsync("Gate");
            camera.Pan = -0.3f;
            await ptz.AddPresetAsync("Yard");
            await ptz.SetHomePositionAsync();
            await ptz.GoToPresetAsync(gate);
            Assert.Equal(0.5f, camera.Pan);
            await ptz.GoToHomePositionAsync();
            Assert.Equal(-0.3f, camera.Pan);

            await ptz.RemovePresetAsync(gate);
            Assert.Equal(new[] { "Yard" }, (await ptz.GetPresetsAsync(false, CancellationToken.None)).Select(p => p.name));
            // Once removed, the preset's token is refused by the camera, and that surfaces as a
            // protocol exception.
            await Assert.ThrowsAsync<OnvifCameraProtocolException>(() => ptz.GoToPresetAsync(gate));

            camera.PanSpeed = 0.4f;
            // A "stop" command with speed 0 must zero the movement the camera reports.
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Pantilt, "stop", 6, 0));
            Assert.Equal(0, camera.PanSpeed);
        }

        /// <summary>The end of a camera's settings chain with no server behind it: a dictionary.</summary>
        private class Настройки : ПередатчикКомманды
        {
            /// <summary>
            /// Values are stored exactly as given; reads strip surrounding quotes.
            /// </summary>
            public readonly Dictionary<string, string> Словарь = new Dictionary<string, string>();

            /// <summary>
            /// No server behind it: the null argument and the zero.
            /// </summary>
            public Настройки() : base(null, 0) { }

            protected override string строкаНастройки { get { return string.Empty; } }

            /// <summary>
            /// Returns the stored value with quotes trimmed, or the given default when the key is
            /// absent.
            /// </summary>
            public override string получитьНастройку(string настройка, string значениеПоУмолчанию)
            {
                lock (Словарь)
                    return Словарь.TryGetValue(настройка, out var значение) ? значение.Trim('"') : значениеПоУмолчанию;
            }

            /// <summary>
            /// Stores valueToSet. valueToSend is dropped, since there is no server to send it to.
            /// </summary>
            protected override void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
            {
                lock (Словарь)
                    Словарь[настройка] = valueToSet;
            }
        }

        /// <summary>Camera 0 of the model over the given settings (the paths under test touch no server).</summary>
        private static IPКамера Камера(Настройки настройки)
        {
            // GetUninitializedObject runs no constructor, so the camera has no server connection.
            // Only the settings field is set, which is enough for paths that merely read and write
            // settings.
            var камера = (IPКамера)FormatterServices.GetUninitializedObject(typeof(IPКамера));
            typeof(ПередатчикКомманды).GetField("передатчик", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(камера, настройки);
            return камера;
        }

        /// <summary>
        /// Polls every 20 ms for up to 20 s, then asserts once more, so a timeout fails with the
        /// condition still false.
        /// </summary>
        private static void Ждать(Func<bool> условие)
        {
            var конец = DateTime.UtcNow.AddSeconds(20);
            while (!условие() && DateTime.UtcNow < конец)
                Thread.Sleep(20);
            Assert.True(условие());
        }

        [Fact]
        public async Task PanTiltAndZoomMoveAtTheSpeedsSetForTheCamera()
        {
            var камера = Камера(new Настройки());
            // The camera's own speed limits: 40% of the range for pan and tilt, 50% for zoom.
            камера.OnvifPTZPanVelocity = 40;
            камера.OnvifPTZZoomVelocity = 50;
            var manager = await FilledManager(onlyPTZ: true, speeds: new PTZVelocitySettings(камера));

            // numpad 9 (up and right) at half speed: 50% of the camera's 40% of the velocity range
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Pantilt, "pantilt", 9, 50));
            // Trace: numpad 9 moves both axes, and 50% of 40% is 0.2 on each, with no zoom.
            Assert.Equal((0.2f, 0.2f, 0f), (camera.PanSpeed, camera.TiltSpeed, camera.ZoomSpeed));
            // the left mouse button zooms in
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Zoom, "zoom", 1, 100));
            // Trace: 100% of the 50% zoom limit gives 0.5, and pan and tilt return to 0.
            Assert.Equal((0f, 0f, 0.5f), (camera.PanSpeed, camera.TiltSpeed, camera.ZoomSpeed));
        }

        [Fact]
        public void SettingsDialogAutotunesTheVideoAndSavesTheCameraSettings()
        {
            // A small picture at a low frame rate, so autotune's changes are visible in every
            // field.
            camera.Width = 640;
            camera.Height = 360;
            camera.FrameRate = 10;
            // The test is not async, so each step blocks with GetResult and all of it runs on this
            // thread.
            var manager = FilledManager().GetAwaiter().GetResult();
            ((OnvifDeviceManager)manager.OnvifDeviceManager).RTSPPort = 8554;

            // the view's "Автонастройка": the widest resolution, full frame rate, a key frame a second
            manager.OnvifMediaManager.AutotuneVideoEncoderConfigurations().GetAwaiter().GetResult();
            // Expected after autotune: 1920x1080 at 30 fps, a GOV length of 30 (one key frame a
            // second at 30 fps), quality 75, and a bitrate of 3 × 1920 − 500 = 5260.
            Assert.Equal((1920, 1080, 30, 30, 75f, 3 * 1920 - 500), (camera.Width, camera.Height, camera.FrameRate, camera.GovLength, camera.Quality, camera.Bitrate));

            // the dialog's "Сохранить" (a WinForms control: made, used and disposed on this thread): every part
            // goes to the camera, the player gets the camera's address and ports
            var сохранено = new TaskCompletionSource<(IPAddress, int?, int?)>();
            // The save callback completes the task with the address and ports it is given; the
            // test reads them after the dialog is disposed.
            using (var диалог = new OnvifCameraSettingsEditorViewWrapper(manager, null, (ip, rtsp, http) => сохранено.TrySetResult((ip, rtsp, http)), log))
            {
                typeof(OnvifCameraSettingsEditorViewWrapper).GetMethod("SaveButton_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(диалог, new object[] { null, EventArgs.Empty });
                // Waits up to 20 s for the callback.
                Assert.True(сохранено.Task.Wait(20000));
            }
            // The camera's reported address, the RTSP port 8554 set above, and HTTP port 80.
            Assert.Equal((IPAddress.Parse("192.168.0.90"), (int?)8554, (int?)80), сохранено.Task.Result);
            Assert.Equal(8554, camera.RtspPort);
            Ждать(() => camera.RebootCount == 1); // the camera asked for a reboot after its network settings
            Assert.Contains(log.Events, e => e.Contains("успешно сохранены"));
        }

        [Fact]
        public async Task SettingsViewSendsThePinsItShowsToTheCamera()
        {
            // The settings hold one input pin and no output count yet.
            var настройки = new Настройки();
            настройки.Словарь["video.input.[0].gpio.numinpins"] = "1";
            var камера = Камера(настройки);
            var manager = await FilledManager();

            var модель = new OnvifCameraSettingsViewModel(камера, manager, null);
            // The camera has two relays, so 0, 1 and 2 are the counts offered.
            Assert.Equal(new[] { 0, 1, 2 }, модель.RelaysPossibleCounts);
            Assert.Equal(new[] { "input0" }, модель.Pins.Select(p => p.Token));
            // Choosing two relays adds relay0 and relay1 after the input.
            модель.RelaysCount = 2;
            Assert.Equal(new[] { "input0", "relay0", "relay1" }, модель.Pins.Select(p => p.Token));
            модель.Pins.OfType<InPinViewModel>().Single().IdleState = IdleState.Замкнут;
            // A 60 s delay is expected at the camera as the duration "PT60S".
            модель.Pins.OfType<OutPinViewModel>().First().DelayTime = 60;

            // The action applies its work in the background, so the result is polled through the
            // output count written to the settings.
            модель.SetGPIOAction.Execute(null);
            Ждать(() => настройки.получитьНастройку("video.input.[0].gpio.numoutpins", null) == "2");
            Assert.Equal("closed", camera.InputIdleStates["input0"]);
            // relay0 as sent: Bistable, PT60S, open.
            Assert.Equal(("Bistable", "PT60S", "open"), camera.RelaySettings["relay0"]);
            // The input count is left as it was.
            Assert.Equal("1", настройки.получитьНастройку("video.input.[0].gpio.numinpins", null));
            // the camera's outputs (as read at the next start) are the relays, switched through ONVIF
            Assert.All(Камера(настройки).GPIO.OutPins, pin => Assert.IsType<GPIOOnvifOutPin>(pin));
            // A camera built anew from the same settings reads two outputs.
            Assert.Equal(2, Камера(настройки).GPIO.OutPins.Count);
        }

        [Fact]
        public async Task ImagingSettingsAreSavedAndFocusMoves()
        {
            var manager = await FilledManager();
            var imaging = (OnvifImagingSettingsManager)manager.OnvifImagingSettingsManager;
            imaging.ImagingSettings.Brightness = 80;
            // Only the brightness was changed, so the contrast keeps the camera's 50.
            await manager.SaveImagingSettingsAsync();
            Assert.Equal(80, camera.Brightness);
            Assert.Equal(50, camera.Contrast);

            // A nonzero focus speed is expected at the camera as 1; speed 0 stops focusing.
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Focus, "focus", 1, 5));
            Assert.Equal(1, camera.FocusSpeed);
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Focus, "focus", 1, 0));
            Assert.Equal(0, camera.FocusSpeed);
        }

        [Fact]
        public async Task WrongPasswordIsReportedAsAuthorizationFailure()
        {
            var manager = new OnvifCameraManager(server, new NetworkCredential("admin", "wrong"), log,
                new Uri("http://127.0.0.1:" + camera.Port), 1, null, relay);
            // The wrong password must surface from the fill as an authorization exception.
            await Assert.ThrowsAsync<OnvifAuthorizeException>(() => manager.FillCameraSettingsAsync());
        }

        [Fact]
        public async Task RebootReachesTheCamera()
        {
            var manager = await FilledManager();
            await manager.OnvifDeviceManager.RebootAsync();
            Assert.Equal(1, camera.RebootCount);
        }

        [Fact]
        public async Task RelaysAndInputsAreReadSwitchedAndConfigured()
        {
            var device = (await FilledManager()).OnvifDeviceManager;

            // Relay1 is monostable with a 5 s delay. Relay0 offers 1, 5 and 60 s delays, and input
            // 1 idles closed.
            Assert.Equal(new[] { "relay0", "relay1" }, device.Relays.Select(r => r.Token));
            Assert.Equal(IsRelayMonostable.Да, device.Relays[1].Mode);
            Assert.Equal(5, device.Relays[1].DelaySeconds);
            Assert.Equal(new[] { 1, 5, 60 }, device.Relays[0].SupportedOptions.DelayTimes);
            Assert.Equal(IdleState.Замкнут, device.DigitalInputs[1].IdleState);

            // After this call with false, relay0 must be active at the camera.
            await device.SwitchRelay("relay0", false);
            Assert.True(camera.RelayActive["relay0"]);

            await device.SetRelaysConfigsAsync(new[] { new RelayConfig("relay0", IdleState.Замкнут, IsRelayMonostable.Да, 60) });
            // The config reaches the camera as Monostable, PT60S, closed.
            Assert.Equal(("Monostable", "PT60S", "closed"), camera.RelaySettings["relay0"]);

            await device.SetDigitalInputsConfigsAsync(new[] { new DigitalInputConfig("input0", IdleState.Замкнут) });
            Assert.Equal("closed", camera.InputIdleStates["input0"]);
        }

        [Fact]
        public async Task MotionCellGridIsReadAndItsMaskWrittenBack()
        {
            var manager = await FilledManager();
            Assert.True(manager.IsVideoAnalytics);
            var detector = ((OnvifAnalyticsManager)manager.OnvifAnalyticsManager).VideoAnalytics.Single().MotionDetector;
            Assert.Equal("22", detector.CellLayout.columns);
            // No cell of the grid is masked at the start.
            Assert.DoesNotContain(true, detector.BitArrayMask);

            detector.SetFullMask();
            detector.Sensibility = 80;
            await manager.SetAnalyticsConfigurationAsync();

            // The mask text is sent unchanged, with the sensitivity of 80.
            Assert.Equal(detector.Mask, camera.MotionMask);
            Assert.Equal(80, camera.MotionSensitivity);
            // Every cell is set: 22 columns × 15 rows = 330.
            Assert.Equal(22 * 15, detector.BitArrayMask.Count(cell => cell));
        }

        [Fact]
        public void PackBitsMaskEncodingRoundTrips()
        {
            // The data mixes a short zero run, literal bytes, a 200-byte run of 0xAA and 150
            // distinct bytes, so the encoder must handle both repeated runs and literal stretches.
            var data = new byte[] { 0, 0, 0, 0, 0, 7, 1, 2, 3, 0xFF, 0xFF, 0xFF, 9 }
                .Concat(Enumerable.Repeat((byte)0xAA, 200)).Concat(Enumerable.Range(0, 150).Select(i => (byte)i)).ToArray();
            var encoded = new PackbitEncoder().Encode(data).ToArray();
            // The long 0xAA run must make the encoded form shorter than the input.
            Assert.True(encoded.Length < data.Length);
            Assert.Equal(data, new PackbitEncoder().Decode(encoded).ToArray());

            // 3 x 5 cells fill two mask bytes: 15 set bits, then one padding bit.
            var full = MotionDetectorManager.GetFullCellBase64Encode(new Onvif.Services.CellLayout { columns = "3", rows = "5" });
            // The full mask is base64 of PackBits, so it is decoded in two steps: base64 first,
            // then PackBits.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new PackbitEncoder().Decode(Convert.FromBase64String(full)).ToArray());
        }

        /// <summary>
        /// A raw SOAP 1.2 fault answer over HTTP: {0} is the ter: subcode and {1} the reason text.
        /// </summary>
        private const string FaultTemplate =
            "HTTP/1.1 400 Bad Request\r\nContent-Type: application/soap+xml\r\n\r\n" +
            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:ter=\"http://www.onvif.org/ver10/error\"><s:Body><s:Fault>" +
            "<s:Code><s:Value>s:Sender</s:Value><s:Subcode><s:Value>ter:{0}</s:Value></s:Subcode></s:Code>" +
            "<s:Reason><s:Text xml:lang=\"en\">{1}</s:Text></s:Reason></s:Fault></s:Body></s:Envelope>";

        [Fact]
        public void SoapFaultsBecomeTheCodesExceptions()
        {
            // The NotAuthorized subcode maps to the authorization exception.
            Assert.Throws<OnvifAuthorizeException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "NotAuthorized", "Denied")));
            // ActionNotSupported maps to the not-supported exception, whose message is the fault's
            // reason text.
            var notSupported = Assert.Throws<OnvifCameraNotSupportedException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "ActionNotSupported", "Optional Action Not Implemented")));
            Assert.Equal("Optional Action Not Implemented", notSupported.Message);
            // Other subcodes such as InvalidArgVal become a protocol exception. ThrowsAny accepts
            // any camera exception, and IsType then pins the exact type.
            Assert.IsType<OnvifCameraProtocolException>(Assert.ThrowsAny<OnvifCameraException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "InvalidArgVal", "No such preset"))));
            // A bare 401 with a Digest challenge and no body is also an authorization failure.
            Assert.Throws<OnvifAuthorizeException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Digest realm=\"x\"\r\n\r\n"));
        }
    }
}
