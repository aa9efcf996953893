using System;
using System.Linq;
using System.Threading;
using Clients;
using Connections;
using Decoders;
using vi;
using Xunit;

namespace Tests
{
    /// <summary>The stand-in and the client load the wire constants (packetConsts, process-wide) that other tests
    /// load with their own values: these tests run alone.</summary>
    [CollectionDefinition("VideoServer", DisableParallelization = true)]
    public class VideoServerCollection
    {
    }

    /// <summary>The client's own connection classes (TServer, its video client, the decoders) against the video
    /// server stand-in, started in this process on a free loopback port.</summary>
    [Collection("VideoServer")]
    public class VideoServerTests
    {
        const string Пароль = "secret";

        /// <summary>
        /// Log sink that drops every event and exception; it is shared by every client-side object
        /// a Клиент builds.
        /// </summary>
        class Журнал : ILogSystem
        {
            public void log_добавитьСобытие(Событие событие) { }
            public void logException(Exception e, string actionDescription) { }
        }

        sealed class Клиент : IDisposable
        {
            public readonly VideoServer.Сервер Сервер;
            public readonly TServer Соединение;
            readonly TServerList серверы;
            readonly TTCPClientList клиенты;
            public readonly DecodersManager Декодеры;

            /// <param name="протокол">1: "login", nonce, LOGIN2 digest; 0: plain "login"="password".</param>
            public Клиент(string пароль, int протокол)
            {
                Сервер = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", Пароль, протокол);
                Сервер.Запустить();
                var журнал = new Журнал();
                var память = new MemoryWatcher();
                клиенты = new TTCPClientList(журнал, false);
                Декодеры = new DecodersManager(new DecodersFactory(журнал, память, new Таймер { Interval = 1000 }, 0), журнал, () => false);
                серверы = new TServerList(журнал);
                Соединение = new TServer(new Domination.Net.IPAddress(System.Net.IPAddress.Loopback, Сервер.Порт), Декодеры, клиенты,
                    журнал, память, null, "admin", пароль, false);
            }

            /// <summary>
            /// Tests attach their handlers before this call and only then wait, so no handler is
            /// missing when a signal arrives.
            /// </summary>
            public void Подключить() => серверы.AddServer(Соединение);

            public void Dispose()
            {
                серверы.RemoveServer(Соединение);
                серверы.Abort();
                клиенты.Abort();
                Декодеры.Dispose();
                Сервер.Остановить();
            }
        }

        [Fact]
        public void КлиентВходитВидитКамерыИПолучаетДекодированныйКадр()
        {
            using (var к = new Клиент(Пароль, 1))
            {
                var готов = new ManualResetEventSlim();
                var кадр = new ManualResetEventSlim();
                int ширина = 0;
                к.Соединение.Ready += c => готов.Set();
                к.Декодеры.ImageDecoded += (decoder, client, buffer) =>
                {
                    // SourceNo 1 is the second input, the one captioned "Camera 2" below.
                    if (client is TVideoClient && ((TVideoClient)client).SourceNo == 1)
                    {
                        ширина = buffer.BmpBuf.Width;
                        кадр.Set();
                    }
                };
                к.Подключить();
                Assert.True(готов.Wait(10000), "no settings after login");

                Assert.Equal("2", к.Соединение.GetStrValue("video.inputs"));
                Assert.Equal("\"Camera 2\"", к.Соединение.GetStrValue("video.input.[1].caption.text"));
                // Both sides are parsed into Version, so the comparison is by components rather
                // than by text.
                Assert.Equal(new Version(VideoServer.Сервер.Версия), new Version(к.Соединение.Version.ToString()));

                к.Соединение.AddVideoClient(1, 100, -1, false, false, false, false, false, false, false, false);
                Assert.True(кадр.Wait(10000), "no decoded frame of camera 2");
                Assert.Equal(352, ширина);
            }
        }

        [Fact]
        public void ПлеерПолучаетДниСЗаписямиЧасЗаписиИКадрИзАрхива()
        {
            using (var к = new Клиент(Пароль, 1))
            {
                var готов = new ManualResetEventSlim();
                var день = new ManualResetEventSlim();
                var кадр = new ManualResetEventSlim();
                к.Соединение.Ready += c => готов.Set();
                к.Декодеры.ImageDecoded += (decoder, client, buffer) =>
                {
                    if (!(client is TVideoClient) && buffer.BmpBuf.Width == 352)
                        кадр.Set();
                };
                к.Подключить();
                Assert.True(готов.Wait(10000), "no settings after login");
                // The handler chains the reads: when the days list arrives, it asks for the day
                // list of the first day, and that list's arrival sets день.
                к.Соединение.PlayerAccepted += (sender, e) =>
                {
                    var p = к.Соединение.Player;
                    p.OnDaysListReadCallback += x => p.GetDayList(p.DaysList.First().Index);
                    p.OnDayListReadCallback += x => день.Set();
                    p.GetDaysList();
                };
                к.Соединение.PlayerAdd(false);
                к.Соединение.ReconnectClients();
                Assert.True(день.Wait(10000), "no records of the day");

                var плеер = к.Соединение.Player;
                var запись = плеер.DayList.Single();
                Assert.Equal(3600, запись.Duration);
                Assert.Equal(3u, запись.RecordMask);
                плеер.SelectCamera(1, true, false, false, false);
                плеер.SetFilter();
                // Playback starts 60 past the record's start index, and the assert below checks
                // that the position stays inside the record.
                плеер.Rewind(запись.Index + 60);
                плеер.Play(3, false);
                Assert.True(кадр.Wait(10000), "no decoded recorded frame");
                Assert.InRange(плеер.ПозицияПлеера, (uint)запись.Index + 60, (uint)запись.LastIndex);
            }
        }

        [Fact]
        public void НеверныйПарольПростогоВходаОтвергается()
        {
            using (var к = new Клиент("wrong", 0))
            {
                var отказ = new ManualResetEventSlim();
                к.Соединение.OnLoginDeniedCallback += c => отказ.Set();
                к.Подключить();
                Assert.True(отказ.Wait(10000), "login not denied");
                Assert.False(к.Соединение.LoggedIn);
                Assert.False(к.Соединение.ValueListReady);
            }
        }
    }
}
