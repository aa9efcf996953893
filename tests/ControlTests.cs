using System;
using System.Linq;
using System.Windows.Forms;
using Domination;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The embeddable video control (Domination DominationControl) as its host programs use it: made on a host's form,
    /// started with a login, set up as the plate-recognition programs' wrapper does, a server added, its camera put in
    /// the view and its pictures subscribed.
    /// </summary>
    [Collection("packetConsts")]
    public class ControlTests
    {
        /// <summary>Starts the stand-in and a host form with the started control, runs the job, stops both.</summary>
        internal static void СКонтролом(Action<DominationControl, HOST> работа)
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var хост = new Form { Size = new System.Drawing.Size(640, 480) };
            var контрол = new DominationControl { Dock = DockStyle.Fill };
            хост.Controls.Add(контрол);
            контрол.УправляемаяФорма = хост;
            хост.Show();
            try
            {
                контрол.start("admin", "secret");
                работа(контрол, new HOST { ip = "127.0.0.1", port = (ushort)стенд.Порт });
            }
            finally
            {
                контрол.stop();
                хост.Dispose();
                стенд.Остановить();
            }
        }

        [Fact]
        public void AHostStartedControlLogsInToTheServerShowsItsCameraAndHandsOnItsPictures()
        {
            СКонтролом((контрол, сервер) =>
            {
                ServerState? подключён = null;
                контрол.ServerStateChanged += (состояние, действие) => { if (состояние.State == ConnectionState.Connected) подключён = состояние; };
                // As the plate-recognition programs' wrapper (Alrelin.DominationWrapper) sets the control up: its own controls hidden, a one-cell live view.
                var помощник = new Alrelin.DominationWrapper.DominationHelperBase(контрол);
                помощник.HideControls();
                Assert.False(помощник.ControlsEnabled);
                помощник.OpenNewView1x1(true);
                Assert.Equal("virtual view", контрол.CurrentView.Description.Name);
                var серверКонтрола = контрол.addServer2(сервер);
                Assert.NotNull(серверКонтрола);
                Assert.True(ClientStartTests.ЖдатьПока(() => подключён != null), "the server did not become connected");
                Assert.Equal(сервер.port, подключён.Value.Server.port);
                ICell ячейка = null;
                ICell добавлена = null;
                контрол.CamAdded += (вид, c) => добавлена = c;
                контрол.CurrentView.addCam(сервер, 1, ref ячейка);
                Assert.True(ClientStartTests.ЖдатьПока(() => добавлена != null), "the camera was not put in the view");
                Assert.Equal(1, добавлена.VideoSource);
                Assert.Equal(сервер.port, добавлена.Host.port);
                // PTZ commands: the stand-in's cameras have no PTZ; a camera or a server it does not know is told apart.
                var ptz = (IPTZCommandDispatcher)контрол.PTZCommandDispatcher;
                Assert.Equal(ErrorCodes.InvalidValue, ptz.Pantilt(сервер, 0, PtzDirection.Up, 5));
                Assert.Equal(ErrorCodes.InvalidSourceNo, ptz.Pantilt(сервер, 9, PtzDirection.Up, 5));
                Assert.Equal(ErrorCodes.InvalidHost, ptz.Pantilt(new HOST { ip = "127.0.0.1", port = 1 }, 0, PtzDirection.Up, 5));

                int ширина = 0, высота = 0;
                var картинки = (IImageDispatcher6)контрол.ImageDispatcher;
                картинки.ImageRecieved2 += (ref ImageInfo2 картинка) => { ширина = картинка.width; высота = картинка.height; };
                Assert.Equal(ErrorCodes.Success, картинки.subscribeImage(сервер, 0, true, true));
                Assert.True(ClientStartTests.ЖдатьПока(() => ширина > 0), "no picture of the camera came");
                Assert.True(высота > 0);
            });
        }

        /// <summary>The frames of two cameras of one server are subscribed; giving one up keeps the other's frames coming.</summary>
        [Fact]
        public void GivingUpOneCamerasFramesKeepsTheOtherCameraOfItsServerComing()
        {
            СКонтролом((контрол, сервер) =>
            {
                bool подключён = false;
                контрол.ServerStateChanged += (состояние, действие) => { if (состояние.State == ConnectionState.Connected) подключён = true; };
                Assert.NotNull(контрол.addServer2(сервер));
                Assert.True(ClientStartTests.ЖдатьПока(() => подключён), "the server did not become connected");
                var кадров = new int[2];
                var картинки = (IImageDispatcher6)контрол.ImageDispatcher;
                картинки.VideoDataRecieved += (ref VideoDataInfo кадр) => { if (кадр.camIndex < 2) System.Threading.Interlocked.Increment(ref кадров[кадр.camIndex]); };
                Assert.Equal(ErrorCodes.Success, картинки.subscribeImage(сервер, 0, true, true));
                Assert.Equal(ErrorCodes.Success, картинки.subscribeImage(сервер, 1, true, true));
                Assert.True(ClientStartTests.ЖдатьПока(() => кадров[0] > 0 && кадров[1] > 0), "no frames of the two cameras came");
                Assert.Equal(ErrorCodes.Success, картинки.subscribeImage(сервер, 1, false, true));
                System.Threading.Thread.Sleep(1000);
                int было = кадров[0];
                Assert.True(ClientStartTests.ЖдатьПока(() => кадров[0] > было + 2, 5000), "the other camera's frames stopped");
            });
        }

        /// <summary>
        /// The COM decoder (ProgId Domination.Decoder) that hosts feed with the compressed frames the control hands
        /// out: a camera's JPEG frame comes back as a picture of the frame's size. Made directly (no COM here).
        /// </summary>
        [Fact]
        public void TheDecoderTurnsACamerasFrameIntoAPictureOfItsSize()
        {
            byte[] jpeg;
            using (var картинка = new System.Drawing.Bitmap(64, 48))
            using (var поток = new System.IO.MemoryStream())
            {
                картинка.Save(поток, System.Drawing.Imaging.ImageFormat.Jpeg);
                jpeg = поток.ToArray();
            }
            // the frame as the control's VideoDataRecieved hands it on: the packet's data (its image header is read apart)
            var кадр = jpeg;
            var камера = new HOST { ip = "127.0.0.1", port = 7000 };
            ImageInfo2? получена = null;
            using (var декодер = new Decoder())
            {
                декодер.ImageDecoded2 += (ref ImageInfo2 info) => получена = info;
                декодер.Decode(new VideoDataInfo { camHost = камера, camIndex = 2, data = кадр, dataSize = кадр.Length, dataTypeCode = VideoDataType.modJpeg });
                Assert.True(ClientStartTests.ЖдатьПока(() => получена != null, 5000), "no picture came");
            }
            Assert.Equal(64, получена.Value.width);
            Assert.Equal(48, получена.Value.height);
            Assert.True(получена.Value.data.Length >= получена.Value.pitch * 48, "the picture's pixels are missing");
            Assert.Equal(2, получена.Value.camIndex);
            Assert.Equal(камера.port, получена.Value.camHost.port);
        }
    }
}
