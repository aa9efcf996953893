/*
 * Drives the client's main form end to end against a video server started in-process on the
 * loopback address. The tests build, start and stop each client through one helper, and a test
 * that needs a restart opens a second client on the same stored profile. Private fields are found
 * by reflection along the whole base-type chain, because many are declared on a base class of the
 * form. The test's view and server are removed from the profile afterwards so later runs do not
 * see them. The last test starts a separate service process beside the client and looks for the
 * login record in the form's log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.UI.TreeOfViews;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The client's main form as the user meets it: the object tree, a camera put into a view by the tree's
    /// command, the views-tree button, the first view after an automatic login, a view's own cell settings,
    /// the login beside AxisService.
    /// </summary>
    [Collection("packetConsts")]
    public class ClientMainFormTests
    {
        /// <summary>
        /// Walks from the object's runtime type up through its base types and takes the first one
        /// that declares the private instance field. A name found nowhere ends in First's
        /// InvalidOperationException, and a wrong T ends in a cast exception.
        /// </summary>
        static T Поле<T>(object o, string имя) => (T)o.GetType().BaseTypeChain().Select(t => t.GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance))
            .First(f => f != null).GetValue(o);

        /// <summary>The client as its program starts it (the name and password null: the stored login), shown; the job, then stop.</summary>
        static void Клиент(string имя, Action<КлиентскаяФорма> работа, Func<УправляемаяФорма, КлиентскаяФорма> создать = null)
        {
            // The client form fills its host. The host's controls are created before start runs,
            // and the host is shown only after start.
            var управляемаяФорма = new УправляемаяФорма();
            var форма = создать?.Invoke(управляемаяФорма) ?? new КлиентскаяФорма(управляемаяФорма, false, null, null);
            форма.Dock = DockStyle.Fill;
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            try
            {
                // A null name also passes a null password, so start falls back to the stored
                // login. Any other name is paired with the fixed test password.
                форма.start(имя, имя == null ? null : "secret");
                управляемаяФорма.Show();
                работа(форма);
            }
            finally
            {
                // Stopping and disposing in finally means a failing job still stops its client and
                // frees the host.
                форма.stop();
                управляемаяФорма.Dispose();
            }
        }

        /// <summary>The video server stand-in and a view name of this test's own; both leave the profile afterwards.</summary>
        static void СоСтендомИВидом(Action<IPAddress, string> работа)
        {
            // The server listens on loopback, and the port it reports after Запустить builds the
            // address the client connects to.
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var имя = "main-form-" + Guid.NewGuid().ToString("N");
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            try { работа(адрес, имя); }
            finally
            {
                // Cleanup needs a client of its own because the job's clients have already
                // stopped. It removes the view and the server from the profile before the server
                // stops.
                Клиент("admin", форма =>
                {
                    форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    форма.рабочийПроект.RemoveServer(адрес);
                });
                стенд.Остановить();
            }
        }

        [Fact]
        public void TheObjectTreeShowsTheServersCamerasAndAClickOnACameraShowsItsProperties()
        {
            Клиент("admin", форма =>
            {
                форма.установитьВидимостьИнспектора(true);
                var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
                стенд.Запустить();
                var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
                try
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = Готовый(форма, адрес).Видеоустройства[1];
                    var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                    var дерево = Поле<TreeView>(инспектор, "деревоОбъектов");
                    TreeNode узел = null;
                    // Polls until a second-level node, under any root, has the camera as its Tag,
                    // because the tree fills after the connect returns.
                    Assert.True(ЖдатьПока(() => (узел = дерево.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Tag == камера)) != null),
                        "the tree does not list the server's camera");
                    // Expanding the parent and pumping messages lays the row out, so its Bounds
                    // give a real point on screen.
                    дерево.Nodes.Cast<TreeNode>().First(n => n.Nodes.Contains(узел)).Expand();
                    Application.DoEvents();

                    // what the user sees at the camera's row is the tree itself
                    var точка = дерево.PointToScreen(new System.Drawing.Point(узел.Bounds.Left + 5, узел.Bounds.Top + узел.Bounds.Height / 2));
                    // Descends from the host to the deepest child under the screen point. If any
                    // other control covered the row, the descent would stop there and the Same
                    // check would fail.
                    Control под = форма.УправляемаяФорма, ребёнок;
                    while ((ребёнок = под.GetChildAtPoint(под.PointToClient(точка))) != null)
                        под = ребёнок;
                    Assert.Same(дерево, под);

                    // The protected mouse handlers are invoked directly, as a press and a release
                    // at a point inside the row.
                    foreach (var событие in new[] { "OnMouseDown", "OnMouseUp" }) // a click on the camera's row
                        typeof(Control).GetMethod(событие, BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(дерево, new object[] { new MouseEventArgs(MouseButtons.Left, 1, узел.Bounds.Left + 5, узел.Bounds.Top + 2, 0) });
                    var сетка = Поле<PropertyGrid>(инспектор, "панельСвойств");
                    // Beyond the selection, the grid must be visible and more than 50 pixels tall,
                    // so a selection in a collapsed panel does not pass.
                    Assert.True(ЖдатьПока(() => ВидеоКлиент.utils.ОбъектСоСлужбами.Снять(сетка.SelectedObject) == камера, 5000), "the click did not show the camera's properties");
                    Assert.True(сетка.Visible && сетка.Height > 50);
                }
                finally
                {
                    // Removing the server from the profile keeps it out of later clients that
                    // share the profile.
                    форма.рабочийПроект.RemoveServer(адрес);
                    стенд.Остановить();
                }
            });
        }

        [Fact]
        public void ACameraAddedToACellByTheTreesCommandIsInThatCellAfterSaveAndRestart()
        {
            СоСтендомИВидом((адрес, имя) =>
            {
                Клиент("admin", форма =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = Готовый(форма, адрес).Видеоустройства[1];
                    // A 2x2 view of the test's own name. Selecting cell index 2, the third cell,
                    // makes it where the tree's command puts the camera.
                    форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 2, 2));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    форма.VideoPanelsManager.SelectedCell = форма.VideoPanelsManager.Cells.ElementAt(2);
                    var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                    инспектор.отметитьВДереве(камера);
                    // The context menu is built from the inspector's current selection, so the
                    // wait makes sure the camera is selected before the menu is asked for.
                    Assert.True(ЖдатьПока(() => инспектор.SelectedObjects.Contains(камера), 5000));
                    инспектор.ПолучитьКонтекстноеменю(инспектор.SelectedObjects).MenuItems.Cast<MenuItem>().Single(i => i.Text == "Добавить камеру в вид").PerformClick();
                    // Saving through the menu item writes the profile that the second client reads
                    // back.
                    Поле<MenuItem>(форма, "menuItem_Сохранить").PerformClick();
                });
                Клиент("admin", форма =>
                {
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    // In the restarted client, cell 2's Tag must become device 1 of the same
                    // server, which the saved view alone can bring about.
                    var сервер = Готовый(форма, адрес);
                    Assert.True(ЖдатьПока(() => форма.VideoPanelsManager.Cells.ElementAt(2).Tag == сервер.Видеоустройства[1]), "the cell did not keep its camera");
                });
            });
        }

        [Fact]
        public void TheViewsTreeButtonShowsTheTreeAndASecondClickHidesIt()
        {
            Клиент("admin", форма =>
            {
                var тулбар = Поле<ToolBar>(форма, "тулбар");
                var кнопка = Поле<ToolBarButton>(форма, "toolBarButton_ViewsTree");
                Func<bool> деревоВидно = () => Все(форма).OfType<TreeOfViewsUI>().Any(t => t.Visible);
                // OnButtonClick is protected, so reflection raises the toolbar's click the way a
                // user's click would. The second, identical click must hide the tree again.
                var нажать = typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance);
                нажать.Invoke(тулбар, new object[] { new ToolBarButtonClickEventArgs(кнопка) });
                Assert.True(деревоВидно(), "the views tree did not show");
                нажать.Invoke(тулбар, new object[] { new ToolBarButtonClickEventArgs(кнопка) });
                Assert.False(деревоВидно(), "the second click did not hide the views tree");
            });
        }

        [Fact]
        public void AnAutomaticLoginOpensTheLastViewWithAllItsCells()
        {
            СоСтендомИВидом((адрес, имя) =>
            {
                Клиент("admin", форма =>
                {
                    форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 2, 2));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    // The name is set as the login dialog would set it before the autologin item
                    // is clicked. The assertion then checks that the item stored this login's
                    // password.
                    Поле<Настройки>(форма, "настройки").ПоследнийЛогин = "admin"; // as the login dialog keeps the name
                    Поле<MenuItem>(форма, "menuItem_Autologin").PerformClick(); // this login's password is kept for the next start
                    Assert.Equal("secret", Поле<Настройки>(форма, "настройки").ПоследнийПароль);
                });
                try
                {
                    // A null name makes start use the stored login, so the last view, the test's
                    // 2x2 one, must come up with its 4 cells.
                    Клиент(null, форма =>
                    {
                        Assert.Equal(имя, (string)форма.Вид.имя);
                        Assert.Equal(4, форма.VideoPanelsManager.Cells.Count());
                    });
                }
                finally
                {
                    // The second click runs in a fresh client even when the checks fail, so the
                    // autologin set above does not carry into later tests.
                    Клиент("admin", форма => Поле<MenuItem>(форма, "menuItem_Autologin").PerformClick());
                }
            });
        }

        [Fact]
        public void ALiveViewsSavedFullFrameAndSoundOfACellReachItsCamera()
        {
            СоСтендомИВидом((адрес, имя) =>
            {
                Клиент("admin", форма =>
                {
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = Готовый(форма, адрес).Видеоустройства[0];
                    // The camera starts from the opposite settings, fields and sound -1. Only the
                    // cell's FullFrame and its sound source (soundNo 0) can turn them into frames
                    // and sound 0.
                    камера.ПолучатьКартинку = ВидеоКлиент.utils.ПолучатьКартинкуEnum.Полями;
                    камера.ВыводимыйЗвук = -1;
                    форма.рабочийПроект.SetView(new ВидType(GridType.RowsByColumns, имя, true, 1, 1));
                    форма.рабочийПроект.SetCell(имя, new CellType(0, адрес, 0, 0, false) { FullFrame = true, soundHost = адрес, soundNo = 0 });
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя);
                    // (the server's echo of the test's own setting above may come after the view's)
                    Assert.True(ЖдатьПока(() => камера.ПолучатьКартинку == ВидеоКлиент.utils.ПолучатьКартинкуEnum.Кадрами && камера.ВыводимыйЗвук == 0),
                        $"the cell's settings did not reach the camera: {камера.ПолучатьКартинку}, sound {камера.ВыводимыйЗвук}");
                });
            });
        }

        [Fact]
        public void TheClientLogsInWhileAxisServiceRuns()
        {
            // A fresh temporary home for the service, deleted with its contents in finally.
            var home = Path.Combine(Path.GetTempPath(), "axis-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // AxisService as it ships, its WCF switch on its own port
            var axis = SmallProgramsTests.Start("AxisService.exe", "", home);
            try
            {
                // The port comes from the first endpoint's address in the service's config. The
                // test then waits up to 20 seconds until a TCP connection to that port succeeds.
                var порт = new Uri(System.Xml.Linq.XDocument.Load(Path.Combine(SmallProgramsTests.Bin, "AxisService.exe.config"))
                    .Descendants("endpoint").First().Attribute("address").Value).Port;
                Assert.True(ЖдатьПока(() =>
                {
                    try { using (new System.Net.Sockets.TcpClient("127.0.0.1", порт)) return true; }
                    catch (System.Net.Sockets.SocketException) { return false; }
                }, 20000), "AxisService's WCF switch did not open");
                // The client is made as СНаблюдателем. The login must appear in the form's log
                // list as a row whose fourth column reads Вход пользователя admin.
                Клиент("admin", форма =>
                    Assert.Contains(Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First().Items.Cast<ListViewItem>(),
                        i => i.SubItems[3].Text == "Вход пользователя admin"), у => new СНаблюдателем(у));
            }
            finally
            {
                if (!axis.HasExited)
                    axis.Kill();
                Directory.Delete(home, true);
            }
        }
    }

    /// <summary>The client form reporting to the observer of the client's shipped endpoint file (the test host's copy of the
    /// client library lies elsewhere, without the file beside it).</summary>
    class СНаблюдателем : КлиентскаяФорма
    {
        public СНаблюдателем(IУправляемаяФорма у) : base(у, false, null, null) { }

        /// <summary>
        /// After the base class makes its inner objects, the users' action logger is replaced by
        /// one that reads its endpoint file from the test's base directory, under the file name the
        /// logger class gives.
        /// </summary>
        protected override void создатьВнутреннийОбъекты()
        {
            base.создатьВнутреннийОбъекты();
            usersActionsLogger = new UsersActionsObserverLogger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UsersActionsObserverLogger.ConfigFileName));
        }
    }

    static class ТипыРасширения
    {
        /// <summary>
        /// Yields the type itself first, then each base type in turn, and stops when BaseType is
        /// null.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Type> BaseTypeChain(this Type t)
        {
            for (; t != null; t = t.BaseType)
                yield return t;
        }
    }
}
