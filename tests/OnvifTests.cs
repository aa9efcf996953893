using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Onvif;
using Onvif.Imp;
using Onvif.OnvifInterfaces;
using Xunit;
using ВидеоКлиент.Imp.Onvif;

namespace Tests
{
    /// <summary>
    /// Passes each request to the camera's address the way the video server relays it: the HTTP
    /// text goes over TCP and the camera's whole answer comes back.
    /// </summary>
    internal class ServerRelay : IOnvifServerInteractionManager
    {
        public async Task<string> PostRequest(int camIndex, Uri uri, string request)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(uri.Host, uri.Port);
                var stream = client.GetStream();
                var bytes = Encoding.UTF8.GetBytes(request);
                await stream.WriteAsync(bytes, 0, bytes.Length);
                var answer = new MemoryStream();
                await stream.CopyToAsync(answer);
                return Encoding.UTF8.GetString(answer.ToArray());
            }
        }

        public IDiscoverySession StartDiscovery(TimeSpan awaitingTime, CancellationToken cancellationToken, Action<string, Uri> onNextResponse)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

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

    public class OnvifTests : IDisposable
    {
        private readonly OnvifCamera.Camera camera = new OnvifCamera.Camera();
        private readonly Uri uri;

        public OnvifTests()
        {
            uri = new Uri("http://127.0.0.1:" + camera.Port);
        }

        public void Dispose()
        {
            camera.Dispose();
        }

        private OnvifServerCameraInteractionManager Interaction(string password = "admin")
        {
            var relay = new ServerRelay();
            var account = new NetworkCredential("admin", password);
            return new OnvifServerCameraInteractionManager(relay, uri, account, 1,
                () => OnvifDeviceManager.GetSystemDateAndTimeAsync(uri, account, request => relay.PostRequest(1, uri, request)));
        }

        private async Task<(OnvifDeviceManager Device, OnvifMediaManager Media)> Connect(OnvifServerCameraInteractionManager interaction)
        {
            var device = new OnvifDeviceManager(interaction, "/onvif/device_service", uri);
            await device.FillCapabilitiesAsync();
            var media = new OnvifMediaManager(interaction, UriUtils.GetAbsoluteUri(device.Capabilities.Media.XAddr));
            await media.FillVideoSourcesAsync();
            await media.FillVideoEncodersAsync();
            await media.FillProfilesAsync();
            return (device, media);
        }

        [Fact]
        public async Task DeviceInformationCapabilitiesAndStreamAddressesAreRead()
        {
            camera.ClockOffset = TimeSpan.FromHours(3);
            var (device, media) = await Connect(Interaction());
            await device.FillDeviceInformationAsync();
            await device.FillNetworkProtocolsAsync();

            Assert.Equal("StandIn", device.Manufacturer);
            Assert.Equal(554, device.RTSPPort);
            Assert.True(device.Events_PullPointSupport);
            Assert.Equal("source0", media.VideoSourceToken);
            Assert.True(media.Ready);
            var streams = (await media.TryGetStreamsUrisAsync()).ToArray();
            Assert.Equal("rtsp://192.168.0.90:554/profile0", streams.Single().Uri);
            Assert.Equal(VideoEncoding.H264, streams.Single().VideoEncoding);
        }

        [Fact]
        public async Task WrongPasswordIsReportedAsAuthorizationFailure()
        {
            var device = new OnvifDeviceManager(Interaction("wrong"), "/onvif/device_service", uri);
            await Assert.ThrowsAsync<OnvifAuthorizeException>(() => device.FillDeviceInformationAsync());
        }

        [Fact]
        public async Task RebootReachesTheCamera()
        {
            var (device, _) = await Connect(Interaction());
            await device.RebootAsync();
            Assert.Equal(1, camera.RebootCount);
        }

        [Fact]
        public async Task RelaysAndInputsAreReadSwitchedAndConfigured()
        {
            var (device, _) = await Connect(Interaction());
            await device.FillGPIO();

            Assert.Equal(new[] { "relay0", "relay1" }, device.Relays.Select(r => r.Token));
            Assert.Equal(IsRelayMonostable.Да, device.Relays[1].Mode);
            Assert.Equal(5, device.Relays[1].DelaySeconds);
            Assert.Equal(new[] { 1, 5, 60 }, device.Relays[0].SupportedOptions.DelayTimes);
            Assert.Equal(IdleState.Замкнут, device.DigitalInputs[1].IdleState);

            await device.SwitchRelay("relay0", false);
            Assert.True(camera.RelayActive["relay0"]);

            await device.SetRelaysConfigsAsync(new[] { new RelayConfig("relay0", IdleState.Замкнут, IsRelayMonostable.Да, 60) });
            Assert.Equal(("Monostable", "PT60S", "closed"), camera.RelaySettings["relay0"]);

            await device.SetDigitalInputsConfigsAsync(new[] { new DigitalInputConfig("input0", IdleState.Замкнут) });
            Assert.Equal("closed", camera.InputIdleStates["input0"]);
        }

        [Fact]
        public async Task MotionCellGridIsReadAndItsMaskWrittenBack()
        {
            var interaction = Interaction();
            var (device, media) = await Connect(interaction);
            await media.FillVideoAnalyticsConfigurations();
            var analytics = new OnvifAnalyticsManager(media.VideoAnalyticsToken, media.VideoAnalyticsConfigurations, interaction,
                UriUtils.GetAbsoluteUri(device.Capabilities.Analytics.XAddr));
            var detector = analytics.VideoAnalytics.Single().MotionDetector;

            Assert.True(detector.HasDetector);
            Assert.Equal("22", detector.CellLayout.columns);
            Assert.DoesNotContain(true, detector.BitArrayMask);

            detector.SetFullMask();
            detector.Sensibility = 80;
            var configuration = media.VideoAnalyticsConfigurations.Single();
            await analytics.ModifyRules(configuration.RuleEngineConfiguration.Rule);
            await analytics.ModifyEngine(configuration.AnalyticsEngineConfiguration.AnalyticsModule);

            Assert.Equal(detector.Mask, camera.MotionMask);
            Assert.Equal(80, camera.MotionSensitivity);
            Assert.Equal(22 * 15, detector.BitArrayMask.Count(cell => cell));
        }

        [Fact]
        public async Task ImagingSettingsAreSavedAndFocusMoves()
        {
            var interaction = Interaction();
            var (device, media) = await Connect(interaction);
            var log = new EventLog();
            var imaging = new OnvifImagingSettingsManager(interaction, UriUtils.GetAbsoluteUri(device.Capabilities.Imaging.XAddr), media.VideoSourceToken, log);
            await imaging.FillImagingSettingsAsync();
            await imaging.FillImagingOptionsAsync();
            await imaging.FillMoveOptionsAsync();
            Assert.True(imaging.CanEditImagingSettings);
            Assert.True(imaging.ReadyToMoveFocus);

            imaging.ImagingSettings.Brightness = 80;
            await imaging.SaveCameraSettingsAsync();
            Assert.Equal(80, camera.Brightness);
            Assert.Equal(50, camera.Contrast);

            await imaging.ExecuteAsync(new Domination.PTZ.PTZCommand(Domination.PTZ.PTZCommands.Focus, "focus", 2, 5));
            Assert.Equal(-1, camera.FocusSpeed);
            await imaging.ExecuteAsync(new Domination.PTZ.PTZCommand(Domination.PTZ.PTZCommands.Focus, "focus", 2, 0));
            Assert.Equal(0, camera.FocusSpeed);
            Assert.Empty(log.Events);
        }

        [Fact]
        public void PackBitsMaskEncodingRoundTrips()
        {
            var data = new byte[] { 0, 0, 0, 0, 0, 7, 1, 2, 3, 0xFF, 0xFF, 0xFF, 9 }
                .Concat(Enumerable.Repeat((byte)0xAA, 200)).Concat(Enumerable.Range(0, 150).Select(i => (byte)i)).ToArray();
            var encoded = new PackbitEncoder().Encode(data).ToArray();
            Assert.True(encoded.Length < data.Length);
            Assert.Equal(data, new PackbitEncoder().Decode(encoded).ToArray());

            // 3 x 5 cells fill two mask bytes: 15 set bits, then one padding bit.
            var full = MotionDetectorManager.GetFullCellBase64Encode(new Onvif.Services.CellLayout { columns = "3", rows = "5" });
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new PackbitEncoder().Decode(Convert.FromBase64String(full)).ToArray());
        }

        private const string FaultTemplate =
            "HTTP/1.1 400 Bad Request\r\nContent-Type: application/soap+xml\r\n\r\n" +
            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:ter=\"http://www.onvif.org/ver10/error\"><s:Body><s:Fault>" +
            "<s:Code><s:Value>s:Sender</s:Value><s:Subcode><s:Value>ter:{0}</s:Value></s:Subcode></s:Code>" +
            "<s:Reason><s:Text xml:lang=\"en\">{1}</s:Text></s:Reason></s:Fault></s:Body></s:Envelope>";

        [Fact]
        public void SoapFaultsBecomeTheCodesExceptions()
        {
            Assert.Throws<OnvifAuthorizeException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "NotAuthorized", "Denied")));
            var notSupported = Assert.Throws<OnvifCameraNotSupportedException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "ActionNotSupported", "Optional Action Not Implemented")));
            Assert.Equal("Optional Action Not Implemented", notSupported.Message);
            Assert.IsType<OnvifCameraProtocolException>(Assert.ThrowsAny<OnvifCameraException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                string.Format(FaultTemplate, "InvalidArgVal", "No such preset"))));
            Assert.Throws<OnvifAuthorizeException>(() => SoapSerializator.DeserializeOnvifDataResponse<Onvif.Services.GetDeviceInformationResponse>(
                "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Digest realm=\"x\"\r\n\r\n"));
        }
    }
}
