using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// A server's export folder chosen in its player's inspector row ("..." → a folder) is shown in the
    /// row, kept in the profile as the server's "export" and given to the server again at the next start (the path stayed in the
    /// player object, made anew with each playback, and nothing joined it to the profile); the player panel under the inspector
    /// shows all its buttons at a start (its second row was wider than the panel and the inspector).
    /// </summary>
    [Collection("packetConsts")]
    public class ServerExportPathTests
    {
        /// <summary>The text of the grid's chosen row, as its edit box shows it.</summary>
        static string ВСтроке(PropertyGrid сетка)
        {
            var поле = Поле<Control>(Поле<Control>(сетка, "property_grid_view"), "grid_textbox");
            return Поле<TextBox>(поле, "textbox").Text;
        }

        [Fact]
        public void AServersExportPathSetInItsPlayersRowIsShownKeptInTheProfileAndThereAfterARestart()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            var пути = new[] { "a", "b" }.Select(п => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "export-path-" + п + Guid.NewGuid().ToString("N"))).FullName).ToArray();
            string профиль = null;
            try
            {
                // each start shows the path the one before chose, then chooses the next; the last one only shows it
                for (int i = 0; i <= пути.Length; i++)
                {
                    СФормой(форма =>
                    {
                        профиль = (string)typeof(XMLProject).GetField("fileName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(форма.рабочийПроект);
                        try
                        {
                            var сервер = ВАрхивномВиде(форма, адрес, i == 0); // (later the login connects it, as the profile keeps it)
                            var сетка = ServerRowDialogsTests.ОткрытьСтроку(форма, сервер, "Путь экспорта");
                            var было = i == 0 ? "" : new PathString(пути[i - 1]).ToString();
                            Assert.True(ЖдатьПока(() => ВСтроке(сетка) == было, 5000), "the row shows \"" + ВСтроке(сетка) + "\", not \"" + было + "\"");
                            if (i == пути.Length)
                                return;
                            // the row's "..." (as the grid's view handles its click), the folder typed, OK
                            var вид = Поле<Control>(сетка, "property_grid_view");
                            вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });
                            var выбор = Все(форма).OfType<ВыборПутиЭкспортаДиалог>().Single();
                            выбор.Путь = пути[i];
                            Нажать(Все(выбор).OfType<Button>().Single(b => b.Text == "OK"));
                            var путь = new PathString(пути[i]).ToString();
                            Assert.True(ЖдатьПока(() => ВСтроке(сетка) == путь, 3000), "the row shows \"" + ВСтроке(сетка) + "\", not \"" + путь + "\"");
                        }
                        finally
                        {
                            if (i == пути.Length)
                                форма.рабочийПроект.RemoveServer(адрес);
                        }
                    });
                    if (i < пути.Length) // the profile saved at the exit holds the server's path
                        Assert.Equal(new PathString(пути[i]).ToString(), System.Xml.Linq.XDocument.Load(профиль).Descendants("Сервер")
                            .Single(e => (string)e.Attribute("host") == адрес.ToString()).Attribute("export")?.Value);
                }
            }
            finally
            {
                стенд.Остановить();
                foreach (var путь in пути)
                    Directory.Delete(путь, true);
            }
        }

        /// <summary>The server's player in an archive view of its first camera, the inspector shown.</summary>
        static Сервер ВАрхивномВиде(КлиентскаяФорма форма, IPAddress адрес, bool подключить)
        {
            форма.УправляемаяФорма.Show();
            форма.установитьВидимостьИнспектора(true);
            if (подключить)
                форма.ДиспетчерСерверов.подключить(адрес);
            var сервер = Готовый(форма, адрес);
            ((ВидеоКлиент.Логика.IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(Domination.VideoOutput.GridType.RowsByColumns, "", false, 1, 1));
            Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
            Assert.True(ЖдатьПока(() => сервер.Плеер.ReadyToPlay && сервер.Плеер.DayList.Count > 0), "the player got no day list");
            ЖдатьПока(() => false, 1000); // (the player's news, each refreshing the grid, come in)
            return сервер;
        }

        [Fact]
        public void ARowOfThePlayersGridClickedByTheMouseStaysChosenWhereItIsAlsoAfterItsFolderIsChosen()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            try
            {
                СФормой(форма =>
                {
                    try
                    {
                        // the row under the pointer, chosen (and scrolled to) as the button's press chooses it
                        var сетка = ServerRowDialogsTests.ОткрытьСтроку(форма, ВАрхивномВиде(форма, адрес, true), "Путь экспорта");
                        var вид = Поле<Control>(сетка, "property_grid_view");
                        var прокрутка = Поле<ScrollBar>(вид, "vbar").Value;
                        // the button's release on the grid, as the program's message loop hands it to the inspector's filter
                        сетка.ActiveControl = вид;
                        var отпущена = Message.Create(вид.Handle, 0x0202, IntPtr.Zero, IntPtr.Zero);
                        ((IMessageFilter)форма.СистемныеОбъекты.ObjectsInspector).PreFilterMessage(ref отпущена);
                        Assert.Equal("Путь экспорта", сетка.SelectedGridItem.Label);
                        Assert.Equal(прокрутка, Поле<ScrollBar>(вид, "vbar").Value);
                        // its "..." → a folder: the grid, refreshed, keeps its own row chosen where it was
                        вид.GetType().GetMethod("DialogButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(вид, new object[] { null, EventArgs.Empty });
                        var выбор = Все(форма).OfType<ВыборПутиЭкспортаДиалог>().Single();
                        выбор.Путь = Path.GetTempPath();
                        Нажать(Все(выбор).OfType<Button>().Single(b => b.Text == "OK"));
                        Assert.True(ЖдатьПока(() => ВСтроке(сетка) == new PathString(Path.GetTempPath()).ToString(), 3000), "the row shows \"" + ВСтроке(сетка) + "\"");
                        var корень = сетка.SelectedGridItem;
                        while (корень.Parent != null)
                            корень = корень.Parent;
                        Assert.Same(Поле<GridItem>(сетка, "root_grid_item"), корень);
                        Assert.Equal("Путь экспорта", сетка.SelectedGridItem.Label);
                        Assert.Equal(прокрутка, Поле<ScrollBar>(вид, "vbar").Value);
                    }
                    finally
                    {
                        форма.рабочийПроект.RemoveServer(адрес);
                    }
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }

        [Fact]
        public void ThePlayerPanelsButtonsLieInsideTheWindowAfterARestart()
        {
            LastArchiveViewTests.ВидПоследнимПриВыходе((форма, адрес, имя) => { }, (форма, адрес, стенд) =>
            {
                var окно = форма.УправляемаяФорма;
                окно.Show();
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                Assert.True(ЖдатьПока(() => панель.Visible, 5000), "the archive view opened at the login shows no player panel");
                ЖдатьПока(() => false, 500);
                foreach (var кнопка in Все(панель).OfType<Button>())
                {
                    var место = кнопка.RectangleToScreen(кнопка.ClientRectangle);
                    // inside each control it lies in, up to the window
                    for (var c = кнопка.Parent; c != null; c = c.Parent)
                        Assert.True(c.RectangleToScreen(c.ClientRectangle).Contains(место),
                            $"\"{кнопка.Text}\" at {окно.RectangleToClient(место)} lies outside {c.Name} {окно.RectangleToClient(c.RectangleToScreen(c.ClientRectangle))}");
                }
            });
        }
    }
}
