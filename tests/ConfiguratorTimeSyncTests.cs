/*
 * Starts the configurator and TimeSync forms inside a managed window, logs them in and connects
 * them to a local test video server. Each check then runs against both that server and the
 * client's ready Сервер. СФормой owns the whole lifetime: it starts the server, makes and starts
 * the form, waits for the connection and runs the job. Afterwards it stops the form, disposes the
 * window and stops the server, whatever the job did.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// The configurator and TimeSync as their Main start them, logged in to the video server stand-in.
    /// </summary>
    [Collection("packetConsts")]
    public class ConfiguratorTimeSyncTests
    {
        /// <summary>
        /// Forwards to the shared wait with a 15-second default.
        /// </summary>
        static bool ЖдатьПока(Func<bool> условие, int мс = 15000) => ClientStartTests.ЖдатьПока(условие, мс);

        /// <summary>The program's form in its managed window, started, then connected to the stand-in.</summary>
        static void СФормой(Func<УправляемаяФорма, главнаяФорма> создать, string логин, Action<VideoServer.Сервер, Сервер> работа)
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var управляемаяФорма = new УправляемаяФорма();
            var форма = создать(управляемаяФорма);
            форма.Dock = DockStyle.Fill;
            управляемаяФорма.Controls.Add(форма);
            // CreateControl makes the window handles without showing the window.
            управляемаяФорма.CreateControl();
            try
            {
                форма.start(логин, "secret");
                форма.ДиспетчерСерверов.подключить(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, стенд.Порт));
                Сервер сервер = null;
                // Keeps the first connected Сервер whose Готов is true for the job.
                Assert.True(ЖдатьПока(() => (сервер = форма.ДиспетчерСерверов.Подключённые.OfType<Сервер>().FirstOrDefault(с => с.Готов)) != null),
                    "the server did not become ready");
                работа(стенд, сервер);
            }
            finally
            {
                форма.stop();
                управляемаяФорма.Dispose();
                стенд.Остановить();
            }
        }

        [Fact]
        public void TheConfiguratorLogsInAndSeesTheServersCameras()
        {
            СФормой(у => new ConfiguratorForm(у, false, null, null), "admin", (стенд, сервер) =>
                Assert.Equal(2, сервер.Видеоустройства.Count));
        }

        [Fact]
        public void TimeSyncSetsTheServersClockToThisComputersTime()
        {
            СФормой(у => new TimeSync.TimeSyncForm(у), "admin", (стенд, сервер) =>
            {
                // The server clock is first moved three hours back, and the wait confirms it
                // changed there, so the later sync has something to correct.
                сервер.Now = DateTime.Now.AddHours(-3);
                Assert.True(ЖдатьПока(() => стенд.Сейчас < DateTime.Now.AddHours(-2)), "the server's clock was not moved");
                сервер.ВключенаСинхронизацияВремени = true;
                // Sync counts as done once the server clock is within five seconds of local time.
                Assert.True(ЖдатьПока(() => Math.Abs((стенд.Сейчас - DateTime.Now).TotalSeconds) < 5), "the server's clock was not synchronised");
            });
        }
    }
}
