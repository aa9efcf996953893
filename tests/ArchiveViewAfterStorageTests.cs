using System;
using System.IO;
using System.Linq;
using Domination.VideoOutput;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// After an archive view with a storage's camera has played, a new archive view with the server's camera plays
    /// from the time set, at 1 s/s on the records' day, and ■ stops it (the storage's player stayed in the players' list, whose
    /// time went to 01.01.1970 and stayed); the storage's view opened again (twice) plays again.
    /// </summary>
    [Collection("packetConsts")]
    public class ArchiveViewAfterStorageTests
    {
        /// <summary>A new archive view with the camera alone (opened twice, as a double click in the views tree opens it), its
        /// player with its days.</summary>
        internal static void ВидСКамерой(КлиентскаяФорма форма, IВидеовход камера, bool дважды = false)
        {
            var вид = new ВидType(GridType.RowsByColumns, "", false, 1, 1);
            ((IМенеджерВидов)форма).открытьВиртуальныйВид(вид);
            Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер));
            вид.Cells.Add(new CellType(0, камера.Host, камера.ПорядковыйНомер, 0, false));
            if (дважды)
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(вид);
            Assert.True(ЖдатьПока(() => камера.Сервер.Плеер.ReadyToPlay && камера.Сервер.Плеер.DaysList.Count > 0), "the player got no days");
        }

        [Fact]
        public void AServersArchiveViewAfterAStoragesViewPlaysFromTheSetTimeAndTheStoragesViewPlaysAgain()
        {
            ВПапкеВЗаписанномЧасе("storage-then-server", (папка, начало) =>
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    САрхивнымВидом(форма, адрес, 1);
                    var камера = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало).Видеоустройства.Cast<IВидеовход>().Single();
                    var плееры = ArchiveExportTests.Поле<PlayerEventListener>(форма, "players");
                    int сервера = 0, хранилища = 0;
                    плееры.OnImageOutputCallback += (decoder, client) =>
                    {
                        if (Equals(client.Host, адрес)) System.Threading.Interlocked.Increment(ref сервера);
                        else if (Equals(client.Host, камера.Host)) System.Threading.Interlocked.Increment(ref хранилища);
                    };
                    var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                    // a new archive view with the camera alone, played from the time by ►
                    void Играть(IВидеовход вВиде, DateTime время, bool дважды = false)
                    {
                        ВидСКамерой(форма, вВиде, дважды);
                        плеер.установитьДату(время);
                        плеер.PerformButtonPlayClick();
                    }

                    // the storage's view played and stopped
                    Играть(камера, начало);
                    Assert.True(ЖдатьПока(() => хранилища > 10, 10000), "the storage's camera was not played");
                    плеер.PerformButtonPlayClick();

                    // the server's view plays at 1 s/s from the time set, on its day; ■ stops the server's frames
                    var время = начало.AddMinutes(20);
                    Играть(Готовый(форма, адрес).Видеоустройства[1], время);
                    ЖдатьПока(() => false, 3000);
                    Assert.InRange(Utils.TimeConverter.timeIndex2time(плееры.PlayTime), время.AddSeconds(1), время.AddSeconds(5));
                    Assert.Equal(время.Date, плеер.Календарь.Дата);
                    плеер.PerformButtonPlayClick();
                    ЖдатьПока(() => false, 2500);
                    int было = сервера;
                    ЖдатьПока(() => false, 2000);
                    Assert.Equal(было, сервера);

                    // the storage's view again, opened twice
                    было = хранилища;
                    Играть(камера, начало, true);
                    Assert.True(ЖдатьПока(() => хранилища > было + 10, 10000), "the storage's camera was not played again");
                });
            });
        }
    }
}
