using System;
using System.Linq;
using Domination.Net;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>An archive view saved as the last one, opened at the next start before its server is ready, shows the server's records.</summary>
    [Collection("packetConsts")]
    public class LastArchiveViewTests
    {
        [Fact]
        public void AnArchiveViewOpenedAtTheNextStartShowsItsRecordsOnceItsServerIsReady()
        {
            ВидПоследнимПриВыходе((форма, адрес, имя) =>
            {
                форма.рабочийПроект.SetCell(имя, new CellType(0, адрес, 0, 0, false));
                форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, false));
            }, (форма, адрес, стенд) =>
            {
                Готовый(форма, адрес);
                ПоказанДень(форма, стенд.КонецАрхива.AddHours(-1).Date);
            });
        }

        /// <summary>The stand-in up over two starts of the client: the first keeps the stand-in's server and an archive view of two
        /// cells (set by the first job) as the last active view in the profile, as the exit saves it; the second start, whose login
        /// opens that view before its sources are ready, runs the second job. The view and the hosts of its cells leave the profile after.</summary>
        internal static void ВидПоследнимПриВыходе(Action<КлиентскаяФорма, IPAddress, string> ячейки, Action<КлиентскаяФорма, IPAddress, VideoServer.Сервер> работа)
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            var имя = "last-view-" + Guid.NewGuid().ToString("N");
            try
            {
                СФормой(форма =>
                {
                    форма.рабочийПроект.SetServer(new ServerAttributes(адрес, true, PathString.Empty, false));
                    форма.рабочийПроект.SetView(new ВидType(GridType.Simple, имя, false, 1, 2));
                    ячейки(форма, адрес, имя);
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя); // the last active view, saved at the exit
                });
                СФормой(форма => // the next start: the view opens at login, before its server is ready
                {
                    try
                    {
                        работа(форма, адрес, стенд);
                    }
                    finally
                    {
                        foreach (var host in форма.рабочийПроект.GetViewAttributes(имя).Cells.Select(c => c.host).Append(адрес).Distinct().ToList())
                            форма.рабочийПроект.RemoveServer(host);
                        форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                    }
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }

        /// <summary>The player's calendar and the timeline come to the day, one of the days with records.</summary>
        internal static void ПоказанДень(КлиентскаяФорма форма, DateTime день)
        {
            var календарь = Все(форма).OfType<ПанельПроигрывателя>().Single().Календарь;
            var ползунок = Все(форма).OfType<ВидеоКлиент.utils.Ползунок>().Single();
            Assert.True(ЖдатьПока(() => календарь.ПравильныеДни.Contains(день) && календарь.Дата == день && ползунок.Дата == день),
                $"the records are not shown: days {string.Join(",", календарь.ПравильныеДни)}, calendar {календарь.Дата}, timeline {ползунок.Дата}");
        }
    }
}
