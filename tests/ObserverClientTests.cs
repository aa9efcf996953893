/*
 * Tests that the client form reports its users' actions to the users-actions observer: logins,
 * logouts, keep-alives, sounds and exports. СНаблюдателем builds each test's surroundings. It
 * starts an observer on a free port, copies the client's shipped endpoint file with that port, and
 * optionally starts a local video server logged into as admin. It then builds a form subclass
 * whose logger reads that copy, runs the test body and tears everything down in a finally. The
 * tests drive the form and wait on the action strings the observer host records.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>The client form reports its users' actions to the users-actions observer.</summary>
    [Collection("packetConsts")]
    public class ObserverClientTests
    {
        /// <summary>The client form with its logger pointed at this run's observer.</summary>
        class Форма : КлиентскаяФорма
        {
            /// <summary>
            /// Path of this run's endpoint file. It is read only when the logger is created.
            /// </summary>
            readonly string config;

            public Форма(IУправляемаяФорма управляемаяФорма, string config)
                : base(управляемаяФорма, false, null, null)
            {
                this.config = config;
            }

            /// <summary>
            /// Replaces the logger so that reports go to the address in this run's endpoint file
            /// instead of the shipped one.
            /// </summary>
            protected override void создатьВнутреннийОбъекты()
            {
                // The base setup runs first, so the logger assigned after it is the one left in
                // place.
                base.создатьВнутреннийОбъекты();
                usersActionsLogger = new UsersActionsObserverLogger(config);
            }
        }

        /// <summary>
        /// A fresh observer and the client form reporting to it (through the client's shipped endpoint file, pointed at
        /// the observer's port); with a server password, the video server stand-in too, the user logged in as admin.
        /// </summary>
        static void СНаблюдателем(string парольСервера, Action<Форма, ObserverTests.ObserverHost> работа)
        {
            // Asking for a free port at each call keeps concurrent observers off each other's
            // address.
            var address = "http://127.0.0.1:" + ObserverTests.FreePort() + "/UsersActionsObserver";
            var host = ObserverTests.StartObserver(address, out _);
            var shipped = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UsersActionsObserverLogger.ConfigFileName);
            var config = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N") + ".config");
            // The fixed address in the shipped file is replaced by this run's address, so the
            // client reaches this test's observer.
            System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(shipped).Replace("http://127.0.0.1:8734/UsersActionsObserver", address));
            // A null password means no video server at all: the tests about login alone need none.
            var стенд = парольСервера == null ? null : new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", парольСервера, 1);
            стенд?.Запустить();
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new Форма(управляемаяФорма, config) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            // Creating the control creates the window handles, so the form can be driven without
            // ever being shown.
            управляемаяФорма.CreateControl();
            try
            {
                if (стенд != null)
                {
                    // With a server, logs in as admin with the same password the server was given,
                    // then adds camera 0 of that server to a view so the form connects to it.
                    форма.start("admin", парольСервера);
                    ((IViewManager)форма).добавитьКамеруВВид(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт), 0, null, true, null);
                }
                работа(форма, host);
            }
            finally
            {
                // Runs in a finally so that the form, the video server and the observer's port are
                // released even when an assert inside the body fails.
                форма.stop();
                управляемаяФорма.Dispose();
                стенд?.Остановить();
                host.Stop();
            }
        }

        /// <summary>
        /// Flattens a control tree depth-first: the control itself, then each child's whole
        /// subtree. It is used to find panels and named controls nested anywhere in the form.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Все(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(Все));

        static Сервер Готовый(КлиентскаяФорма форма)
        {
            Сервер сервер = null;
            // Polls until a connected Сервер reports Готов. The assignment inside the lambda keeps
            // the server found by the last, passing check, and that server is returned.
            Assert.True(ClientStartTests.ЖдатьПока(() => (сервер = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().FirstOrDefault(с => с.Готов)) != null),
                "the server did not become ready");
            return сервер;
        }

        [Fact]
        public void ReloginReportsLogoutAndTheNewLogin()
        {
            СНаблюдателем(null, (форма, host) =>
            {
                var вышли = 0;
                форма.OnLogout += () => вышли++;
                // The first login is followed by a relogin as another user. The observer must see
                // the first user log in, log out, and the second user log in, in that order.
                форма.start("первый", "");
                форма.relogin("второй", "");

                // Actions(3) returns everything received once three actions exist. Because arrays
                // are compared whole, any extra action in that window also fails this check.
                Assert.Equal(new[] { "Login первый", "Logout первый", "Login второй" }, host.Actions(3));
                Assert.Equal(1, вышли);
            });
        }

        /// <summary>Program.Main hands its settings to the client library before start: the observer learns the interval.</summary>
        [Fact]
        public void TheProgramsKeepAliveIntervalReachesTheObserverWithTheLogin()
        {
            // Saves every writable StartupSettings property. The reflected call below changes this
            // shared instance, and the finally puts the old values back.
            var свойства = typeof(StartupSettings).GetProperties().Where(p => p.CanWrite).ToArray();
            var прежние = свойства.Select(p => p.GetValue(StartupSettings.Instance)).ToArray();
            try
            {
                // Calls the private static передатьНастройки of Domination.Program through
                // reflection, the step the summary says Program.Main takes before start.
                typeof(Domination.Plugins.PluginsManager).Assembly.GetType("Domination.Program")
                    .GetMethod("передатьНастройки", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                LanSearchTests.ПоискНаЭтойМашине();
                СНаблюдателем(null, (форма, host) =>
                {
                    форма.start("первый", "");
                    // WaitLogin returns "name@host" together with the keep-alive interval that
                    // arrived with the login.
                    Assert.Equal("первый@" + Environment.MachineName, host.WaitLogin(out var секунд));
                    Assert.Equal(30u, секунд); // Domination's Settings: KeepAliveSignalIntervalSeconds
                });
            }
            finally
            {
                for (var i = 0; i < свойства.Length; i++)
                    свойства[i].SetValue(StartupSettings.Instance, прежние[i]);
            }
        }

        [Fact]
        public void KeepAliveSignalsFollowTheLoginAtTheSettingsInterval()
        {
            var прежний = StartupSettings.Instance.KeepAliveSignalIntervalSeconds;
            // A 1 s interval lets a keep-alive arrive well inside WaitFor's 10 s wait; the old
            // value is restored in the finally.
            StartupSettings.Instance.KeepAliveSignalIntervalSeconds = 1;
            try
            {
                СНаблюдателем(null, (форма, host) =>
                {
                    форма.start("первый", "");
                    Assert.Equal("KeepAlive первый", host.WaitFor("KeepAlive"));
                });
            }
            finally
            {
                StartupSettings.Instance.KeepAliveSignalIntervalSeconds = прежний;
            }
        }

        [Fact]
        public void ASoundPutOutAndTakenAwayReachesTheObserver()
        {
            // The "secret" password starts a video server and logs in, so the form gets a ready
            // server with audio devices.
            СНаблюдателем("secret", (форма, host) =>
            {
                var звук = Готовый(форма).Аудиоустройства.OfType<IАудиоустройство>().First();
                // The command handlers are called directly with the device as sender. The observer
                // records the sound's Name, which must match the device's string form.
                форма.комманда_Звук_Выводить(звук, EventArgs.Empty);
                Assert.Equal("AddSound " + звук, host.WaitFor("AddSound"));
                форма.комманда_Звук_Убрать(звук, EventArgs.Empty);
                Assert.Equal("RemoveSound " + звук, host.WaitFor("RemoveSound"));
            });
        }

        [Fact]
        public void AnExportStartedInTheExportPanelReachesTheObserver()
        {
            СНаблюдателем("secret", (форма, host) =>
            {
                // The first video device of the ready server is the camera whose export is
                // checked.
                var камера = Готовый(форма).Видеоустройства[0];
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new vi.ВидType(Domination.VideoOutput.GridType.RowsByColumns, "Архив", false, 1, 1));
                // A one-cell virtual archive view is opened before the Export menu item is
                // clicked.
                форма.menuItem_Экспорт_Click(null, EventArgs.Empty);
                // Single: after the click, exactly one export panel must exist anywhere in the
                // form's control tree.
                var панель = Все(форма).OfType<ПанельЭкспорта>().Single();
                ((ВидеоВПлеере)камера.ОбъектВПлеере).ФильтрКамеры = ВидеоКлиент.utils.ФильтрКамерыEnum.Всё;
                // The panel's controls are collected once, so they can be looked up by name.
                var элементы = Все(панель).ToList();
                ((TabControl)элементы.Single(c => c.Name == "tabControl_Destination")).SelectedIndex = 3; // H.264 file
                // The destination path is given without an extension; the expected action shows
                // ".264" appended to it.
                var файл = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
                элементы.Single(c => c.Name == "textBox_H264File").Text = файл;
                // The private click handler is invoked through reflection, the same handler the
                // panel's export button runs.
                typeof(ПанельЭкспорта).GetMethod("button_Экспортировать_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(панель, new object[] { null, EventArgs.Empty });

                // The observer writes the export span as end minus begin in seconds. The span the
                // panel exports when nothing else is changed here must therefore come to 60 s.
                Assert.Equal("Export " + камера + " 60 s to " + файл + ".264", host.WaitFor("Export"));
                System.IO.File.Delete(файл + ".264");
            });
        }
    }
}
