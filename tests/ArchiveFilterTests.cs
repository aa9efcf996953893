using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// The archive tree's camera menu: the client started as its program starts it, an archive view with the stand-in's
    /// camera 0; "Движение" chosen in the tree for its camera 1 reaches the stand-in's player as its filter. And an
    /// autoplaying archive view plays on into the files the server records.
    /// </summary>
    [Collection("packetConsts")]
    public class ArchiveFilterTests
    {
        [Fact]
        public void AFilterChosenInTheArchiveTreeReachesTheServersPlayer()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = ClientStartTests.Готовый(форма, адрес);
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "Архив", false, 1, 1));
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                Assert.True(ClientStartTests.ЖдатьПока(() => стенд.КамерыАрхива() == 1u), "the cell's camera did not reach the server's player");

                var камера = (ВидеоВПлеере)сервер.Видеоустройства[1].ОбъектВПлеере;
                var команда = камера.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Движение");
                команда.handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { камера }), new CancelEventArgs());

                Assert.True(ClientStartTests.ЖдатьПока(() => стенд.КамерыАрхива() == 3u), "the chosen camera did not reach the server's player");
                Assert.Equal(2u, ((Clients.IPlayer)сервер.Плеер).filter.motionmask); // its records with motion only
            });
        }

        /// <summary>An autoplaying archive view played to the end of the record (the server stops its player there): the
        /// server records a new file ("signal addfile"), the view plays on into it.</summary>
        [Fact]
        public void AnAutoplayingArchiveViewPlaysOnIntoTheFileTheServerRecords()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = ClientStartTests.Готовый(форма, адрес);
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "", false, 1, 1) { Autoplay = true });
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 1));
                var панель = ClientStartTests.Все(форма).OfType<ПанельПроигрывателя>().Single();
                var плеер = ((Плеер)сервер.Плеер).TClient;
                Assert.True(ClientStartTests.ЖдатьПока(() => панель.IsPlaying && плеер.LastFrameTime > 0), "the autoplaying view played no record");
                var конец = стенд.КонецАрхива;
                long конецМс = Utils.TimeConverter.time2timeIndex(конец) * 1000L;
                панель.установитьДату(конец.AddSeconds(-1));
                // its last frame read and the player stopped: the server's end of the record
                Assert.True(ClientStartTests.ЖдатьПока(() => плеер.LastFrameTime >= конецМс - 200 && ((Clients.IPlayer)плеер).Direction == 0),
                    "the player did not stop at the end of the record");
                // the view played to it (the frames the player had taken before the seek are put out after it)
                ClientStartTests.ЖдатьПока(() => false, 2000);
                Assert.True(ClientStartTests.ЖдатьПока(() => ArchiveExportTests.Поле<PlayerEventListener>(форма, "players").PlayTime >= конецМс / 1000 - 1),
                    "the view's time did not come to the end of the record");

                стенд.Записать(5);

                Assert.True(ClientStartTests.ЖдатьПока(() => плеер.LastFrameTime >= конецМс), "the view did not play the new file");
            });
        }
    }
}
