using System;
using System.Linq;
using System.Threading;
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
    /// <summary>
    /// A live view and an archive view whose server was switched off and on again from its context menu
    /// stream again (the switch-off left the server's cameras in the cells, so the connect found no empty cell to put the new
    /// server's cameras in); a storage's camera dropped into a playing archive view plays in step with the server's.
    /// </summary>
    [Collection("packetConsts")]
    public class ServerReconnectTests
    {
        /// <summary>The item of the object's context menu in the inspector clicked.</summary>
        static void Меню(КлиентскаяФорма форма, object объект, string пункт)
            => ((ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector).ПолучитьКонтекстноеменю(new[] { (IОбъектВДереве)объект })
                .MenuItems.Cast<MenuItem>().Single(i => i.Text == пункт).PerformClick();

        /// <summary>The server switched off and on from its context menu: the new server object.</summary>
        static Сервер ОтключитьИПодключить(КлиентскаяФорма форма, Сервер сервер, IPAddress адрес)
        {
            Меню(форма, сервер, "Отключить");
            IНеподключённыйСервер найденный = null;
            Assert.True(ЖдатьПока(() => (найденный = форма.ДиспетчерСерверов.Найденные.FirstOrDefault(н => Equals(н.Host, адрес))) != null), "the server was not switched off");
            Меню(форма, найденный, "Подключить");
            return Готовый(форма, адрес);
        }

        /// <summary>(Cameras put in from their context menu after the views tree's window was closed: the project's views were read
        /// anew, and the connect put back only the cells of the view object opened before.)</summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void AViewStreamsAgainAfterItsServerIsSwitchedOffAndOnFromItsContextMenu(bool вРеальномВремени, bool камерыПослеОткрытия)
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.УправляемаяФорма.Show();
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                var имя = "reconnect-" + Guid.NewGuid().ToString("N");
                форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, вРеальномВремени, 1, 2));
                try
                {
                    for (int i = 0; i < 2 && !камерыПослеОткрытия; i++)
                        форма.рабочийПроект.SetCell(имя, new CellType(i, адрес, i, 0, false));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    if (камерыПослеОткрытия) // the views tree's window shown and closed (its button): the project reads its views anew
                    {
                        ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.ShowTree(форма, true);
                        ВидеоКлиент.UI.TreeOfViews.TreeOfViewsLogic.ShowTree(форма, false);
                        foreach (var камера in сервер.Видеоустройства.OfType<Видеовход>().Where(к => к.ПорядковыйНомер < 2).ToList())
                            Меню(форма, камера, "Добавить камеру в вид");
                    }
                    сервер = ОтключитьИПодключить(форма, сервер, адрес);
                    if (вРеальномВремени)
                    {
                        var кадров = new int[2];
                        форма.СистемныеОбъекты.DecodersManager.ImageDecoded += (decoder, client, buffer) =>
                        {
                            if (client is Clients.IVideoClient в && Equals(client.Host, адрес) && в.SourceNo < 2)
                                Interlocked.Increment(ref кадров[в.SourceNo]);
                        };
                        Assert.True(ЖдатьПока(() => кадров.All(к => к > 3), 10000), "live frames after the reconnect: " + string.Join(", ", кадров));
                    }
                    else
                        ИграетПослеПодключения(форма, сервер, стенд);
                }
                finally
                {
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    форма.Project.Save();
                }
            });
        }

        /// <summary>The archive view's cameras are back on the switched-on server: its player alone in the list, and ► moves the time.</summary>
        static void ИграетПослеПодключения(КлиентскаяФорма форма, Сервер сервер, VideoServer.Сервер стенд)
        {
            Assert.True(ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DayList.Count > 0), "the player got no day list");
            var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
            var плееры = ArchiveExportTests.Поле<Clients.TPlayerList>(форма, "players");
            Assert.Equal(new object[] { сервер.Плеер }, плееры.Players.Cast<object>()); // the switched-off server's player left the list
            var начало = стенд.КонецАрхива.AddMinutes(-30);
            панель.установитьДату(начало);
            панель.PerformButtonPlayClick(); // ►
            Assert.True(ЖдатьПока(() => Utils.TimeConverter.timeIndex2time(плееры.PlayTime) > начало.AddSeconds(2), 10000),
                "► moved nothing: " + Utils.TimeConverter.timeIndex2time(плееры.PlayTime));
        }

        /// <summary>(Made while an archive view is open, the cameras and the microphone are shown as their player's objects, which the
        /// switch-off left in the tree.)</summary>
        [Fact]
        public void AVirtualArchiveViewPlaysAgainAndItsServersTreeNodeHoldsEachOfItsDevicesOnceAfterSwitchOffs()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var сервер = САрхивнымВидом(форма, адрес, 0, 1);
                for (int раз = 0; раз < 2; раз++)
                    сервер = ОтключитьИПодключить(форма, сервер, адрес);
                ЖдатьПока(() => false, 1000);
                var узел = (TreeNode)сервер.управлениеОтображением.GetUIObject(форма.СистемныеОбъекты.ObjectsInspector);
                Assert.Equal(new[] { "Камера 1", "Камера 2", "Ввод/Вывод", "Микрофон 1" }, узел.Nodes.Cast<TreeNode>().Select(у => у.Text));
                ИграетПослеПодключения(форма, сервер, стенд); // the virtual view keeps no cells: its cameras were noted at the switch-off
            });
        }

        /// <summary>(Its player joined by a stop and rewind of all: the server's frames sent on meanwhile, minutes ahead, came into the
        /// players' list after the rewind, and beside them the list put the storage's record out in one burst.)</summary>
        [Fact]
        public void AStoragesCameraDroppedIntoAPlayingArchiveViewPlaysInStepWithIt()
        {
            ВПапкеВЗаписанномЧасе("reconnect-storage", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var сервер = САрхивнымВидом(форма, адрес, 1);
                var хранилище = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало);
                var камера = хранилище.Видеоустройства.Cast<IВидеовход>().Single();
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                var плееры = ArchiveExportTests.Поле<Clients.TPlayerList>(форма, "players");
                for (int раз = 0; раз < 3; раз++)
                {
                    панель.установитьДату(начало.AddSeconds(10));
                    панель.PerformButtonPlayClick(); // ►
                    Assert.True(ЖдатьПока(() => плееры.PlayTime > Utils.TimeConverter.time2timeIndex(начало.AddSeconds(11)), 10000), "the view did not play");
                    var было = плееры.PlayTime;
                    Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер)); // dropped while the view plays
                    ЖдатьПока(() => false, 5000);
                    // both players read a little ahead of the time shown: the storage's within 2 s of the server's
                    Assert.True(Math.Abs((хранилище.Now - сервер.Плеер.Now).TotalSeconds) <= 2,
                        "drop " + раз + ": the storage's player at " + хранилище.Now.ToString("HH:mm:ss") + ", the server's at " + сервер.Плеер.Now.ToString("HH:mm:ss"));
                    Assert.InRange(плееры.PlayTime, было + 3, было + 7); // the view at 1 s a second
                    панель.PerformButtonPlayClick(); // ■
                    ЖдатьПока(() => false, 2500);
                    ((IViewManager)форма).убратьКамеруИзВида(камера.Host, камера.ПорядковыйНомер);
                }
            }));
        }
    }
}
