using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// PTZ from the client's video cells (ВидеоКлиент.UI.PTZLogic and the slave PTZ mechanism, as the main form
    /// joins them to the video panel): what reaches the video server stand-in, which keeps what the PTZ commands ask.
    /// </summary>
    [Collection("packetConsts")]
    public class PtzTests
    {
        internal static void Raise(Control c, string метод, EventArgs e) =>
            c.GetType().GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        /// <summary>Camera 0 with a Pelco-D PTZ, its cell selected; the job gets the panel, the cell's centre on it and its width.</summary>
        internal static void СPTZКамерой(Action<VideoServer.Сервер, Сервер, Control, Point, int> работа) =>
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                Assert.Equal(packetParser.ErrorCodes.Success, ((ВидеоКлиент.IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                сервер.Видеоустройства[0].PTZ_Протокол = PTZ.ProtocolType.PelcoD;
                Assert.True(ЖдатьПока(() => сервер.Видеоустройства[0].IsPTZ), "the camera took no PTZ protocol");
                var ячейка = форма.VideoPanelsManager.Cells.First(c => c.SourceNo == 0 && Equals(c.Host, адрес)); // (the profile's view may hold other servers' cameras)
                var панель = (Control)форма.VideoPanelsManager.PrimaryVideoPanel;
                Assert.True(ЖдатьПока(() => ячейка.GetCellBoundsInScreenCoords(false).Width > 0), "the cell was not laid out");
                var r = ячейка.GetCellBoundsInScreenCoords(false);
                var центр = панель.PointToClient(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
                Raise(панель, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, центр.X, центр.Y, 0));
                Assert.Same(ячейка, форма.VideoPanelsManager.SelectedCell);
                работа(стенд, сервер, панель, центр, r.Width);
            });

        [Fact]
        public void ANumpadKeyTurnsTheSelectedCellsCameraAndItsReleaseStopsIt()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                Raise(панель, "OnKeyDown", new KeyEventArgs(Keys.NumPad8));
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Тилт == 1, 5000), "no tilt up reached the server");
                Assert.True(стенд.PTZ(0).СкоростьТилт > 0);
                Assert.Equal(0, стенд.PTZ(0).Пан);
                Raise(панель, "OnKeyUp", new KeyEventArgs(Keys.NumPad8));
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Тилт == 0, 5000), "the release did not stop the camera");
                Raise(панель, "OnKeyDown", new KeyEventArgs(Keys.Add));
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Зум == 1, 5000), "no zoom in reached the server");
                Raise(панель, "OnKeyUp", new KeyEventArgs(Keys.Add));
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Зум == 0, 5000), "the release did not stop the zoom");
            });
        }

        [Fact]
        public void AClickGivesTheCameraToTheMouseWhichTurnsItsWheelFocusesAndLeavingStops()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                Raise(панель, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, центр.X, центр.Y, 120));
                ЖдатьПока(() => false, 300);
                Assert.Null(стенд.PTZ(0).ПоследняяКоманда); // not steered by the mouse yet: the wheel does nothing
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, центр.X, центр.Y, 0));
                Assert.True(ЖдатьПока(() => панель.PointToScreen(центр) == Control.MousePosition, 2000), "the pointer was not put on the cell's centre: " + Control.MousePosition);
                Raise(панель, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, центр.X, центр.Y, 120));
                // the focus lasts only until the next stop, which the form's timers send (the focus stop 100 ms later, the
                // mouse PTZ's dead-zone stop): waited for without pumping the form's messages, so the short focus is not missed
                Assert.True(System.Threading.SpinWait.SpinUntil(() => стенд.PTZ(0).Фокус == -1, 5000), "the wheel did not focus near");
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Фокус == 0, 5000), "the focus was not stopped after the wheel");
                Cursor.Position = панель.PointToScreen(new Point(центр.X + ширина / 4, центр.Y)); // right of the centre, in the cell
                Raise(панель, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, центр.X + ширина / 4, центр.Y, 0));
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Пан == 1, 5000), "the mouse right of the centre did not pan right");
                Raise(панель, "OnMouseLeave", EventArgs.Empty);
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Пан == 0, 5000), "leaving the panel did not stop the camera");
            });
        }

        [Fact]
        public void AClickOnTheMasterCellTurnsItsSlavePtzCamera()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                Видеовход мастер = сервер.Видеоустройства[0], подчинённая = сервер.Видеоустройства[1];
                bool эхо = false; // the server's echo of the last setting (after that of the points)
                мастер.ParameterChanged += (о, настройка, значение) => эхо |= настройка.EndsWith("ptz.slave");
                подчинённая.PTZ_Протокол = PTZ.ProtocolType.Panasonic_850;
                подчинённая.изменитьНастройку("ptz.control.calibration1", "0;40;0;0;40;0"); // zoom = 40 / view angle, both ways
                подчинённая.изменитьНастройку("ptz.control.maxzoom", "20");
                подчинённая.изменитьНастройку("ptz.control.interpolation_vert", 2);
                подчинённая.изменитьНастройку("ptz.control.interpolation_horiz", 2);
                мастер.УправляемаяPTZКамера = подчинённая.Маркер;
                var точки = мастер.ТочкиСоответствияСPTZКамерой;
                foreach (var (x, y) in new[] { (0, 0), (4095, 0), (0, 4095), (4095, 4095) })
                    точки.создатьНовую(new Point(x, y), new ПоложениеПоворотнойКамеры(10 + x / 100.0, 20 + y / 200.0, 0));
                точки.сохранитьТочки();
                мастер.ИспользоватьУправляемуюPTZКамеру = true;
                // all the mechanism asks of the two cameras (the rights and the slave's state come from the server)
                Func<string> готовность = () => $"PTZ {подчинённая.IsPTZ}, slave {мастер.ИспользоватьУправляемуюPTZКамеру} {мастер.УправляемаяPTZКамера}, " +
                    $"rights {подчинённая.МожемУправлять}, state {подчинённая.Состояние}, PTZ3 {сервер.Версия.ПоддерживаемPTZ3}, cells " +
                    string.Join(",", ((Domination.VideoOutput.IVideoPanel)панель).Cells.Where(c => c.GetCellBoundsInScreenCoords(false).Contains(панель.PointToScreen(центр))).Select(c => c.Tag?.GetType().Name + " " + c.Tag)) +
                    ", log " + string.Join(" | ", Application.OpenForms.Cast<Form>().Select(f => { try { return ConfigurationExportTests.Журнал(f); } catch (InvalidOperationException) { return ""; } }));
                Assert.True(ЖдатьПока(() => подчинённая.IsPTZ && мастер.ИспользоватьУправляемуюPTZКамеру && подчинённая.МожемУправлять
                    && подчинённая.Состояние == ВидеоКлиент.utils.ВклВыклType.Вкл && сервер.Версия.ПоддерживаемPTZ3
                    && !подчинённая.ПараметрыПоворотнойКамеры.Калибровка.IsEmpty && эхо), "the slave PTZ settings were not taken: " + готовность());
                // the echo of its own points is not read again (it would keep pan and tilt in tenths only)
                Assert.Contains(50.95, точки.получитьПоложенияПоворотнойКамеры().Cast<ПоложениеПоворотнойКамеры>().Select(п => п.pan));
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, центр.X, центр.Y, 0));
                Assert.True(ЖдатьПока(() => стенд.PTZ(1).ПакетовКоманд == 1, 5000), "the slave camera got no move: " + готовность());
                Assert.NotEmpty(стенд.PTZ(1).КомандыПакета);
                Assert.Equal(0, стенд.PTZ(0).ПакетовКоманд);
                Assert.Null(стенд.PTZ(0).ПоследняяКоманда); // the click went to the slave, the master is not steered
                var угол = new Point(центр.X + ширина / 5, центр.Y + ширина / 5); // a rectangle drawn from the centre
                Raise(панель, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, центр.X, центр.Y, 0));
                Raise(панель, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, угол.X, угол.Y, 0));
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, угол.X, угол.Y, 0));
                Assert.True(ЖдатьПока(() => стенд.PTZ(1).ПакетовКоманд == 2, 5000), "the rectangle did not move the slave camera");
                Assert.Equal(4, стенд.PTZ(1).КомандыПакета.Length); // pan, tilt, zoom and an autofocus (a point: no zoom)
            });
        }

        [Fact]
        public void TheUsersJoystickTurnsAndZoomsTheSelectedCellsCamera()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                var форма = (главнаяФорма)панель.FindForm().Controls.OfType<КлиентскаяФорма>().Single();
                var id = Guid.NewGuid();
                var установки = форма.рабочийПроект.GetПользовательскиеУстановки();
                установки.JoystickSettings = new vi.JoystickSettings { Id = id, Precision = 3, PanTiltMaxSpeed = 16, ZoomMaxSpeed = 7 };
                форма.рабочийПроект.SetПользовательскиеУстановки(установки);
                var применить = typeof(главнаяФорма).GetMethod("установитьНастройкиИзПрофиля", BindingFlags.NonPublic | BindingFlags.Instance);
                try
                {
                    применить.Invoke(форма, null); // no such joystick: the client goes on without it
                    var джойстик = DirectInput.Joystick.Attach(id);
                    применить.Invoke(форма, null);
                    джойстик.Y = 0; // stick full forward
                    Assert.True(ЖдатьПока(() => стенд.PTZ(0).Тилт == 1, 5000), "the stick pushed forward did not tilt the camera up");
                    Assert.Equal(0, стенд.PTZ(0).Пан);
                    джойстик.Y = DirectInput.Joystick.Centre;
                    Assert.True(ЖдатьПока(() => стенд.PTZ(0).Тилт == 0, 5000), "the stick at rest did not stop the camera");
                    джойстик.Z = 65535;
                    Assert.True(ЖдатьПока(() => стенд.PTZ(0).Зум == 1, 5000), "the lever did not zoom in");
                    джойстик.Z = DirectInput.Joystick.Centre;
                    Assert.True(ЖдатьПока(() => стенд.PTZ(0).Зум == 0, 5000), "the lever at rest did not stop the zoom");
                }
                finally
                {
                    установки.JoystickSettings = null;
                    форма.рабочийПроект.SetПользовательскиеУстановки(установки);
                    применить.Invoke(форма, null);
                }
            });
        }
    }
}
