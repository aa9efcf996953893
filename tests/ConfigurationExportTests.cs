/*
 * Drives a started client form the way a user would, through reflection and menus. Нажать raises a
 * button's protected OnClick. Диалог polls the form's controls until a dialog of the wanted type
 * sits in a parent. Поле reads private fields anywhere up the type chain, and Команда clicks an
 * objects-inspector context-menu item by its text. The tests run a settings export and import
 * round trip, check the export filter on its own, fire the idle-archive timer early, play an
 * autoplay archive view and run the debug commands. The process-wide state they change,
 * StartupSettings.Instance and a HKLM registry value, is put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Domination.VideoOutput;
using Microsoft.Win32;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.Логика.ИпортЭкспортКонфигурации;
using ВидеоКлиент.Логика.Отладка;
using ВидеоКлиент.utils.Dialogs;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Client logic that nothing started: a server's settings exported to a file and imported back
    /// (the inspector's context menu), the return to the first view when the archive is idle, the
    /// archive view that plays by itself, the debug commands (camera diagnostics, threads).
    /// </summary>
    [Collection("packetConsts")]
    public class ConfigurationExportTests
    {
        /// <summary>The button's click as the user gives it (PerformClick needs a shown window).</summary>
        static void Нажать(Control диалог, string текст) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Все(диалог).OfType<Button>().First(b => b.Text == текст), new object[] { EventArgs.Empty });

        /// <summary>
        /// Polls through ЖдатьПока with its default timeout until Все yields a T that has a parent,
        /// so a T not placed in a parent is skipped. On timeout the assertion message carries the
        /// form's log.
        /// </summary>
        static T Диалог<T>(Control форма) where T : Control
        {
            // Assigned inside the predicate, so the instance found by the successful poll is the
            // one returned.
            T диалог = null;
            Assert.True(ЖдатьПока(() => (диалог = Все(форма).OfType<T>().FirstOrDefault(d => d.Parent != null)) != null), typeof(T).Name + " was not shown: " + Журнал(форма));
            return диалог;
        }

        /// <summary>
        /// Takes the first ListView inside the form's Log control and joins each item's fourth
        /// sub-item (index 3) with "; ". First throws if the form has no such list.
        /// </summary>
        internal static string Журнал(Control форма) => string.Join("; ", Все(форма).OfType<ВидеоКлиент.utils.Log>().SelectMany(Все).OfType<ListView>().First()
            .Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));

        static object Поле(object объект, string имя)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the loop climbs one base type per pass. The field must exist somewhere in the chain,
            // since finding it is the loop's only exit.
            for (var тип = объект.GetType(); ; тип = тип.BaseType)
            {
                var поле = тип.GetField(имя, BindingFlags.Instance | BindingFlags.NonPublic);
                if (поле != null)
                    return поле.GetValue(объект);
            }
        }

        static void Команда(КлиентскаяФорма форма, IОбъектВДереве объект, string название)
        {
            // The menu is built for a one-object selection.
            var меню = форма.СистемныеОбъекты.ObjectsInspector.ПолучитьКонтекстноеменю(new[] { объект });
            // The search covers top-level items and their direct children only, and Single demands
            // exactly one item with that text.
            меню.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>()))
                .Single(m => m.Text == название).PerformClick();
        }

        [Fact]
        public void AServersExportedSettingsAreImportedBackAndTheFilterKeepsTheNetworkOut()
        {
            // a folder of its own: the file dialogs list the folder they open
            var папка = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cfgx-" + Guid.NewGuid().ToString("N"))).FullName;
            var файл = Path.Combine(папка, "server.cfg");
            try
            {
                СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = Готовый(форма);
                    // The original brightness is kept so the import can be checked to restore it.
                    var яркость = сервер.Видеоустройства[0].Яркость;
                    Команда(форма, сервер, "Экспорт настроек");
                    // The save dialog's file name is set directly and its OK pressed; the export
                    // parameters dialog is then accepted with its defaults.
                    var сохранение = Диалог<SaveDialog>(форма);
                    сохранение.FileName = файл;
                    Нажать(сохранение, "OK");
                    Нажать(Диалог<ПараметрыЭкспортаИмпортаДиалог>(форма), "OK");
                    Assert.True(File.Exists(файл), "no file was written: " + Журнал(форма));
                    var текст = File.ReadAllText(файл);
                    // Keys are matched in the form имя="…" as they appear in the written file;
                    // these two show that device and server caption settings pass the filter.
                    Assert.Contains("имя=\"video.input.[0].brightness\"", текст);
                    Assert.Contains("имя=\"server.caption.text\"", текст);
                    // the filter keeps the server's network, identity and users out
                    Assert.DoesNotContain("имя=\"server.port\"", текст);
                    Assert.DoesNotContain("имя=\"server.ip\"", текст);
                    Assert.DoesNotContain("имя=\"server.id\"", текст);
                    Assert.DoesNotContain("имя=\"security.", текст);

                    // Moves the brightness to a value certain to differ: 70 becomes 30 and
                    // anything else becomes 70, so a restored value can only come from the import.
                    сервер.Видеоустройства[0].Яркость = яркость == 70 ? 30 : 70;
                    Команда(форма, сервер, "Импорт настроек");
                    var выбор = Диалог<ВыборФайлаДиалог>(форма);
                    // Every button of the file choice dialog must lie inside its parent's client
                    // area, on both the right and the bottom edge.
                    Assert.All(Все(выбор).OfType<Button>(), b => Assert.True(b.Bottom <= b.Parent.ClientSize.Height && b.Right <= b.Parent.ClientSize.Width, b.Text + " lies outside the side panel"));
                    Assert.NotEqual(IntPtr.Zero, Все(выбор).OfType<ListView>().First().Handle); // Mono's list keeps a selection only with its window
                    выбор.FileName = файл;
                    // Reading FileName back checks that the name was accepted as set before OK is
                    // pressed.
                    Assert.Equal(файл, выбор.FileName);
                    Нажать(выбор, "OK");
                    Нажать(Диалог<ПараметрыЭкспортаИмпортаДиалог>(форма), "OK");
                    // A condition that is never true turns ЖдатьПока into a fixed one-second
                    // pause.
                    ЖдатьПока(() => false, 1000); // the settings go out before the link is dropped
                    // Disconnecting and reconnecting means the brightness compared below belongs
                    // to a newly made server object, not the one the test changed locally.
                    форма.ДиспетчерСерверов.отключить(сервер);
                    форма.ДиспетчерСерверов.подключить(адрес);
                    // The first argument is evaluated before the assignment, so NotSame compares
                    // the old object with the newly ready one and leaves сервер pointing at the
                    // new one.
                    Assert.NotSame(сервер, сервер = Готовый(форма));
                    Assert.Equal(яркость, сервер.Видеоустройства[0].Яркость);
                });
            }
            finally
            {
                // The recursive delete removes the exported file with its folder, even after a
                // failed assertion.
                Directory.Delete(папка, true);
            }
        }

        /// <summary>The export filter's rules: a camera left out, names and camera passwords by their options; the count keys go into the file but are never written back.</summary>
        [Fact]
        public void TheSettingsFilterFollowsTheChosenCamerasNamesAndPasswordsAndWritesNoCountsBack()
        {
            // КопируемыеКамеры chooses by camera index: camera 0 is copied and camera 1 is not.
            // Names and passwords start off not copied.
            var параметры = new Параметры { КопироватьНастройкиСервера = true, КопируемыеКамеры = new[] { true, false } };
            var фильтр = new ФильтрНастроек(параметры);
            Assert.True(фильтр.настройкаПроходитДляСохранения("video.input.[0].brightness"));
            // Index 1 is the camera left out, so its keys are refused.
            Assert.False(фильтр.настройкаПроходитДляСохранения("video.input.[1].brightness"));
            // Without КопироватьИмена the camera caption is refused, and without КопироватьПароли
            // so is cam_password.
            Assert.False(фильтр.настройкаПроходитДляСохранения("video.input.[0].caption.text"));
            Assert.False(фильтр.настройкаПроходитДляСохранения("video.input.[0].cam_password"));
            // The chained assignment sets both options on the same Параметры the filter was built
            // with. The next checks show the filter reads them at call time.
            параметры.КопироватьИмена = параметры.КопироватьПароли = true;
            Assert.True(фильтр.настройкаПроходитДляСохранения("video.input.[0].caption.text"));
            Assert.True(фильтр.настройкаПроходитДляСохранения("video.input.[0].cam_password"));
            Assert.True(фильтр.настройкаПроходитДляСохранения("video.inputs"));
            // video.inputs passes for saving but not for writing, so the count goes into the file
            // and an import never applies it.
            Assert.False(фильтр.настройкаПроходитДляЗаписи("video.inputs"));
        }

        [Fact]
        public void AnIdleArchiveViewGoesBackToTheFirstLiveViewAfterTheProgramsHoldPeriod()
        {
            // The program-wide period is saved so the finally block can restore it for later
            // tests.
            var период = StartupSettings.Instance.PlayerViewHoldPeriodMinutes;
            // Set before the client starts, so the form's logic is made with one minute; the check
            // on period below confirms it.
            StartupSettings.Instance.PlayerViewHoldPeriodMinutes = 1;
            try
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    var проект = форма.рабочийПроект;
                    var индекс = проект.ИндексКнопкиПереключенияВидов;
                    // A random suffix keeps the two views' names apart from any view the project
                    // already holds.
                    var метка = Guid.NewGuid().ToString("N");
                    // The third argument marks the view live or archive, which the
                    // вРеальномВремени checks below rely on.
                    var живой = new ВидType(GridType.RowsByColumns, "Live " + метка, true, 1, 1);
                    var архив = new ВидType(GridType.RowsByColumns, "Arch " + метка, false, 1, 1);
                    проект.SetView(живой);
                    проект.SetView(архив);
                    try
                    {
                        // The expected first live view is read before the switch, with the
                        // anonymous-login flag false.
                        var первый = (string)проект.GetViewList(false).First(v => v.вРеальномВремени).имя;
                        ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги((string)архив.имя);
                        Assert.False(форма.Вид.вРеальномВремени);
                        // the logic the form made at start with the program's period; its timer is made to fire now
                        var логика = Поле(форма, "open1stViewLogic");
                        Assert.Equal(TimeSpan.FromMinutes(1), Поле(логика, "period"));
                        ((System.Threading.Timer)Поле(логика, "timer")).Change(50, Timeout.Infinite);
                        Assert.True(ЖдатьПока(() => форма.Вид.вРеальномВремени, 5000), "the first live view was not opened");
                        Assert.Equal(первый, (string)форма.Вид.имя);
                    }
                    finally
                    {
                        // The test views are removed even after a failed assertion, using the
                        // index read before they were added.
                        проект.RemoveView((string)живой.имя, индекс);
                        проект.RemoveView((string)архив.имя, индекс);
                    }
                });
            }
            finally
            {
                StartupSettings.Instance.PlayerViewHoldPeriodMinutes = период;
            }
        }

        [Fact]
        public void AnArchiveViewMarkedAutoplayPlaysByItself()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                Готовый(форма);
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "", false, 1, 1) { Autoplay = true });
                // Camera 1 of the server at адрес goes into that view; any result but Success
                // fails at once.
                Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 1));
                // Single also asserts that the view made exactly one player panel.
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                Assert.True(ЖдатьПока(() => панель.IsPlaying), "the archive view did not start playing");
            });
        }

        /// <summary>The debug commands (the registry flag ShowDebug of the program): a camera's diagnostics from its context menu, the threads from the help menu, the console of the events window.</summary>
        [Fact]
        public void TheDebugCommandsShowACamerasDiagnosticObjectsTheThreadsAndRunAConsoleCommand()
        {
            // The key path is built from the two title constants; ShowDebug is written before the
            // client starts.
            var ключ = @"Software\" + StringConsts.TorlarexTitle + @"\" + StringConsts.DominationTitle;
            // CreateSubKey opens the key or makes it; writing under HKLM needs the rights to do
            // so.
            using (var раздел = Registry.LocalMachine.CreateSubKey(ключ))
                раздел.SetValue("ShowDebug", 1);
            try
            {
                СКлиентом("secret", (форма, адрес) =>
                {
                    var сервер = Готовый(форма);
                    // the camera's own stream (as the export panel subscribes its cameras): the diagnostics look at its connection
                    var камера = сервер.Видеоустройства[1];
                    камера.подключиться();
                    // The video client for source 1 must exist and have an output buffer before
                    // the diagnostics are opened.
                    Assert.True(ЖдатьПока(() => сервер.найтиВидеоКлиента(1)?.OutBuffer != null), "the camera's stream brought nothing");
                    Команда(форма, камера, "Диагностика");
                    // The first ListBox of the diagnostics dialog holds the objects themselves, so
                    // the checks test their types and not text.
                    var объекты = Все(Диалог<ДиагностикаКамеры>(форма)).OfType<ListBox>().First().Items.Cast<object>().ToList();
                    Assert.Contains(объекты, o => o is Clients.TVideoClient);
                    Assert.Contains(объекты, o => o is Buffers.TBuffer);

                    ((MenuItem)Поле(форма, "menuItem_Помощь")).MenuItems.Cast<MenuItem>().Single(m => m.Text == "Потоки").PerformClick();
                    var потоки = Все(Диалог<ThreadsDialog>(форма)).OfType<ListView>().First();
                    // The threads dialog's first ListView must show at least one row.
                    Assert.NotEmpty(потоки.Items);

                    // the console at the bottom of the events window runs a command on the form's subsystems
                    var консоль = Все(форма).OfType<ВидеоКлиент.utils.CommandLineTextBox>().Single();
                    консоль.Text = "log joystick enable";
                    // Enter is delivered through the protected OnKeyDown, where the text box runs
                    // its command.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(консоль, new object[] { new KeyEventArgs(Keys.Enter) });
                    // After the run, the private cueText holds the command, a tab, then the result
                    // word.
                    Assert.Equal("log joystick enable\tВыполнено", Поле(консоль, "cueText"));
                });
            }
            finally
            {
                // Opened writable. ?. covers a key that no longer exists, and DeleteValue with
                // false does not throw when the value is absent.
                using (var раздел = Registry.LocalMachine.OpenSubKey(ключ, true))
                    раздел?.DeleteValue("ShowDebug", false);
            }
        }
    }
}
