/*
 * Starts the recognition programs and the operator client in this process on a freshly installed
 * database and drives their windows from a WinForms timer. AnprPrograms seeds four channels, runs
 * a program's entry point while a 200 ms timer hands each tick the visible forms, and reduces the
 * keyless case to the main window, whether the key check window showed, and the refusal text. The
 * tests answer each login dialog as it appears, wait for the main window's start to finish, read
 * its state through private fields, and end the program through its own exit path. Each run's
 * finally disposes the timer and calls NewServerRun, so the next run finds no singletons left
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.Auto;
using Alrelin.Auto.Controls;
using Alrelin.AutoClient.Options;
using Alrelin.BL.BaseControls;
using Alrelin.BL.BD.Requests;
using Alrelin.Common.Controls;
using Alrelin.Common.Video;
using Domination;
using Mirivio.Extentions.Configuration.Implimentation;
using Xunit;

namespace Tests
{
    static class AnprPrograms
    {
        internal static T Field<T>(object o, string name)
        {
            // Walks from the runtime type up through its base types, because GetField with
            // NonPublic and Instance does not return private fields that a base class declares.
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            // Reached only when no type in the chain declares the field; the exception names the
            // runtime type.
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>The database of SQLSetup's demo install, the server's four channels (channel 0 the given camera), as root.</summary>
        internal static void Channels(string host, int port)
        {
            // The database is reinstalled and the singletons cleared before the rows go in, so the
            // insert lands on the fresh install.
            AlrelinSQLSetupTests.FreshDatabase();
            AnprAppUITests.NewServerRun();
            var conf = ConfigManager.Instance.Current;
            string key = conf.ApplicationKey;
            DBRequester.SetOptions("127.0.0.1", conf.DbPort, "root", conf.NewRootPassword, conf.DatabaseName);
            // Id 1 is channel 0, named "Въезд", on the given host and port; ids 2 to 4 are
            // channels 1 to 3 with an empty host, port 0 and -1 in place of the first row's 0.
            // Every row carries the configuration's application key, and the name goes through
            // CodeString before it is spliced into the SQL.
            DBRequester.ExecuteNonQueryCommand(new List<string>
            {
                "INSERT INTO channels VALUES (1, 0, '" + DBRequester.CodeString("Въезд") + "', '" + host + "', " + port + ", 0, '" + key + "'), (2, 1, '', '', 0, -1, '" + key + "'), (3, 2, '', '', 0, -1, '" + key + "'), (4, 3, '', '', 0, -1, '" + key + "')",
            });
        }

        /// <summary>Runs a recognition program's Main; a tick of the program's loop sees its windows until it ends.</summary>
        internal static void Run(Assembly program, Action<List<Form>> tick)
        {
            // Caps the run at one minute: after 60000 ms a tick calls Application.Exit, which ends
            // the program's message loop so that Main returns.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                tick(Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList());
                if (clock.ElapsedMilliseconds > 60000)
                    Application.Exit();
            };
            timer.Start();
            // Main runs the program's message loop on this thread, so the timer's ticks fire
            // inside it; the finally clears the singletons even when Main throws.
            try { program.EntryPoint.Invoke(null, null); }
            finally { timer.Dispose(); AnprAppUITests.NewServerRun(); }
        }

        /// <summary>The main window the program opened, the key check's window and the code's own refusal when no key is found.</summary>
        internal static void WithoutKey(Assembly program, out Form main, out bool haspChecked, out string refusal)
        {
            // Locals, because a lambda cannot capture out parameters; they are copied out after
            // Run returns.
            Form window = null; bool checkedKey = false; string refused = null;
            Run(program, forms =>
            {
                // Searches all open forms, hidden ones included, and ?? keeps the first main
                // window found even after it closes.
                window = window ?? Application.OpenForms.OfType<FormMainBase>().FirstOrDefault();
                // |= latches the flag once the key check window has shown on any tick.
                checkedKey |= forms.OfType<HaspCheckForm>().Any();
                foreach (var box in forms.Where(f => f.GetType().Name == "MessageBoxForm"))
                {
                    // Each box overwrites the text, so the last box closed is the refusal
                    // reported; closing it lets the program go on to its end.
                    refused = Field<string>(box, "msgbox_text");
                    box.Close();
                }
            });
            main = window; haspChecked = checkedKey; refusal = refused;
        }
    }

    /// <summary>
    /// The operator client (AutoClient's Main) connected to the database SQLSetup installs and to the recognition
    /// server keeps its archive: the "Архив" tab stays, and its search finds the passages stored today.
    /// </summary>
    [Collection("MariaDB")]
    public class AutoClientArchiveTests
    {
        [Fact]
        public void TheClientConnectedToTheDatabaseAndTheServerKeepsItsArchiveAndFindsThePassages()
        {
            AnprPrograms.Channels("127.0.0.1", 7000);
            var conf = ConfigManager.Instance.Current;
            // The passages are stamped with NOW(), so a filter for today on all channels finds
            // both; their numbers go through StrToDataBaseStr.
            DBRequester.ExecuteNonQueryCommand(new List<string>
            {
                "INSERT INTO servers VALUES (1, '127.0.0.1', NULL, 3307, '" + conf.ApplicationKey + "')",
                "INSERT INTO driveway_events VALUES (NULL, '" + DBRequester.StrToDataBaseStr("В777ОР|99") + "', NOW(), NOW(), 'up', 1, 'U', 90, 20, NULL, NULL, 'N')",
                "INSERT INTO driveway_events VALUES (NULL, '" + DBRequester.StrToDataBaseStr("А123ВС|77") + "', NOW(), NOW(), 'down', 1, 'U', 85, 30, NULL, NULL, 'N')",
            });
            // The server singleton runs in the test process for the client to connect to; it is
            // stopped in the finally.
            var server = Alrelin.BL.Net.Server.Instance(null);
            // the client's database login (Программа -> Настройка подключения) and its control's stored login
            var auth = ProjectOptions.Instance.Authentication;
            auth.Host.IpAddress = "127.0.0.1";
            auth.Host.Port = conf.DbPort;
            auth.User.SetAutification(new User("root", "masterkey"), false);
            // The stored last password is set back to null in the finally.
            var settings = new ВидеоКлиент.Imp.Настройки("Domination АВТО Клиент") { ПоследнийЛогин = "admin", ПоследнийПароль = "secret" };
            var program = typeof(Alrelin.AutoClient.ClientApp).Assembly;
            var formType = program.GetType("Alrelin.AutoClient.Controls.FormMain");
            bool archive = false, pictures = false, searched = false, done = false;
            string[] found = null;
            var boxes = new List<string>();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the forms first, because closing a box changes OpenForms while it
                // is being enumerated.
                foreach (var box in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    boxes.Add(AnprPrograms.Field<string>(box, "msgbox_text"));
                    box.Close();
                }
                // The filter dialog is accepted as shown, which keeps its default filter.
                var filter = Application.OpenForms.OfType<RequestFilterForm>().FirstOrDefault(f => f.Visible);
                if (filter != null)
                {
                    AnprPrograms.Field<Button>(filter, "buttonOK").PerformClick();
                    return;
                }
                var main = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType() == formType);
                // Nothing left to do before the main window exists or after the results have been
                // read.
                if (main == null || found != null)
                    return;
                var logic = AnprPrograms.Field<Alrelin.AutoClient.AutoClientLogic>(main, "_logic");
                if (searched)
                {
                    // the search is over: the archive list holds what it found
                    if (done || clock.ElapsedMilliseconds > 60000)
                    {
                        // The second column of each archive row, sorted, so the assertion does not
                        // depend on the list's order.
                        found = ((ListView)logic.ArchiveListViewControl).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).OrderBy(x => x).ToArray();
                        formType.GetMethod("ExitApplication").Invoke(null, new object[] { null });
                    }
                    return;
                }
                // Waits while the client is still starting, but never longer than 40 s, after
                // which the test goes on and lets the assertions report.
                if ((bool)formType.GetField("_onStart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main) && clock.ElapsedMilliseconds < 40000)
                    return;
                // connected, and its realtime client has joined the server's port (the search goes through it)
                var joined = (System.Collections.ArrayList)typeof(Alrelin.BL.Net.DARTServer).GetProperty("SockList", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Alrelin.BL.Net.DARTServer.Instance(null));
                // Also waits until the client reports serverConnected and at least one socket has
                // joined the server; the 40 s limit applies here as well.
                if ((logic?.CnState != Alrelin.BL.ConnectingState.serverConnected || joined.Count == 0) && clock.ElapsedMilliseconds < 40000)
                    return;
                searched = true;
                // The tab is checked by whether its page is still among the TabControl's pages,
                // not by its visibility.
                archive = AnprPrograms.Field<TabControl>(main, "tabControl1").TabPages.Contains(AnprPrograms.Field<TabPage>(main, "tabPageArch"));
                pictures = AnprPrograms.Field<Panel>(main, "panelPics").Visible;
                // Архив -> поиск автомобилей: the filter of today on all channels, answered with OK
                if (archive)
                {
                    AnprPrograms.Field<TabControl>(main, "tabControl1").SelectedTab = AnprPrograms.Field<TabPage>(main, "tabPageArch");
                    // BeginInvoke runs the click after this tick returns. If its handler shows the
                    // filter dialog modally, PerformClick blocks inside that dialog's loop, where
                    // later ticks accept it, so done is set only after the search has returned.
                    main.BeginInvoke((Action)(() => { AnprPrograms.Field<Button>(main, "buttonCarByMask").PerformClick(); done = true; }));
                }
                else
                    formType.GetMethod("ExitApplication").Invoke(null, new object[] { null });
            };
            timer.Start();
            try
            {
                program.EntryPoint.Invoke(null, null);
            }
            finally
            {
                timer.Dispose();
                settings.ПоследнийПароль = null;
                server.Stop();
                AnprAppUITests.NewServerRun();
            }
            Assert.True(archive, "the archive tab was removed; boxes: " + string.Join(" | ", boxes));
            Assert.True(pictures, "the picture panel is hidden");
            Assert.Equal(new[] { "а123вс|77", "в777ор|99" }, found);
        }
    }

    /// <summary>
    /// The recognition server (AppUI: ApplicationBase for Win) started with its channel on the video-server stand-in's
    /// camera takes the camera's frames into the channel's cell, each with its picture's size.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprAppUIFramesTests
    {
        [Fact]
        public void TheServerTakesItsChannelsFramesIntoItsCell()
        {
            var stand = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            stand.Запустить();
            AnprPrograms.Channels("127.0.0.1", stand.Порт);
            // The default size stands until a frame fills the cell's buffer; BuffIsInic tells the
            // two apart.
            ImageBufferParam size = default(ImageBufferParam);
            string stuck = null;
            int ticks = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.OfType<Form>().Where(f => f.Visible).ToList();
                var login = forms.OfType<FormDAAuthorisation>().FirstOrDefault();
                var video = forms.OfType<FormAuthorisation>().FirstOrDefault();
                var main = forms.OfType<FormMainSDK>().FirstOrDefault();
                // Dialogs are answered one per tick in this order: database login, then video
                // server login, then the main window check.
                if (login != null)
                {
                    login.Password = "masterkey";
                    ((Button)login.AcceptButton).PerformClick();
                }
                else if (video != null)
                {
                    AnprPrograms.Field<TextBox>(video, "textBoxLogin").Text = "admin";
                    AnprPrograms.Field<TextBox>(video, "textBoxPassword").Text = "secret";
                    AnprPrograms.Field<Button>(video, "buttonOK").PerformClick();
                }
                else if (main != null && forms.Count == 1 && AnprPrograms.Field<object>(main, "_recognizerControl") != null) // the start has run (see AnprSetupTests.Run)
                {
                    // the channel's cell of the recognition view (its frames' buffer)
                    var panel = AnprPrograms.Field<VideoPanelBase>(AnprPrograms.Field<object>(main, "_recognizerControl"), "_videoPanel");
                    // The first cell's buffer belongs to channel 0, the only channel with a
                    // camera.
                    size = AnprPrograms.Field<ImageBuffer>(AnprPrograms.Field<CellBase[]>(panel, "_cells")[0], "_imageBuffer").GetInicParam();
                    // Exits after the first frame or after 150 ticks, about 30 s at 200 ms; stuck
                    // is set only when no frame came.
                    if (size.BuffIsInic() || ++ticks > 150)
                    {
                        timer.Stop();
                        stuck = size.BuffIsInic() ? null : "no frame reached the cell";
                        AnprPrograms.Field<MenuItem>(main, "menuItemExit").PerformClick();
                    }
                }
            };
            timer.Start();
            try
            {
                ApplicationBase.Inic(ApplicationType.Win);
                ApplicationBase.Run();
            }
            finally
            {
                timer.Dispose();
                AnprAppUITests.NewServerRun();
                // The video server is stopped only after the program has ended and its singletons
                // are cleared.
                stand.Остановить();
            }
            Assert.Null(stuck);
            Assert.False(ApplicationBase.CriticalError);
            Assert.True(size.Width > 0 && size.Height > 0, size.Width + "x" + size.Height);
        }
    }

    /// <summary>
    /// The archive recognition program (AppArch's Main: ApplicationBase for Archive) opens MainFormArch, "Domination АВТО
    /// Архив"; with no protection key its key check refuses the work with the code's own message and the program ends.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprArchiveProgramTests
    {
        [Fact]
        public void TheArchiveProgramOpensItsWindowWhoseKeyCheckRefusesWithoutAKey()
        {
            // Runs the archive program's Main through AnprPrograms.WithoutKey, which collects its
            // main window, the key check and the refusal text.
            AnprPrograms.WithoutKey(typeof(AppArch).Assembly, out Form main, out bool haspChecked, out string refusal);
            Assert.IsType<MainFormArch>(main);
            Assert.Equal("Domination АВТО Архив", main.Text);
            Assert.True(haspChecked, "the key was not checked");
            Assert.Equal("Работа программы невозможна. Ошибка при обращении к ключу Hasp.\nКлюч защиты HASP не найден", refusal);
            // The window is disposed because the program closed it when the work was refused.
            Assert.True(main.IsDisposed);
        }
    }

    /// <summary>
    /// The "Auto" recognition server (AppAuto's Main: ApplicationBase for Auto) opens Alrelin.Auto's FormMain; with no protection
    /// key its key check refuses the work with the code's own message and the program ends.
    /// </summary>
    [Collection("MariaDB")]
    public class AnprAutoProgramTests
    {
        [Fact]
        public void TheAutoProgramOpensItsFormMainWhoseKeyCheckRefusesWithoutAKey()
        {
            AnprPrograms.WithoutKey(typeof(AppAuto).Assembly, out Form main, out bool haspChecked, out string refusal);
            Assert.IsType<Alrelin.Auto.Controls.FormMain>(main);
            Assert.True(haspChecked, "the key was not checked");
            Assert.Equal("Работа программы невозможна. Ошибка при обращении к ключу Hasp.\nКлюч защиты HASP не найден", refusal);
            Assert.True(main.IsDisposed);
        }
    }
}
