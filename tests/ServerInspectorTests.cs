/*
 * Starts a local VideoServer.Сервер on loopback and hosts a КлиентскаяФорма inside an
 * УправляемаяФорма. The client connects to the server and waits until it is ready, then finds the
 * server's rows in the inspector's PropertyGrid by walking the grid's private root item. A port
 * typed into the "Порт" row through the grid item's SetValue must reach Порт_reg and survive a
 * grid refresh. A new Сервер object, read after a disconnect and reconnect, must also hold the
 * port, so the value has to come from the video server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// A server in the client's object inspector: its rows show, and a value typed into a row
    /// reaches the server's settings on the video server.
    /// </summary>
    [Collection("packetConsts")]
    public class ServerInspectorTests
    {
        /// <summary>
        /// Pre-order list of a control and all its descendants; used to find the inspector's one
        /// PropertyGrid however deeply it is nested.
        /// </summary>
        static IEnumerable<Control> Все(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(Все));
        /// <summary>
        /// Pre-order walk of a grid item and every item under it; a null root, before any object is
        /// shown, yields nothing, so a lookup just keeps polling.
        /// </summary>
        static IEnumerable<GridItem> Строки(GridItem g) => g == null ? Enumerable.Empty<GridItem>() : new[] { g }.Concat(g.GridItems.Cast<GridItem>().SelectMany(Строки));

        static Сервер Готовый(КлиентскаяФорма форма)
        {
            Сервер сервер = null;
            // The assignment inside the condition hands the found object out of the poll; only the
            // first connected server with Готов set is taken, and here only one is connected.
            Assert.True(ClientStartTests.ЖдатьПока(() => (сервер = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().FirstOrDefault(с => с.Готов)) != null),
                "the server did not become ready");
            return сервер;
        }

        [Fact]
        public void TheServersRowsShowInTheInspectorAndThePortTypedIntoItsRowIsStoredOnTheServer()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new КлиентскаяФорма(управляемаяФорма, false, null, null) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            // Creates the window's and the client's handles before start, ahead of the window
            // being shown.
            управляемаяФорма.CreateControl();
            try
            {
                форма.start("admin", "secret");
                управляемаяФорма.Show();
                форма.установитьВидимостьИнспектора(true);
                var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма);
                var инспектор = (ИнспекторОбъектов)форма.СистемныеОбъекты.ObjectsInspector;
                var сетка = Все(инспектор).OfType<PropertyGrid>().Single();
                // Marking the server in the tree makes the grid show its rows; they appear after
                // this call, so the lookup below polls for up to 5 s.
                инспектор.отметитьВДереве(сервер);
                GridItem строка = null;
                // Reads the private root item afresh on every call, so each poll and the check
                // after Refresh see the grid's current items, not ones captured earlier.
                Func<IEnumerable<GridItem>> строки = () => Строки((GridItem)typeof(PropertyGrid)
                    .GetField("root_grid_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(сетка));
                Assert.True(ClientStartTests.ЖдатьПока(() => (строка = строки().FirstOrDefault(g => g.Label == "Порт")) != null, 5000),
                    "the server's port row is not in the grid");
                var подписи = строки().Select(g => g.Label).ToList();
                // the rows of the server's editors
                foreach (var подпись in new[] { "Пользователи", "Политика безопасности", "Временные зоны", "Список носителей", "Список событий" })
                    Assert.True(подписи.Contains(подпись), подпись + " is not in " + string.Join("|", подписи));

                // The text as the grid's edit box commits it.
                var args = new object[] { "7123", null };
                // The second argument slot is the method's out parameter; Invoke copies it back
                // into args, so on failure args[1] holds the message that the assert shows.
                Assert.True((bool)строка.GetType().GetMethod("SetValue", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(строка, args), (string)args[1]);
                // The port is written through the connection, so the poll waits until the server
                // object reports it.
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Порт_reg == 7123, 5000), "the port was not set on the server");
                // the grid shows the server's rows again after it refreshes (Mono's root row: no instance)
                сетка.Refresh();
                Assert.Contains("Политика безопасности", строки().Select(g => g.Label));

                // and the video server keeps it: a new connection reads it back
                ClientStartTests.ЖдатьПока(() => false, 1000);
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                var снова = Готовый(форма);
                // A different object proves the 7123 checked next was read back from the video
                // server and not left on the old client object.
                Assert.NotSame(сервер, снова);
                Assert.Equal(7123, снова.Порт_reg);
            }
            finally
            {
                // The client stops before its window is disposed and the video server is stopped
                // last, so the client never talks to a server that is already gone.
                форма.stop();
                управляемаяФорма.Dispose();
                стенд.Остановить();
            }
        }
    }
}
