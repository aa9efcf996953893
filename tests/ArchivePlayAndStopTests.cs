using System;
using System.Linq;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// An archive view of the stand-in's Камера 1 and Камера 2, which sends the record as far as the
    /// player's acknowledgements let it. The player counted the packets it read on its receive thread while the chain of its
    /// decoded frames sent and zeroed the count on another, so now and then a count was lost, and with the last one the server
    /// stopped for good; after ■ the player acknowledged the frames that the players' list dropped until it rewound the server
    /// (2 s later), so the server sent minutes of the record meanwhile.
    /// </summary>
    [Collection("packetConsts")]
    public class ArchivePlayAndStopTests
    {
        /// <summary>The job in the archive view: the player's panel, the players' list, the timeline, the server's player, the
        /// stand-in and the start of its record.</summary>
        static void ВАрхивномВиде(Action<ПанельПроигрывателя, PlayerEventListener, ВидеоКлиент.utils.Ползунок, Clients.TPlayer, VideoServer.Сервер, DateTime> работа) =>
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var сервер = САрхивнымВидом(форма, адрес, 0, 1);
                работа(Все(форма).OfType<ПанельПроигрывателя>().Single(), Поле<PlayerEventListener>(форма, "players"),
                    Все(форма).OfType<ВидеоКлиент.utils.Ползунок>().Single(), (Clients.TPlayer)сервер.Плеер._Player, стенд, стенд.КонецАрхива.AddHours(-1));
            });

        /// <summary>Twenty plays, each from a click on the timeline and ended by ■, at x1, x4 and x16 (where the frames come
        /// fastest, and a count was lost most often): each moves the time at about the speed set, and afterwards a rewind
        /// gives the server back the window it had at the start (no acknowledgement lost).</summary>
        [Fact]
        public void TwentyPlaysAllMoveTheTimeAndTheServersWindowStaysWhole()
        {
            ВАрхивномВиде((панель, плееры, шкала, плеер, стенд, начало) =>
            {
                var случай = new Random();
                Action щелчок = () => { шкала.промотатьНаВремя(начало.AddSeconds(случай.Next(60, 2400)).TimeOfDay); ЖдатьПока(() => false, 500); };
                щелчок();
                int окно = стенд.РазрешеноАрхива();
                for (int раз = 0; раз < 20; раз++)
                {
                    int скорость = new[] { 1, 16, 4, 16, 16 }[раз % 5];
                    панель.СкоростьПроигрывателя = скорость;
                    щелчок();
                    панель.PerformButtonPlayClick(); // ►
                    ЖдатьПока(() => false, 1000);
                    uint было = плееры.PlayTime;
                    ЖдатьПока(() => false, 3000);
                    long прошло = плееры.PlayTime - было;
                    панель.PerformButtonPlayClick(); // ■
                    Assert.True(скорость == 16 ? прошло >= 6 : прошло >= 2 * скорость && прошло <= 5 * скорость,
                        "play " + (раз + 1) + " at x" + скорость + " went " + прошло + " s in 3 s");
                    ЖдатьПока(() => false, 2300); // the stop's flush
                }
                щелчок();
                Assert.True(ЖдатьПока(() => стенд.РазрешеноАрхива() == окно, 3000), "the server's window went from " + окно + " to " + стенд.РазрешеноАрхива());
            });
        }

        /// <summary>A click on the timeline while the view plays (a stop, the list's flush, then play from there, as a camera
        /// put into a playing view does) and ■: within 2 s the server sends under a megabyte, and then only the frames of the
        /// time shown.</summary>
        [Fact]
        public void AfterStopTheServerSendsUnderAMegabyteAndIsQuietWithinTwoSeconds()
        {
            ВАрхивномВиде((панель, плееры, шкала, плеер, стенд, начало) =>
            {
                шкала.промотатьНаВремя(начало.AddMinutes(10).TimeOfDay);
                панель.СкоростьПроигрывателя = 4;
                панель.PerformButtonPlayClick(); // ►
                ЖдатьПока(() => false, 3000);
                плеер.GetTraffic();
                шкала.промотатьНаВремя(начало.AddMinutes(30).TimeOfDay);
                ЖдатьПока(() => false, 2000);
                int приЩелчке = плеер.GetTraffic();
                ЖдатьПока(() => false, 3000);
                Assert.True(панель.IsPlaying && плееры.PlayTime > Utils.TimeConverter.time2timeIndex(начало.AddMinutes(30)), "it did not play on from the click");
                плеер.GetTraffic();
                панель.PerformButtonPlayClick(); // ■
                ЖдатьПока(() => false, 2000);
                int приСтопе = плеер.GetTraffic();
                ЖдатьПока(() => false, 2000);
                int потом = плеер.GetTraffic();
                Assert.True(приЩелчке < 1 << 20 && приСтопе < 1 << 20 && потом < 100000,
                    "bytes in 2 s after the click " + приЩелчке + ", after ■ " + приСтопе + ", then in 2 s " + потом);
            });
        }

        /// <summary>A storage's camera playing beside a server's in the archive view, ■: its player stays near the time shown through the
        /// flush and after it (it read on to the record's end while the list dropped its frames).</summary>
        [Fact]
        public void AfterStopAStoragesPlayerStaysAtTheViewsTime()
        {
            ВПапкеВЗаписанномЧасе("play-stop-storage", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                САрхивнымВидом(форма, адрес, 1);
                var хранилище = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало, 5);
                var камера = хранилище.Видеоустройства.Cast<IВидеовход>().Single();
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер));
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                var плееры = Поле<PlayerEventListener>(форма, "players");
                панель.установитьДату(начало.AddSeconds(10));
                панель.PerformButtonPlayClick(); // ►
                Assert.True(ЖдатьПока(() => плееры.PlayTime > Utils.TimeConverter.time2timeIndex(начало.AddSeconds(13)), 10000), "the view did not play");
                панель.PerformButtonPlayClick(); // ■
                double впереди = 0;
                ЖдатьПока(() => { впереди = Math.Max(впереди, (хранилище.Now - Utils.TimeConverter.timeIndex2time(плееры.PlayTime)).TotalSeconds); return false; }, 4000);
                Assert.True(впереди <= 3, "the storage's player went " + впереди + " s ahead of the time shown");
            }));
        }
    }
}
