using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Domination.PTZ;
using Onvif.Imp;
using packetParser;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

namespace Tests
{
    /// <summary>
    /// Does with a command packet what the video server does: sends its bytes to the camera address
    /// in the packet (TCP; a broadcast goes to the camera's discovery port on this machine by UDP)
    /// and hands back the camera's answers under the packet's sequence number.
    /// </summary>
    internal class PacketRelay : IServerOnvifPacketsInteractionManager
    {
        private readonly int discoveryPort;

        public PacketRelay(int discoveryPort)
        {
            this.discoveryPort = discoveryPort;
        }

        public Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet)
        {
            return SendCommandToServerAndGetOneResponseAsync(packet, CancellationToken.None);
        }

        public async Task<OnvifCommandsPacket> SendCommandToServerAndGetOneResponseAsync(OnvifCommandsPacket packet, CancellationToken cancellationToken)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(packet.GetIP(), packet.port);
                var stream = client.GetStream();
                await stream.WriteAsync(packet.data, 0, packet.datasize);
                var answer = new MemoryStream();
                await stream.CopyToAsync(answer);
                return Answer(packet, answer.ToArray());
            }
        }

        public async Task<List<OnvifCommandsPacket>> SendCommandAndGetAllResponseForNSecondsAsync(OnvifCommandsPacket packet, TimeSpan time, Action<OnvifCommandsPacket> onNext, CancellationToken token)
        {
            var result = new List<OnvifCommandsPacket>();
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                await udp.SendAsync(packet.data, packet.datasize, new IPEndPoint(IPAddress.Loopback, discoveryPort));
                var end = DateTime.UtcNow + time;
                while (true)
                {
                    var receive = udp.ReceiveAsync();
                    if (await Task.WhenAny(receive, Task.Delay(end - DateTime.UtcNow, token).ContinueWith(_ => { })) != receive)
                        break;
                    var answer = Answer(packet, receive.Result.Buffer);
                    result.Add(answer);
                    onNext?.Invoke(answer);
                }
            }
            return result;
        }

        private static OnvifCommandsPacket Answer(OnvifCommandsPacket packet, byte[] data)
        {
            packet.data = data;
            packet.datasize = data.Length;
            return packet;
        }

        public void Dispose()
        {
        }
    }

    internal class LogSystem : vi.ILogSystem
    {
        public readonly List<string> Events = new List<string>();

        public void log_добавитьСобытие(vi.Событие событие)
        {
            lock (Events) Events.Add(событие.ToString());
        }

        public void logException(Exception e, string actionDescription)
        {
            lock (Events) Events.Add(actionDescription + ": " + e.Message);
        }
    }

    public class OnvifCameraManagerTests : IDisposable
    {
        private readonly OnvifCamera.Camera camera = new OnvifCamera.Camera();
        private readonly PacketRelay relay;
        private readonly OnvifServerInteractionManager server;
        private readonly LogSystem log = new LogSystem();

        public OnvifCameraManagerTests()
        {
            relay = new PacketRelay(camera.DiscoveryPort);
            server = new OnvifServerInteractionManager(relay, new vi.OnvifCommandsPacketVer2());
        }

        public void Dispose()
        {
            camera.Dispose();
        }

        private async Task<OnvifCameraManager> FilledManager(bool onlyPTZ = false)
        {
            var manager = new OnvifCameraManager(server, new NetworkCredential("admin", "admin"), log,
                new Uri("http://127.0.0.1:" + camera.Port), 1, null, relay);
            await manager.OnvifDeviceManager.FillSystemDateAndTimeAsync();
            await manager.FillCameraSettingsAsync(onlyPTZ);
            return manager;
        }

        [Fact]
        public async Task CamerasAreFoundByDiscovery()
        {
            var found = new List<Tuple<string, Uri>>();
            await server.StartDiscovery(TimeSpan.FromSeconds(1), CancellationToken.None, (name, uri) => found.Add(Tuple.Create(name, uri))).Await();
            Assert.Equal("StandIn", found.Single().Item1);
            Assert.Equal(new Uri("http://127.0.0.1:" + camera.Port), found.Single().Item2);
        }

        [Fact]
        public async Task CameraSettingsAreFilledThroughTheServer()
        {
            camera.ClockOffset = TimeSpan.FromHours(-5);
            var manager = await FilledManager();

            Assert.True(manager.OnvifDeviceManager.IsOnvif);
            Assert.True(manager.IsVideo);
            Assert.True(manager.IsPTZ);
            Assert.True(manager.IsImaging);
            Assert.True(manager.FocusMovementSupported);
            Assert.True(manager.IsVideoAnalytics);
            Assert.Equal(2, manager.OnvifDeviceManager.Relays.Length);
            var streams = await manager.OnvifMediaManager.TryGetStreamsUrisAsync();
            Assert.Equal("rtsp://192.168.0.90:554/profile0", streams.Single().Uri);
        }

        [Fact]
        public async Task PresetsAreAddedVisitedAndRemoved()
        {
            var manager = await FilledManager(onlyPTZ: true);
            var ptz = manager.OnvifPTZManager;
            camera.Pan = 0.5f;
            var token = await ptz.AddPresetAsync("Gate");
            camera.Pan = -0.3f;
            await ptz.SetHomePositionAsync();
            await ptz.GoToPresetAsync(token);
            Assert.Equal(0.5f, camera.Pan);
            await ptz.GoToHomePositionAsync();
            Assert.Equal(-0.3f, camera.Pan);
            Assert.Equal("Gate", (await ptz.GetPresetsAsync(false, CancellationToken.None)).Single().name);
            await ptz.RemovePresetAsync(token);
            Assert.Empty(await ptz.GetPresetsAsync(false, CancellationToken.None));
            await Assert.ThrowsAsync<OnvifCameraProtocolException>(() => ptz.GoToPresetAsync(token));
        }

        [Fact]
        public async Task ImagingSettingsAreSavedAndFocusMoves()
        {
            var manager = await FilledManager();
            var imaging = (OnvifImagingSettingsManager)manager.OnvifImagingSettingsManager;
            imaging.ImagingSettings.Brightness = 80;
            await manager.SaveImagingSettingsAsync();
            Assert.Equal(80, camera.Brightness);
            Assert.Equal(50, camera.Contrast);

            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Focus, "focus", 1, 5));
            Assert.Equal(1, camera.FocusSpeed);
            await manager.ExecutePTZCommand(new PTZCommand(PTZCommands.Focus, "focus", 1, 0));
            Assert.Equal(0, camera.FocusSpeed);
        }
    }
}
