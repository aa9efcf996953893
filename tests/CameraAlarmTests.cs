/*
 * Checks camera alarms in three ways. The first test runs the client against a test video server
 * and adds an alarm-view rule through the local events dialog. It then reconnects the server and
 * fires a detector signal, expecting the alarm view's cell and the ActiveX alarm event to carry
 * the camera. The second writes a storage index with one contact and one controller to a temporary
 * folder and expects the attached storage to expose both. The third drives a camera rule directly
 * through its check method, with a recording alarm view, to see which event kinds and zone masks
 * fire it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domination.Net;
using Xunit;
using static Tests.ClientStartTests;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Dialogs.События;

namespace Tests
{
    /// <summary>
    /// Camera alarms as the client joins them: the video server stand-in's detector signal reaches the camera,
    /// which raises the client's camera alarm and the local rules the events dialog gave it.
    /// </summary>
    [Collection("packetConsts")]
    public class CameraAlarmTests
    {
        [Fact]
        public void AMotionOnTheServerShowsTheCameraInTheAlarmViewAndTellsTheHost()
        {
            // The callback gets the client form, the test server's address and the test server
            // itself, and the whole test runs inside it.
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var управляемаяФорма = форма.УправляемаяФорма;
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = ClientStartTests.Готовый(форма);
                var камера = сервер.Видеоустройства[0];
                // Records every ТревогаДляActiveX event as camera, zone mask and event kind, so
                // the end of the test can assert that exactly one alarm arrived and what it
                // carried.
                var тревоги = new List<Tuple<IВидеовход, uint, СобытиеКамеры>>();
                форма.ТревогаДляActiveX += (к, зоны, событие) => тревоги.Add(Tuple.Create(к, зоны, событие));

                // the alarm view is open, its one cell empty
                ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(ПроектСТрВидом.ТРЕВОЖНЫЙ_ВИД);
                // The same cell object is checked again after the alarm, so this reference must
                // stay valid across the reconnect below.
                var ячейка = форма.VideoPanelsManager.Cells.First();
                Assert.True(ячейка.Host == null || ячейка.Host.IsEmpty);

                // the local events dialog: a new alarm-view rule for the camera chosen in the inspector, then closed (saved)
                var инспектор = Все(управляемаяФорма).OfType<ИнспекторОбъектов>().First();
                инспектор.ПоказатьЭлементВДереве(камера.Маркер);
                // The test waits for the inspector to select the camera before opening the events
                // dialog, whose new rule is made for the chosen object.
                Assert.True(ClientStartTests.ЖдатьПока(() => инспектор.ВыбранныйОбъект == камера), "the camera was not chosen in the inspector");
                // The menu handler is private, so it is invoked by reflection with a null sender
                // and empty event args.
                typeof(главнаяФорма).GetMethod("menuItem_ЛокСобытия_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(форма, new object[] { null, EventArgs.Empty });
                var диалог = Все(управляемаяФорма).OfType<СписокЛокСобытийДиалог>().Single();
                var закладки = Все(диалог).OfType<TabControl>().First();
                // The alarm-view tab is selected first, so the new event the toolbar adds is an
                // alarm-view rule.
                закладки.SelectedTab = закладки.TabPages.Cast<TabPage>().First(t => t.Text == "Тревожный вид");
                var панель = Все(диалог).OfType<ToolBar>().First();
                // ToolBar.OnButtonClick is protected, so the press of the new-event button, found
                // by its tooltip, is raised through reflection.
                typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(панель,
                    new object[] { new ToolBarButtonClickEventArgs(панель.Buttons.Cast<ToolBarButton>().First(b => b.ToolTipText == "Новое событие")) });
                диалог.Закрыть(); // closed as its own close button does (its continuation saves the rules)

                // the rule stays with the client: the server connected anew gets it for its camera once ready
                форма.ДиспетчерСерверов.отключить(сервер);
                форма.ДиспетчерСерверов.подключить(адрес);
                Assert.True(ClientStartTests.ЖдатьПока(() => (камера = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>()
                    .FirstOrDefault(с => с.Готов && с != сервер)?.Видеоустройства[0]) != null), "the server did not become ready again");
                // Signals motion on camera 0 with zone mask 0x5; the asserts below expect that
                // same mask and the motion kind in the recorded alarm.
                стенд.Детектор(0, 0x5, движение: true);
                Assert.True(ClientStartTests.ЖдатьПока(() => ячейка.Host != null && !ячейка.Host.IsEmpty), "the alarm view did not show the camera");
                Assert.Equal(адрес, ячейка.Host);
                Assert.Equal(0, ячейка.SourceNo);
                // Assert.Single also proves that the one detector signal raised the host alarm
                // exactly once.
                var тревога = Assert.Single(тревоги);
                Assert.Same(камера, тревога.Item1);
                Assert.Equal(0x5u, тревога.Item2);
                Assert.Equal(СобытиеКамеры.Движение, тревога.Item3);
            });
        }

        [Fact]
        public void AnAttachedStorageFolderHasTheContactsAndPanelsOfItsIndex()
        {
            // A GUID-named temp folder keeps runs apart; the outer finally deletes it recursively,
            // even if the form part fails.
            string папка = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ev-storage-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(папка);
            var путь = new PathString(папка);
            // The index carries one contact numbered 2 named Дверь and one controller numbered 7;
            // the asserts read these numbers and the name back from the attached storage.
            var info = new StorageRecInfo(путь) { inn = "42", Начало = new DateTime(2020, 1, 2), Конец = new DateTime(2020, 1, 3) };
            info.Контакты.Add(new КонтактЗаглушка(путь, 2) { Имя = "Дверь" });
            info.Контролёры.Add(new ВэрсЗаглушка(путь, 7) { Имя = "Панель" });
            info.сохранить(путь);
            try
            {
                ClientStartTests.СФормой(форма =>
                {
                    try
                    {
                        форма.ДиспетчерХранилищ.подключитьХранилище(путь);
                        var хранилище = форма.ДиспетчерХранилищ.Найти(путь);
                        // The I/O devices are polled for because they are not read at once after
                        // attaching.
                        Assert.True(ClientStartTests.ЖдатьПока(() => хранилище.IODevices != null), "the storage has no I/O devices");
                        var контакт = Assert.Single(хранилище.IODevices.Контакты.Cast<IКонтакт>());
                        Assert.Equal(2, контакт.ПорядковыйНомер);
                        Assert.Equal("Дверь", контакт.ToString());
                        Assert.Equal(7, Assert.Single(хранилище.IODevices.Контроллёры.Cast<IКонтроллёр>()).ПорядковыйНомер);
                    }
                    finally
                    {
                        // Detaches every storage before the outer finally deletes the folder.
                        форма.ДиспетчерХранилищ.УдалитьВсех();
                    }
                });
            }
            finally
            {
                System.IO.Directory.Delete(папка, true);
            }
        }

        /// <summary>
        /// Records which sources the alarm view is asked to show; clearing a cell always reports
        /// success.
        /// </summary>
        class ТревожныйВид : IТревожныйВидService
        {
            public readonly List<vi.МаркерИсточника> Выведены = new List<vi.МаркерИсточника>();
            public void Выводить(int номерЯчейки, vi.МаркерИсточника номерКамеры) { Выведены.Add(номерКамеры); }
            public bool ОчиститьЯчейку(int номерЯчейки, bool безусловно) { return true; }
        }

        [Fact]
        public void ACameraRuleFiresOnlyOnItsEventKindInOneOfItsZones()
        {
            var вид = new ТревожныйВид();
            using (var диспетчер = new ДиспетчерТрВида(вид, 1))
            using (var менеджер = new МенеджерЛокальныхСобытий(диспетчер, null, null, null, null))
            {
                // Worked case for the rule below, which wants motion in zones 0x3. Motion in 0x4
                // shares no zone bit (0x3 & 0x4 = 0), and the alarm event is the wrong kind.
                // Motion in 0x6 shares bit 0x2, so only the third check should show the camera.
                var камера = new vi.МаркерИсточника(new IPAddress(System.Net.IPAddress.Loopback, 7000), 1, vi.ТипИсточникаEnum.Видеовход);
                var правило = new СобытиеТревожногоВида(
                    new АргументыХранимогоСобытияДляКамеры(камера) { Параметр = packetParser.EEventType.etMotion, Зоны = 0x3 },
                    vi.ФлагиВременныхЗон.Все, new vi.АргументыВыводаКамеры(камера, TimeSpan.FromSeconds(10), 1));
                var зоны = new ВременныеЗоныCollection();
                зоны[3].Включена = true;
                менеджер.установить(зоны, new[] { правило }, null);

                правило.check(null, new АргументыСобытияДляКамеры(камера, packetParser.EEventType.etMotion, 0x4), DateTime.Now);
                правило.check(null, new АргументыСобытияДляКамеры(камера, packetParser.EEventType.etAlarm, 0x1), DateTime.Now);
                Assert.Empty(вид.Выведены);
                правило.check(null, new АргументыСобытияДляКамеры(камера, packetParser.EEventType.etMotion, 0x6), DateTime.Now);
                // CompareTo returning 0 matches the shown marker to the camera by value rather
                // than by reference.
                Assert.Equal(0, камера.CompareTo(Assert.Single(вид.Выведены)));
            }
        }
    }
}
