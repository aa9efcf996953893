using System;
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
    /// An archive view with a folder storage's camera, alone or beside the server's camera, the last view at the exit,
    /// shows the storage's day at the next login and plays from a time clicked on the timeline at 1 s/s (the login opened the view
    /// while the storage was still being read, and nothing put its camera into the cell once it was ready, as a server's is).
    /// A camera that comes into the view while it plays (read late, or put in) plays with the others (its player joined stopped,
    /// and the list held the others' frames for it).
    /// </summary>
    [Collection("packetConsts")]
    public class StorageArchiveViewTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AStoragesArchiveViewActiveAtTheExitShowsItsDayAndPlaysAtTheNextLogin(bool сКамеройСервера)
        {
            ВПапкеВЗаписанномЧасе("storage-view", (папка, начало) =>
            {
                var хранилище = new PathString(папка);
                LastArchiveViewTests.ВидПоследнимПриВыходе((форма, адрес, имя) =>
                {
                    var камера = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало).Видеоустройства.Cast<IВидеовход>().Single();
                    форма.рабочийПроект.SetServer(new ServerAttributes(хранилище, true, PathString.Empty, false)); // as "L" keeps it
                    форма.рабочийПроект.SetCell(имя, new CellType(0, хранилище, камера.ПорядковыйНомер, 0, false));
                    if (сКамеройСервера)
                        форма.рабочийПроект.SetCell(имя, new CellType(1, адрес, 1, 0, false));
                }, (форма, адрес, стенд) =>
                {
                    LastArchiveViewTests.ПоказанДень(форма, начало.Date);
                    Играют(форма, панель =>
                    {
                        Все(форма).OfType<ВидеоКлиент.utils.Ползунок>().Single().промотатьНаВремя(начало.AddSeconds(10).TimeOfDay); // a click inside the record
                        панель.PerformButtonPlayClick(); // ►
                    }, сКамеройСервера ? new Host[] { хранилище, адрес } : new Host[] { хранилище });
                });
            });
        }

        [Fact]
        public void AStoragesCameraPutIntoAPlayingArchiveViewPlaysWithTheServersCamera()
        {
            ВПапкеВЗаписанномЧасе("storage-view-join", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                САрхивнымВидом(форма, адрес, 1);
                Играют(форма, панель =>
                {
                    панель.установитьДату(начало.AddSeconds(10));
                    панель.PerformButtonPlayClick(); // ►
                    var камера = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало).Видеоустройства.Cast<IВидеовход>().Single();
                    Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(камера.Host, камера.ПорядковыйНомер)); // while the view plays
                }, new PathString(папка), адрес);
            }));
        }

        /// <summary>After the job on the player's panel (a time set, ►) the players' list puts out more than ten frames of each host
        /// in 10 s, and its time goes on at 1 s a second.</summary>
        static void Играют(КлиентскаяФорма форма, Action<ПанельПроигрывателя> работа, params Host[] хосты)
        {
            var плееры = ArchiveExportTests.Поле<PlayerEventListener>(форма, "players");
            var кадров = new int[хосты.Length];
            плееры.OnImageOutputCallback += (decoder, client) =>
            {
                int i = Array.IndexOf(хосты, client.Host);
                if (i >= 0) System.Threading.Interlocked.Increment(ref кадров[i]);
            };
            работа(Все(форма).OfType<ПанельПроигрывателя>().Single());
            Assert.True(ЖдатьПока(() => кадров.All(к => к > 10), 10000), "not played: frames " + string.Join(", ", хосты.Select((х, i) => кадров[i] + " of " + х)));
            var было = плееры.PlayTime;
            ЖдатьПока(() => false, 5000);
            Assert.InRange(плееры.PlayTime, было + 3, было + 7); // 1 s a second
        }
    }
}
