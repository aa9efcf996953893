using System;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>The client form reports its users' logins and logouts to the users-actions observer.</summary>
    [Collection("packetConsts")]
    public class ObserverClientTests
    {
        /// <summary>The client form with its logger pointed at this run's observer.</summary>
        class Форма : КлиентскаяФорма
        {
            readonly string config;

            public Форма(IУправляемаяФорма управляемаяФорма, string config)
                : base(управляемаяФорма, false, null, null)
            {
                this.config = config;
            }

            protected override void создатьВнутреннийОбъекты()
            {
                base.создатьВнутреннийОбъекты();
                usersActionsLogger = new UsersActionsObserverLogger(config);
            }
        }

        [Fact]
        public void ReloginReportsLogoutAndTheNewLogin()
        {
            var address = "http://127.0.0.1:" + ObserverTests.FreePort() + "/UsersActionsObserver";
            var host = ObserverTests.StartObserver(address, out _);
            var shipped = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UsersActionsObserverLogger.ConfigFileName);
            var config = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N") + ".config");
            System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(shipped).Replace("http://127.0.0.1:8733/UsersActionsObserver", address));
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new Форма(управляемаяФорма, config) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            try
            {
                var вышли = 0;
                форма.OnLogout += () => вышли++;
                форма.start("первый", "");
                форма.relogin("второй", "");

                Assert.Equal(new[] { "Login первый", "Logout первый", "Login второй" }, host.Actions(3));
                Assert.Equal(1, вышли);
            }
            finally
            {
                форма.stop();
                управляемаяФорма.Dispose();
                host.Stop();
            }
        }
    }
}
