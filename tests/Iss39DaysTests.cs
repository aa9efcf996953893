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
    /// <summary>Issue 39: an archive view saved as the last one, opened at the next start before its server is ready, shows the server's records.</summary>
    [Collection("packetConsts")]
    public class Iss39DaysTests
    {
        [Fact]
        public void AnArchiveViewOpenedAtTheNextStartShowsItsRecordsOnceItsServerIsReady()
        {
            var стенд = new VideoServer.Сервер(System.Net.IPAddress.Loopback, 0, 0, "admin", "secret", 1);
            стенд.Запустить();
            var адрес = new IPAddress(System.Net.IPAddress.Loopback, стенд.Порт);
            var имя = "iss39days-" + Guid.NewGuid().ToString("N");
            try
            {
                СФормой(форма =>
                {
                    форма.рабочийПроект.SetServer(new ServerAttributes(адрес, true, PathString.Empty, false));
                    форма.рабочийПроект.SetView(new ВидType(GridType.Simple, имя, false, 1, 2));
                    форма.рабочийПроект.SetCell(имя, new CellType(0, адрес, 0, 0, false));
                    форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, false));
                    ((IМенеджерВидов)форма).сменаВидаНезакрываяДиалоги(имя); // the last active view, saved at the exit
                });
                СФормой(форма => // the next start: the view opens at login, before its server is ready
                {
                    try
                    {
                        Готовый(форма, адрес);
                        var день = стенд.КонецАрхива.AddHours(-1).Date;
                        var календарь = Все(форма).OfType<ПанельПроигрывателя>().Single().Календарь;
                        var ползунок = Все(форма).OfType<ВидеоКлиент.utils.Ползунок>().Single();
                        Assert.True(ЖдатьПока(() => календарь.ПравильныеДни.Contains(день) && календарь.Дата == день && ползунок.Дата == день),
                            $"the records are not shown: days {string.Join(",", календарь.ПравильныеДни)}, calendar {календарь.Дата}, timeline {ползунок.Дата}");
                    }
                    finally
                    {
                        форма.рабочийПроект.RemoveView(имя, форма.рабочийПроект.ИндексКнопкиПереключенияВидов);
                        форма.рабочийПроект.RemoveServer(адрес);
                    }
                });
            }
            finally
            {
                стенд.Остановить();
            }
        }
    }
}
