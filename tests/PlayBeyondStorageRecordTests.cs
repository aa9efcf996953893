using System;
using System.Linq;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// An archive view with the server's camera and a storage's camera plays the server's camera on where the
    /// storage has no record (a storage's player stopped at its end, or with nothing after the time set, gave the view's
    /// time: it went to 01.01.1970, ■ then rewound nothing and the server went on sending; across the storage's end the
    /// time stood at it).
    /// </summary>
    [Collection("packetConsts")]
    public class PlayBeyondStorageRecordTests
    {
        /// <summary>The archive view with the stand-in's camera 1 and a storage's minute from the start: the job gets the
        /// server, the players' list, the player's panel and the start.</summary>
        static void ВСмешанномВиде(Action<Сервер, PlayerEventListener, ПанельПроигрывателя, DateTime> работа) =>
            ВПапкеВЗаписанномЧасе("mixed-view-storage", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var сервер = САрхивнымВидом(форма, адрес, 1);
                var камера = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало).Видеоустройства.Cast<IВидеовход>().Single();
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер));
                Assert.True(ЖдатьПока(() => камера.Сервер.Плеер.DaysList.Count > 0), "the storage's player got no days");
                работа(сервер, ArchiveExportTests.Поле<PlayerEventListener>(форма, "players"), Все(форма).OfType<ПанельПроигрывателя>().Single(), начало);
            }));

        static DateTime Время(PlayerEventListener плееры) => Utils.TimeConverter.timeIndex2time(плееры.PlayTime);

        [Fact]
        public void ATimeAfterTheStoragesRecordPlaysTheServersCameraAndStopStopsIt()
        {
            ВСмешанномВиде((сервер, плееры, плеер, начало) =>
            {
                var время = начало.AddMinutes(30); // in the server's record, after the storage's
                плеер.установитьДату(время);
                плеер.PerformButtonPlayClick(); // ►
                Assert.True(ЖдатьПока(() => Время(плееры) > время, 10000), "the time did not go on: " + Время(плееры));
                var с = Время(плееры);
                ЖдатьПока(() => false, 5000);
                var по = Время(плееры);
                Assert.True(по.Date == время.Date && (по - с).TotalSeconds >= 3 && (по - с).TotalSeconds <= 8, "the time went " + с + " → " + по + " in 5 s");
                Assert.Equal(время.Date, плеер.Календарь.Дата);

                плеер.PerformButtonPlayClick(); // ■ (the list drops what comes for up to 2 s, then rewinds the players to its time)
                ЖдатьПока(() => false, 3000);
                uint позиция = сервер.Плеер.ПозицияПлеера; // of the server's last frame
                ЖдатьПока(() => false, 2000);
                Assert.Equal(позиция, сервер.Плеер.ПозицияПлеера);
            });
        }

        [Fact]
        public void PlayAcrossTheStoragesEndGoesOnWithTheServersCamera()
        {
            ВСмешанномВиде((сервер, плееры, плеер, начало) =>
            {
                плеер.установитьДату(начало.AddSeconds(50)); // the storage's record ends at a minute
                плеер.PerformButtonPlayClick();
                Assert.True(ЖдатьПока(() => Время(плееры) >= начало.AddSeconds(66), 30000), "the time stood at " + Время(плееры));
            });
        }
    }
}
