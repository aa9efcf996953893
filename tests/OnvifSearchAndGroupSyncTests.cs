/*
 * Runs two end-to-end checks. The first starts two ONVIF test cameras, connects the client form to
 * a local video server through ClientStartTests.СоСтендом, and runs a discovery relayed by that
 * server, expecting exactly the two cameras' ports. The second runs TimeSync's form: a timer ticks
 * "group time sync" in the project properties dialog, and one server is connected. Both servers'
 * clocks are then moved three hours back. Only the server whose password matches the login may be
 * set back to now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>The stand-ins as the programs meet them: the ONVIF search on this machine, TimeSync's group time sync.</summary>
    [Collection("packetConsts")]
    public class OnvifSearchAndGroupSyncTests
    {
        /// <summary>
        /// The shared wait helper with a 15 s default.
        /// </summary>
        static bool ЖдатьПока(Func<bool> условие, int мс = 15000) => ClientStartTests.ЖдатьПока(условие, мс);

        [Fact]
        public void TheOnvifFindersSearchThroughTheServerListsTwoCameraStandIns()
        {
            // two cameras as their command starts them, each at its own port; the stand-in's probe goes to this machine by default
            using (var перваяКамера = new OnvifCamera.Camera())
            using (var втораяКамера = new OnvifCamera.Camera())
                ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    // The version is set before connecting, because the packet format used below
                    // is built from сервер.Версия.
                    стенд.ЗадатьВерсию("1.8.4.8");
                    форма.ДиспетчерСерверов.подключить(адрес);
                    var сервер = ClientStartTests.Готовый(форма);
                    var найдены = new List<Uri>();
                    // The channel is disposed only after the search has ended, since the search's
                    // packets go through it.
                    using (var канал = new ServerOnvifPacketsInteractionManager(сервер))
                    {
                        // the finder's search (LoadDevice), on a pool thread as it runs it
                        var поиск = System.Threading.Tasks.Task.Run(() => new Onvif.Imp.OnvifServerInteractionManager(канал, new vi.OnvifCommandsPacketWork(сервер.Версия))
                            .StartDiscovery(TimeSpan.FromSeconds(2), System.Threading.CancellationToken.None, (имя, uri) => { lock (найдены) найдены.Add(uri); })
                            .Await());
                        // The discovery itself lasts 2 s; the search task is given up to 15 s to
                        // finish.
                        Assert.True(ЖдатьПока(() => поиск.IsCompleted), "the search did not end");
                    }
                    // Both sides are sorted before comparing, so the order of answers does not
                    // matter. Each camera's port must still appear exactly once: a missing, extra
                    // or repeated answer fails.
                    Assert.Equal(new[] { перваяКамера.Port, втораяКамера.Port }.OrderBy(p => p), найдены.Select(u => u.Port).OrderBy(p => p));
                });
        }

        [Fact]
        public void TimeSyncsGroupSyncSetsTheClockOfAServerOfItsAccountAndLeavesAnothers()
        {
            LanSearchTests.ПоискНаЭтойМашине();
            // The two servers differ only in password: "secret" matches the login below, "другой"
            // does not.
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 7002, "admin", "secret", 1);
            var чужой = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 7002, "admin", "другой", 1);
            стенд.Запустить();
            чужой.Запустить();
            var управляемаяФорма = new УправляемаяФорма();
            var форма = new TimeSync.TimeSyncForm(управляемаяФорма) { Dock = DockStyle.Fill };
            управляемаяФорма.Controls.Add(форма);
            управляемаяФорма.CreateControl();
            // A WinForms timer ticks on this thread's message loop. This lets it act on the
            // properties dialog while the menu handler invoked below is still running.
            var таймер = new Timer { Interval = 100 };
            try
            {
                форма.start("admin", "secret");
                // Проект -> Свойства проекта: "Групповая подводка времени" ticked, OK
                таймер.Tick += (s, e) =>
                {
                    // Only a visible properties dialog counts; until it appears, each tick returns
                    // and tries again 100 ms later.
                    var диалог = Application.OpenForms.OfType<TimeSync.СвойстваПроекта>().FirstOrDefault(f => f.Visible);
                    if (диалог == null)
                        return;
                    // Stopped before clicking, so a later tick cannot tick the box and press OK a
                    // second time.
                    таймер.Stop();
                    ((CheckBox)typeof(TimeSync.СвойстваПроекта).GetField("checkBox_ГрупповаяПодводкаВремени", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(диалог)).Checked = true;
                    ((Button)typeof(ВидеоКлиент.utils.Dialogs.СвойстваПроекта).GetField("buttonOK", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(диалог)).PerformClick();
                };
                таймер.Start();
                typeof(ВидеоКлиент.главнаяФорма).GetMethod("menuItem_СвойстваПроекта_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(форма, new object[] { null, EventArgs.Empty });
                // Only "стенд" is connected. Any change to "чужой"'s clock could come only from
                // the group sync.
                форма.ДиспетчерСерверов.подключить(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт));
                Assert.True(ЖдатьПока(() => форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().Any(с => с.Готов)), "the server did not become ready");
                // Both clocks are moved three hours back, so a sync is easy to tell apart from
                // drift.
                стенд.ПеревестиЧасы(DateTime.Now.AddHours(-3));
                чужой.ПеревестиЧасы(DateTime.Now.AddHours(-3));
                // Turning on time sync for the connected server is what sets the group sync going.
                форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().First().ВключенаСинхронизацияВремени = true;
                // The connected server's clock must come within 5 s of local time.
                Assert.True(ЖдатьПока(() => Math.Abs((стенд.Сейчас - DateTime.Now).TotalSeconds) < 5), "the server's clock was not set by the group sync");
                // "чужой" must still be more than two hours behind, so its clock was not touched.
                Assert.True(чужой.Сейчас < DateTime.Now.AddHours(-2), "a server of another password had its clock set");
            }
            finally
            {
                // The timer is disposed first, so no tick can reach a disposed form.
                таймер.Dispose();
                форма.stop();
                управляемаяФорма.Dispose();
                стенд.Остановить();
                чужой.Остановить();
            }
        }
    }
}
