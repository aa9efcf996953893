using System.Linq;
using Domination.Net;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// Issue 53: an archive view with a folder storage's camera, alone or beside the server's camera, the last view at the exit,
    /// shows the storage's day at the next login and plays from a time clicked on the timeline at 1 s/s (the login opened the view
    /// while the storage was still being read, and nothing put its camera into the cell once it was ready, as a server's is).
    /// </summary>
    [Collection("packetConsts")]
    public class Iss53Tests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AStoragesArchiveViewActiveAtTheExitShowsItsDayAndPlaysAtTheNextLogin(bool сКамеройСервера)
        {
            ВПапкеВЗаписанномЧасе("iss53", (папка, начало) =>
            {
                var хранилище = new PathString(папка);
                Iss39DaysTests.ВидПоследнимПриВыходе((форма, адрес, имя) =>
                {
                    var камера = Iss37Tests.СХранилищем(форма, папка, начало).Видеоустройства.Cast<IВидеовход>().Single();
                    форма.рабочийПроект.SetServer(new ServerAttributes(хранилище, true, PathString.Empty, false)); // as "L" keeps it
                    форма.рабочийПроект.SetCell(имя, new CellType(0, хранилище, камера.ПорядковыйНомер, 0, false));
                    if (сКамеройСервера)
                        форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, false));
                }, (форма, адрес, стенд) =>
                {
                    Iss39DaysTests.ПоказанДень(форма, начало.Date);
                    var плееры = Iss31ExportTests.Поле<PlayerEventListener>(форма, "players");
                    int хранилища = 0, сервера = 0;
                    плееры.OnImageOutputCallback += (decoder, client) =>
                    {
                        if (Equals(client.Host, хранилище)) System.Threading.Interlocked.Increment(ref хранилища);
                        else if (Equals(client.Host, адрес)) System.Threading.Interlocked.Increment(ref сервера);
                    };
                    Все(форма).OfType<ВидеоКлиент.utils.Ползунок>().Single().промотатьНаВремя(начало.AddSeconds(10).TimeOfDay); // a click inside the record
                    Все(форма).OfType<ПанельПроигрывателя>().Single().PerformButtonPlayClick(); // ►
                    Assert.True(ЖдатьПока(() => хранилища > 10 && (!сКамеройСервера || сервера > 10), 10000), $"not played: {хранилища} frames of the storage, {сервера} of the server");
                    var было = плееры.PlayTime;
                    ЖдатьПока(() => false, 5000);
                    Assert.InRange(плееры.PlayTime, было + 3, было + 7); // 1 s a second
                });
            });
        }
    }
}
