using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Decoders;
using DirectSound;
using Domination.VideoOutput;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;

namespace Tests
{
    /// <summary>
    /// Archive sound: the client started as its program starts it, an archive view with the stand-in's camera, the
    /// recorded sound of its microphone chosen from the archive tree's menu and played from a recorded moment: the
    /// played sound reaches SoundHelpers' sound output (sound.Sound's device buffer) as PCM.
    /// </summary>
    [Collection("packetConsts")]
    public class ArchiveSoundTests
    {
        [Fact]
        public void AnArchiveViewPlaysTheRecordedSoundChosenInItsMenuThroughTheSoundOutput()
        {
            ClientStartTests.СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(GridType.RowsByColumns, "Архив", false, 1, 1));
                форма.ДиспетчерСерверов.подключить(адрес); // (connected before the camera is put in: a server ready at once would fill the only cell)
                var сервер = ClientStartTests.Готовый(форма, адрес);
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                var звук = (ЗвукВПлеере)сервер.Аудиоустройства.OfType<IАудиоустройство>().First().ОбъектВПлеере;
                var команда = звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Всё");
                команда.handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                Assert.Same(звук, сервер.СистемныеОбъекты.SoundManager.ЗвукВВиде);

                var сейчас = DateTime.Now;
                var начало = new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 0, 0).AddHours(-1); // the stand-in's recorded hour
                var панель = ClientStartTests.Все(форма).OfType<ПанельПроигрывателя>().Single();
                Assert.True(ClientStartTests.ЖдатьПока(() => сервер.Плеер is Clients.IPlayer п && п.ReadyToPlay), "the player did not get its records");
                панель.установитьДату(начало.AddMinutes(30));
                панель.PerformButtonPlayClick();

                DirectSoundBuffer устройство = null;
                Assert.True(ClientStartTests.ЖдатьПока(() => (устройство = SoundTests.Устройство(сервер)) != null && устройство.Written >= 3200),
                    "no archive sound reached the sound output");
                // the first 200 ms the output got are one recorded step of the played half hour on (u-law decoded), where the
                // output wrote them (a step that comes before the one written was played out drops it: the output does not lag)
                var записано = устройство.Memory.Take((int)Math.Min(устройство.Written, устройство.Memory.Length)).ToArray();
                long первый = 30 * 60 * VideoServer.Картинка.ЧастотаЗвука;
                Assert.Contains(Enumerable.Range(0, 50), шаг =>
                {
                    var pcm = new MemoryStream();
                    new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null)
                        .decode(new MemoryStream(VideoServer.Картинка.Звук(первый + шаг * 1600, 1600)), pcm);
                    return Enumerable.Range(0, (записано.Length - 3200) / 2 + 1).Any(i => pcm.ToArray().SequenceEqual(записано.Skip(2 * i).Take(3200)));
                });
            });
        }
    }
}
