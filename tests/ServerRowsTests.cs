/*
 * These tests check a server's rows in the client's object inspector and the client's warnings
 * about the server's health. Each test runs the client form against a local test server (стенд),
 * which is set up with Задать, connects and waits with ClientStartTests.Готовый until the server
 * object is ready. Rows are reached through the PropertyGrid's private fields root_grid_item and
 * property_grid_view, using reflection. ВИнспекторе must run first, because the row lookup it
 * returns is what Ввести and Кнопка are given. Each edit is judged only by waiting until the value
 * comes back on the server object or the test server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs;

namespace Tests
{
    /// <summary>
    /// A server's rows in the client's object inspector (connected clients, proxy, tunnel port,
    /// alarm sound, its clock, NTP) and the server's health warnings in the client (frames near the
    /// server's buffer size, a jump of the server's clock).
    /// </summary>
    [Collection("packetConsts")]
    public class ServerRowsTests
    {
        /// <summary>
        /// Walks the grid tree depth first, each parent before its children; a null root gives no
        /// rows, so a lookup on an empty grid returns null instead of throwing.
        /// </summary>
        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));

        /// <summary>
        /// The field is looked up on PropertyGrid itself by its private name; if no such field
        /// exists, GetField returns null and the call throws.
        /// </summary>
        static object Поле(object o, string имя) => typeof(PropertyGrid).GetField(имя, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Connects the stand-in, shows the ready server in the inspector; the grid's rows by their labels.</summary>
        static Func<string, GridItem> ВИнспекторе(КлиентскаяФорма форма, Domination.Net.IPAddress адрес, out Сервер сервер, out PropertyGrid сетка)
        {
            // The form is shown and the inspector made visible before connecting, then the server
            // is selected in the tree only once it is ready.
            форма.FindForm().Show();
            форма.установитьВидимостьИнспектора(true);
            форма.ДиспетчерСерверов.подключить(адрес);
            сервер = ClientStartTests.Готовый(форма, адрес);
            var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
            var с = сетка = ClientStartTests.Все(инспектор).OfType<PropertyGrid>().Single();
            инспектор.отметитьВДереве(сервер);
            // Reads root_grid_item again on every call, so it sees the grid's current rows rather
            // than a snapshot taken when the server was selected.
            Func<string, GridItem> строка = подпись => Строки((GridItem)Поле(с, "root_grid_item")).FirstOrDefault(g => g.Label == подпись);
            // The "Порт" row is taken as the sign that the server's rows are filled in; the wait
            // gives up after 5000 ms.
            Assert.True(ClientStartTests.ЖдатьПока(() => строка("Порт") != null, 5000), "the server's rows are not in the grid");
            return строка;
        }

        /// <summary>The text as the grid's edit box commits it (Mono's grid answers false when the value read back
        /// differs: the server's clock is set when the server answers).</summary>
        static void Ввести(GridItem строка, string текст)
        {
            // SetValue is searched for among both public and non-public methods of the row's
            // runtime type, and its result is ignored.
            строка.GetType().GetMethod("SetValue", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(строка, new object[] { текст, null });
        }

        /// <summary>The row's "..." button, as the grid's view handles its click.</summary>
        static void Кнопка(PropertyGrid сетка, GridItem строка)
        {
            // The row is selected first because DialogButtonClicked is called with a null sender
            // and acts on the grid's selected row.
            сетка.SelectedGridItem = строка;
            var вид = Поле(сетка, "property_grid_view");
            вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void TheServersClientsProxyTunnelPortAndAlarmSoundRowsShowTheirEditorsOpenAndTheTunnelPortIsStored()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // a server that lists its clients and has a tunnel; its IP camera makes the proxy row
                стенд.Задать("server.video.version", "\"1.9.9.0\"");
                стенд.Задать("server.uplink.ip", "\"127.0.0.1\"");
                стенд.Задать("video.ipcams", "1");
                var строка = ВИнспекторе(форма, адрес, out var сервер, out var сетка);
                foreach (var подпись in new[] { "Подключённые клиенты", "Proxy-сервер", "Порт туннеля", "Сигнал тревоги" })
                    Assert.NotNull(строка(подпись));

                // The clients dialog is looked up among the form's controls, and the test then
                // waits until its list shows at least one client.
                Кнопка(сетка, строка("Подключённые клиенты"));
                ConnectedClients2Dialog клиенты = null;
                Assert.True(ClientStartTests.ЖдатьПока(() => (клиенты = ClientStartTests.Все(форма).OfType<ConnectedClients2Dialog>().SingleOrDefault()) != null), "no clients dialog");
                Assert.True(ClientStartTests.ЖдатьПока(() => ClientStartTests.Все(клиенты).OfType<ListView>().Single().Items.Count > 0, 5000), "no client listed");
                Кнопка(сетка, строка("Proxy-сервер"));
                var прокси = (ВидеоКлиент.RightClickMenus.Menus.НастройкиProxy)ClientStartTests.Все(ClientStartTests.Все(форма).OfType<ProxyDialog>().Single())
                    .OfType<PropertyGrid>().Single().SelectedObject;
                // The proxy address is set on the dialog's settings object, then read back from
                // the server object with its quotes trimmed.
                прокси.IP = "127.0.0.2";
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Proxy.IP.Trim('"') == "127.0.0.2", 5000), "the proxy address did not come back from the server");

                // The port is entered as text, and only the server's echoed TunnelPort is checked.
                Ввести(строка("Порт туннеля"), "7100");
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.TunnelPort == 7100, 5000), "the tunnel port did not come back from the server");
            });
        }

        [Fact]
        public void AServerWithoutCaptureBoardsHasNoAlarmSoundRow()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                // With zero channels the server has no capture boards, so the lookup must give
                // null.
                стенд.Задать("video.totalChannels", "0");
                var строка = ВИнспекторе(форма, адрес, out var сервер, out var сетка);
                Assert.Null(строка("Сигнал тревоги"));
            });
        }

        [Fact]
        public void TheTimeTypedIntoTheServersClockRowSetsTheServersClock()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var строка = ВИнспекторе(форма, адрес, out var сервер, out var сетка);
                var сейчас = DateTime.Now;
                // the same day: the time observer asks only when the date changes
                var нужно = сейчас.AddHours(сейчас.Hour >= 12 ? -2 : 2);
                Ввести(строка("Время на сервере"), нужно.ToString("HH:mm:ss"));
                // A 10-second tolerance covers the time between entering the value and the test
                // server applying it.
                Assert.True(ClientStartTests.ЖдатьПока(() => Math.Abs((стенд.Сейчас - нужно).TotalSeconds) < 10, 5000), "the server's clock was not set");
            });
        }

        [Fact]
        public void TheNtpRowShowsOnlyItsSettings()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var строка = ВИнспекторе(форма, адрес, out var сервер, out var сетка);
                var ntp = строка("NTP");
                Assert.NotNull(ntp);
                // The labels are sorted, so the check holds whatever order the grid uses, but it
                // requires exactly these two child rows.
                Assert.Equal(new[] { "NTP сервер", "Смещение часового пояса" }, ntp.GridItems.Cast<GridItem>().Select(g => g.Label).OrderBy(s => s));
            });
        }

        /// <summary>
        /// Uses the first ListView inside the log control and collects the text of column 3 of each
        /// item into a list.
        /// </summary>
        static IEnumerable<string> Журнал(КлиентскаяФорма форма) =>
            ClientStartTests.Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(ClientStartTests.Все).OfType<ListView>().First()
                .Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text).ToList();

        [Fact]
        public void AKeyFrameNearTheServersBufferSizeIsWarnedOfInTheLog()
        {
            // protocol 0: each camera's video comes on a connection of its own
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 0);
            стенд.Задать("server.video.version", "\"2.0.4.2\"");
            // Both frame size limits are set to 100000, so the 95000-byte key frame sent below
            // comes close to them.
            стенд.Задать("server.maxframesize", "100000");
            стенд.Задать("server.maxframesize2", "100000");
            // The test server is started before the form connects, and the finally block stops it
            // even when an assertion fails.
            стенд.Запустить();
            try
            {
                ClientStartTests.СФормой(форма =>
                {
                    // The address uses the port the test server reports after it has started.
                    var адрес = new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var камера = ClientStartTests.Готовый(форма, адрес).Видеоустройства[0];
                    камера.подключиться();
                    // a large key frame now and then until the camera's own connection shows it
                    int раз = 0;
                    Assert.True(ClientStartTests.ЖдатьПока(() =>
                    {
                        // A frame goes out on the first poll and on every 25th poll after that,
                        // rather than on every poll, while the camera's connection opens.
                        if (раз++ % 25 == 0)
                            стенд.Кадр(0, packetParser.EPacketType.ptGarnelioIFrame, 95000);
                        return Журнал(форма).Any(t => t.StartsWith("Размер I-кадра на камере"));
                    }, 10000), "no warning in the log");
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }

        [Fact]
        public void AJumpBackOfTheServersClockIsAskedAbout()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                ClientStartTests.Готовый(форма, адрес);
                string заголовок = null;
                // The timer runs on the UI thread every 50 ms, records the title of any visible
                // message box and closes it; otherwise the box would wait for a click.
                using (var таймер = new Timer { Interval = 50 })
                {
                    таймер.Tick += (s, e) =>
                    {
                        foreach (var окно in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                        {
                            заголовок = окно.Text;
                            окно.Close();
                        }
                    };
                    таймер.Start();
                    // Setting the server's clock two days back is the jump the client should ask
                    // about.
                    стенд.ПеревестиЧасы(DateTime.Now.AddDays(-2));
                    Assert.True(ClientStartTests.ЖдатьПока(() => заголовок != null, 5000), "nothing was asked");
                }
                // Only the beginning of the title is checked.
                Assert.StartsWith("Игнорировать скачок времени на сервере", заголовок);
            });
        }
    }
}
