using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Clients;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils;
using static Tests.ClientStartTests;
using static Tests.ArchiveExportTests;

namespace Tests
{
    /// <summary>
    /// An archive view with a server's camera and a folder storage's camera plays both by the timeline at
    /// the records' pace (the storage's frames waiting for the players' list held the decode threads: the server's
    /// frames stalled and the client ended with a lock timeout in the decode list).
    /// </summary>
    [Collection("packetConsts")]
    public class ServerAndStoragePlayTests
    {
        /// <summary>A minute (or the minutes given) from the start of the storage's camera 1 at 5 frames a second, written into the folder as the export's
        /// writer writes it (the packet header sizes came with the server's login), the folder attached as the button "L" attaches
        /// it; the storage, open with its camera.</summary>
        internal static Хранилище СХранилищем(КлиентскаяФорма форма, string папка, DateTime начало, int минут = 1)
        {
            var писатель = new StorageWriter(new PathString(папка), форма, 5);
            uint t0 = (uint)Utils.TimeConverter.time2timeIndex(начало);
            for (uint i = 0; i < 300 * минут; i++)
            {
                var кадр = RuntimeStorageTests.frame(1, t0 + i / 5, VideoServer.Картинка.Кадр(1, i, начало.AddMilliseconds(i * 200), true));
                кадр.pimageheader[6] = (byte)(i % 5 * 5); // its milliseconds in steps of 40
                Assert.True(писатель.Write(кадр));
            }
            писатель.Destroy();
            var описание = new StorageRecInfo(new PathString(папка)) { Начало = начало, Конец = начало.AddMinutes(минут) };
            описание.добавитьКамеру(1);
            описание.сохранить(new PathString(папка));
            форма.ДиспетчерХранилищ.подключитьХранилище(new PathString(папка));
            var хранилище = форма.ДиспетчерХранилищ.Найти(new PathString(папка));
            Assert.True(ЖдатьПока(() => хранилище?.Готов == true, 10000), "the storage did not open");
            Assert.True(ЖдатьПока(() => хранилище.Видеоустройства.Count() == 1), "the storage's camera did not come");
            return хранилище;
        }

        [Fact]
        public void AServersCameraAndAStoragesCameraPlayTogetherAtTheRecordsPaceAndStopTogether()
        {
            ВПапкеВЗаписанномЧасе("server-and-storage", (папка, начало) =>
            {
                СоСтендом("secret", (форма, адрес, стенд) =>
                {
                    САрхивнымВидом(форма, адрес, 1);
                    var хранилище = СХранилищем(форма, папка, начало);
                    var камера = хранилище.Видеоустройства.Cast<IВидеовход>().Single();
                    Assert.Equal(ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер));
                    Assert.True(ЖдатьПока(() => хранилище.Плеер.DaysList.Count > 0), "the storage's player got no days");

                    // the frames the players' list puts out to the cells, per camera
                    var списокПлееров = Поле<PlayerEventListener>(форма, "players");
                    int сервера = 0, хранилища = 0;
                    списокПлееров.OnImageOutputCallback += (decoder, client) =>
                    {
                        if (Equals(client.Host, адрес)) System.Threading.Interlocked.Increment(ref сервера);
                        else if (Equals(client.Host, хранилище.Host)) System.Threading.Interlocked.Increment(ref хранилища);
                    };
                    var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                    плеер.установитьДату(начало);
                    плеер.PerformButtonPlayClick();
                    Assert.True(ЖдатьПока(() => хранилища > 0 && сервера > 0, 10000), "the cameras were not played: " + сервера + " and " + хранилища + " frames");

                    // 30 s of play: the timeline goes on at 1 s/s, each camera's frames keep coming (5 a second are sent; a CI run counted 63 of the server's in 30 s, 15 without the mend)
                    var часы = System.Diagnostics.Stopwatch.StartNew();
                    uint с = списокПлееров.PlayTime;
                    int сервераС = сервера, хранилищаС = хранилища;
                    var время = new List<uint>();
                    ЖдатьПока(() => { if (время.Count < часы.ElapsedMilliseconds / 1000) время.Add(списокПлееров.PlayTime); return false; }, 30000);
                    string итог = "timeline " + string.Join(" ", время.Select(t => (int)(t - с))) + "; frames " + (сервера - сервераС) + " and " + (хранилища - хранилищаС);
                    Assert.True(время.Zip(время.Skip(1), (a, b) => b >= a).All(x => x) && время.Last() - с >= 20 && время.Last() - с <= 35, итог);
                    Assert.True(сервера - сервераС >= 30 && хранилища - хранилищаС >= 30, итог);

                    // ■ stops both
                    плеер.PerformButtonPlayClick();
                    ЖдатьПока(() => false, 1500);
                    сервераС = сервера; хранилищаС = хранилища;
                    ЖдатьПока(() => false, 2000);
                    Assert.True(сервера == сервераС && хранилища == хранилищаС, "frames after ■: " + (сервера - сервераС) + " and " + (хранилища - хранилищаС));
                });
            });
        }
    }
}
