using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.VideoOutput;
using Xunit;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The zoom of the mouse PTZ (003 ВидеоКлиент.UI.PTZLogic, 033 TVideoPanel's zoom rectangle, as the main form joins
    /// them to the video panel), on PtzTests' client: camera 0 with a Pelco-D PTZ, its cell selected by a left press.
    /// </summary>
    [Collection("packetConsts")]
    public class ZoomTests
    {
        static void Raise(Control c, string метод, EventArgs e) =>
            c.GetType().GetMethod(метод, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });

        static void СPTZКамерой(Action<VideoServer.Сервер, Сервер, Control, Point, int> работа) =>
            typeof(PtzTests).GetMethod("СPTZКамерой", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { работа });

        [Fact]
        public void AButtonPressedWhileTheMouseSteersZoomsUntilNoButtonIsHeld()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, центр.X, центр.Y, 0)); // the mouse steers the camera
                Raise(панель, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, центр.X, центр.Y, 0));
                // the zoom lasts until PTZLogic's zoom timer finds no button held (none is, in the test): waited for without pumping
                Assert.True(System.Threading.SpinWait.SpinUntil(() => стенд.PTZ(0).Зум == -1, 5000), "the right button did not zoom out");
                Assert.True(ЖдатьПока(() => стенд.PTZ(0).Зум == 0, 5000), "the zoom was not stopped with no button held");
            });
        }

        [Fact]
        public void ADragDrawsTheZoomRectangleTheCellZoomsToItAndTheEndOfSteeringClearsIt()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                var ячейка = ((IVideoPanel)панель).Cells.First(c => c.GetCellBoundsInScreenCoords(false).Contains(панель.PointToScreen(центр)));
                var угол = new Point(центр.X + ширина / 5, центр.Y + ширина / 5);
                Raise(панель, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, угол.X, угол.Y, 0));
                var зона = ((IVideoPanel)панель).ZoomRect;
                Assert.InRange(зона.X, центр.X - 2, центр.X + 2); // the rectangle drawn from the press to the mouse
                Assert.InRange(зона.X + зона.Width, угол.X - 2, угол.X + 2);
                Assert.False(ячейка.Zoomed);
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, угол.X, угол.Y, 0));
                Assert.True(ячейка.Zoomed, "the cell of a PTZ camera did not zoom to the rectangle"); // (a click does not zoom it)
                Assert.False(((IVideoPanel)панель).ZoomRect.IsEmpty); // kept drawn while the mouse steers in it
                Raise(панель, "OnMouseLeave", EventArgs.Empty);
                Assert.False(ячейка.Zoomed);
                Assert.True(((IVideoPanel)панель).ZoomRect.IsEmpty, "the end of the mouse PTZ did not clear the rectangle");
            });
        }
        [Fact]
        public void ARectangleDrawnOnTheMasterCellZoomsItsSlavePtzCamera()
        {
            СPTZКамерой((стенд, сервер, панель, центр, ширина) =>
            {
                Видеовход мастер = сервер.Видеоустройства[0], подчинённая = сервер.Видеоустройства[1];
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
                Assert.True(ЖдатьПока(() => подчинённая.IsPTZ && мастер.ИспользоватьУправляемуюPTZКамеру && подчинённая.МожемУправлять
                    && подчинённая.Состояние == ВидеоКлиент.utils.ВклВыклType.Вкл && сервер.Версия.ПоддерживаемPTZ3
                    && !подчинённая.ПараметрыПоворотнойКамеры.Калибровка.IsEmpty), "the slave PTZ settings were not taken");
                var угол = new Point(центр.X + ширина / 5, центр.Y + ширина / 5);
                Raise(панель, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, угол.X, угол.Y, 0));
                Raise(панель, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, угол.X, угол.Y, 0));
                Assert.True(ЖдатьПока(() => стенд.PTZ(1).ПакетовКоманд == 1, 5000), "the slave camera got no move");
                Assert.Equal(4, стенд.PTZ(1).КомандыПакета.Length); // pan, tilt, zoom and an autofocus (a point: no zoom)
            });
        }
    }
}
