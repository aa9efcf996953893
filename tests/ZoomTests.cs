using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Domination.VideoOutput;
using Xunit;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;
using static Tests.PtzTests;

namespace Tests
{
    /// <summary>
    /// The zoom of the mouse PTZ (ВидеоКлиент.UI.PTZLogic, TVideoPanel's zoom rectangle, as the main form joins
    /// them to the video panel), on PtzTests' client: camera 0 with a Pelco-D PTZ, its cell selected by a left press.
    /// </summary>
    [Collection("packetConsts")]
    public class ZoomTests
    {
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
    }
}
