using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Domination.Plugins;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>TimeSync's kept clock sync, the analytics plug-in's version check.</summary>
    [Collection("packetConsts")]
    public class TimeSyncAndPluginVersionTests
    {
        /// <summary>TimeSync's form started as its Main starts it (with the login given, or from its profile); stopped after the work.</summary>
        static void СTimeSync(string логин, Action<главнаяФорма> работа)
        {
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new TimeSync.TimeSyncForm(управляемаяФорма) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            try
            {
                форма.start(логин, логин == null ? null : "secret");
                работа(форма);
            }
            finally
            {
                форма.stop();
                управляемаяФорма.Dispose();
            }
        }

        static Сервер Готовый(главнаяФорма форма)
        {
            Сервер сервер = null;
            Assert.True(ClientStartTests.ЖдатьПока(() => (сервер = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().FirstOrDefault(с => с.Готов)) != null), "the server did not become ready");
            return сервер;
        }

        [Fact]
        public void TimeSyncKeepsAServersClockSyncAcrossARestartAndSetsItsClock()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            File.Delete(Path.Combine(Helpers.AppDataPath, "Синхронизация времени серверов Domination.xml"));
            try
            {
                // first run: the server connected, its sync switched on (the button flips it), then its clock moved away
                СTimeSync("admin", форма =>
                {
                    форма.ДиспетчерСерверов.подключить(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт));
                    var сервер = Готовый(форма);
                    сервер.ВключенаСинхронизацияВремени = true;
                    Assert.True(ClientStartTests.ЖдатьПока(() => Math.Abs((стенд.Сейчас - DateTime.Now).TotalSeconds) < 5), "the server's clock was not set");
                    сервер.Now = DateTime.Now.AddHours(-3);
                    Assert.True(ClientStartTests.ЖдатьПока(() => стенд.Сейчас < DateTime.Now.AddHours(-2)), "the server's clock was not moved");
                });
                // the restart: the login, the server and its switch come from the profile, and the clock is set again
                СTimeSync(null, форма =>
                {
                    Assert.True(Готовый(форма).ВключенаСинхронизацияВремени, "the server's clock sync was not kept");
                    Assert.True(ClientStartTests.ЖдатьПока(() => Math.Abs((стенд.Сейчас - DateTime.Now).TotalSeconds) < 5), "the server's clock was not set after the restart");
                });
            }
            finally { стенд.Остановить(); }
        }

        class Метаданные : IClientPluginMetadata
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Version { get; set; }
        }

        [Fact]
        public void TheClientsPluginManagerAcceptsTheBuiltAnalyticsPluginsVersion()
        {
            // the client's version as Domination.exe carries it; plugins.txt as the build put it into bin/Plugins
            var errors = new List<string>();
            var messages = new List<string>();
            var manager = new PluginsManager(new ServiceContainer(), (where, ex) => errors.Add(where + ": " + ex.Message), typeof(PluginsManager).Assembly.GetName().Version);
            try
            {
                manager.ReadDirectory(SmallProgramsTests.Bin);
                // under Mono the catalog stops at the plug-in's WPF types: the plug-in's export is handed in as MEF reads it on Windows
                var тип = typeof(DominationAnalytics.DominationAnalyticsPlugin);
                var м = тип.GetCustomAttributes(typeof(ExportMetadataAttribute), false).Cast<ExportMetadataAttribute>().ToDictionary(a => a.Name, a => (string)a.Value);
                manager.Plugin = new List<Lazy<IClientPlugin, IClientPluginMetadata>>
                {
                    new Lazy<IClientPlugin, IClientPluginMetadata>(() => (IClientPlugin)Activator.CreateInstance(тип),
                        new Метаданные { Name = м["Name"], Description = м["Description"], Version = м["Version"] })
                };
                manager.InitPlugins(messages.Add);
            }
            finally { manager.Dispose(); }
            Assert.False(errors.Any(e => e.StartsWith("проверке версии")), string.Join("\n", errors));
        }
    }
}

namespace Tests
{
    /// <summary>The operator client's "локальный компьютер" reaches the suite's database.</summary>
    [Collection("MariaDB")]
    public class AutoClientLocalDatabaseTests
    {
        static T Поле<T>(object o, string имя) => (T)o.GetType().GetField(имя, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

        [Fact]
        public void TheOperatorClientLogsInWithTheLocalComputerToTheDatabase()
        {
            AlrelinSQLSetupTests.FreshDatabase();
            // the client's boxes (a failed connection) are closed, so that the failure shows in the dialog's line
            var таймер = new System.Windows.Forms.Timer { Interval = 100 };
            таймер.Tick += (s, e) =>
            {
                foreach (var f in System.Windows.Forms.Application.OpenForms.OfType<System.Windows.Forms.Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                    f.Close();
            };
            таймер.Start();
            // Программа -> Настройки: "локальный компьютер", the user SQLSetup's demo install made
            using (var форма = new Alrelin.AutoClient.Controls.OptionsForm(false))
            {
                try
                {
                    форма.Show();
                    Поле<System.Windows.Forms.RadioButton>(форма, "radioButton1").Checked = true;
                    Поле<System.Windows.Forms.TextBox>(форма, "textBoxUserName").Text = "root";
                    Поле<System.Windows.Forms.TextBox>(форма, "textBoxPassword").Text = "masterkey";
                    Поле<System.Windows.Forms.Button>(форма, "buttonOK").PerformClick();
                    Assert.Equal("Пользователь root авторизован успешно", Поле<System.Windows.Forms.Label>(форма, "labelInfo").Text);
                }
                finally { таймер.Dispose(); }
            }
        }
    }
}
