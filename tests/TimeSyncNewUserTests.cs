using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>TimeSync on a fresh profile: the tray icon's login dialog takes the new user's name and password.</summary>
    [Collection("packetConsts")]
    public class TimeSyncNewUserTests
    {
        [Fact]
        public void ANewUserLogsInFromTheTrayAndTheServerTakesTheLogin()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            File.Delete(Path.Combine(Helpers.AppDataPath, "Синхронизация времени серверов Domination.xml"));
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new TimeSync.TimeSyncForm(управляемаяФорма) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            var таймер = new Timer { Interval = 100 };
            try
            {
                // No login and no password, so the form has nothing to log in with until the tray
                // dialog supplies them.
                форма.start(null, null);
                // the login dialog as the user fills it (with a fixed name the user can only press Отмена); the help shown on opening: OK
                таймер.Tick += (s, e) =>
                {
                    var вход = Application.OpenForms.OfType<ВходDialog>().FirstOrDefault(f => f.Visible);
                    if (вход != null)
                    {
                        if (!вход.ИмяФиксировано)
                        {
                            вход.Имя = "admin";
                            вход.Пароль = "secret";
                        }
                        // The dialog's buttons are private fields, so they are read by reflection
                        // from the dialog type.
                        var кнопка = (Button)typeof(ВходDialog).GetField(вход.ИмяФиксировано ? "buttonОтмена" : "buttonOK", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(вход);
                        кнопка.Focus();
                        кнопка.PerformClick();
                    }
                    foreach (var справка in Application.OpenForms.OfType<TimeSync.HelpForm>().Where(f => f.Visible).ToList())
                        справка.DialogResult = DialogResult.OK;
                };
                таймер.Start();
                // the tray icon's double click
                typeof(TimeSync.TimeSyncForm).GetMethod("notifyIcon_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(форма, new object[] { null, EventArgs.Empty });
                // Timer ticks run on this thread, so they can close a dialog the double click
                // keeps open; once the handler returns, the window has to be showing.
                Assert.True(управляемаяФорма.Visible, "the window did not open");
                форма.ДиспетчерСерверов.подключить(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт));
                Assert.True(ClientStartTests.ЖдатьПока(() => форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().Any(с => с.Готов)), "the server did not take the login");
            }
            finally
            {
                таймер.Dispose();
                форма.stop();
                управляемаяФорма.Dispose();
                стенд.Остановить();
            }
        }
    }
}
