using System;
using System.Linq;
using System.Windows.Forms;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>The video panel's cells as the user meets them right after login: a click on a cell selects it.</summary>
    [Collection("packetConsts")]
    public class CellClickTests
    {
        /// <summary>The client as its program starts it (logged in as admin; the window placed as the profile keeps it) and
        /// shows it: the job, then stop.</summary>
        static void Клиент(Action<КлиентскаяФорма> работа) => СФормой(форма =>
        {
            ((УправляемаяФорма)форма.УправляемаяФорма).Проект = форма.рабочийПроект;
            форма.УправляемаяФорма.Show();
            Application.DoEvents();
            работа(форма);
        });

        /// <summary>A left click at the given part of the panel's width and height, through the panel's mouse events.</summary>
        static void Щёлкнуть(КлиентскаяФорма форма, double x, double y)
        {
            var панель = (Control)форма.VideoPanelsManager.PrimaryVideoPanel;
            var е = new MouseEventArgs(MouseButtons.Left, 1, (int)(панель.ClientSize.Width * x), (int)(панель.ClientSize.Height * y), 0);
            PtzTests.Raise(панель, "OnMouseDown", е);
            PtzTests.Raise(панель, "OnMouseUp", е);
        }

        [Fact]
        public void AClickOnACellOfTheViewOpenedAtLoginSelectsIt()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            var имя = "cellclick-" + Guid.NewGuid().ToString("N");
            try
            {
                Клиент(форма =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    Готовый(форма, адрес);
                    форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 2, 2));
                    for (int i = 0; i < 4; i++)
                        форма.рабочийПроект.SetCell(имя, new CellType(i, адрес, i % 2, 0, false));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    Щёлкнуть(форма, 0.25, 0.75);
                    Assert.Same(форма.VideoPanelsManager.Cells.ElementAt(2), форма.VideoPanelsManager.SelectedCell);
                });
                Клиент(форма => // the view is the last one opened: the login opens it
                {
                    Assert.Equal(имя, (string)форма.Вид.имя);
                    Щёлкнуть(форма, 0.45, 0.45); // near the cell's inner corner: the cells are where the panel is on the screen
                    Assert.Same(форма.VideoPanelsManager.Cells.ElementAt(0), форма.VideoPanelsManager.SelectedCell);
                });
            }
            finally
            {
                СФормой(форма =>
                {
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    форма.рабочийПроект.RemoveServer(адрес);
                });
                стенд.Остановить();
            }
        }
    }
}
