using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Decoders;
using DirectSound;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// A PRO camera's sound (the stand-in's PRO mode sends it as ptPROAudioFrame, G.711 u-law) decoded by the play
    /// library's audio port into the client's PRO sound buffer (16-bit PCM at 16 kHz): live to the sound output, in an archive
    /// view, and into WAV exports of two intervals (each file its interval's length of the tone at the rate its header gives).
    /// </summary>
    [Collection("packetConsts")]
    public class ProCameraSoundTests
    {
        /// <summary>The frequency of the 16-bit PCM's tone (samples a second given): the mean distance of its rising zero
        /// crossings, the stand-in's silent seconds left out.</summary>
        static double Частота(byte[] pcm, int вСекунду)
        {
            var отсчёты = Enumerable.Range(0, pcm.Length / 2).Select(i => BitConverter.ToInt16(pcm, 2 * i)).ToArray();
            var переходы = Enumerable.Range(1, отсчёты.Length - 1).Where(i => отсчёты[i - 1] < 0 && отсчёты[i] >= 0).ToList();
            var периоды = переходы.Zip(переходы.Skip(1), (a, b) => b - a).Where(п => п < вСекунду / 100).ToList();
            Assert.True(периоды.Count > 10, "no tone");
            return вСекунду / периоды.Average();
        }

        /// <summary>The stand-in's recorded tone from a sample within ten seconds of the one given (u-law decoded, as ArchiveSoundTests
        /// reads it) is the 16 kHz sound given, every other sample: the sound went on without a gap or a jump.</summary>
        static void ТонОт(long отсчёт, byte[] звук)
        {
            var pcm = new MemoryStream();
            new G711_G72x_Decoder(G711_G72x_Decoder.BitStream._64kbps, null).decode(new MemoryStream(VideoServer.Картинка.Звук(отсчёт, 80000 + звук.Length / 4)), pcm);
            var тон = pcm.ToArray();
            var через1 = Enumerable.Range(0, звук.Length / 4).SelectMany(i => new[] { звук[4 * i], звук[4 * i + 1] }).ToArray();
            Assert.Contains(Enumerable.Range(0, 250), блок => тон.Skip(блок * 640).Take(через1.Length).SequenceEqual(через1));
        }

        /// <summary>The sound the output's device got in three seconds, read from its ring as it is written (on a thread of its
        /// own: this thread's messages may take longer than the ring holds).</summary>
        static byte[] Выход(Сервер сервер)
        {
            DirectSoundBuffer устройство = null;
            Assert.True(ЖдатьПока(() => (устройство = SoundTests.Устройство(сервер)) != null && устройство.Written >= 3 * 1280),
                "no decoded sound reached the sound output");
            var звук = new List<byte>();
            long прочтено = устройство.Written;
            var часы = System.Diagnostics.Stopwatch.StartNew();
            var чтение = new System.Threading.Thread(() =>
            {
                while (часы.ElapsedMilliseconds < 3000)
                {
                    for (long записано = устройство.Written; прочтено < записано; прочтено++)
                        звук.Add(устройство.Memory[прочтено % устройство.Size]);
                    System.Threading.Thread.Sleep(5);
                }
            });
            чтение.Start();
            ЖдатьПока(() => !чтение.IsAlive);
            return звук.ToArray();
        }

        [Fact]
        public void APROCamerasLiveSoundReachesTheSoundOutputAsItsTone()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IViewManager)форма).добавитьКамеруВВид(адрес, 0, null, true, null);
                ЖивойЗвукВВиде(Готовый(форма, адрес));
            }, pro: true);
        }

        /// <summary>The microphone's "Добавить звук в вид": three seconds of 16 kHz 16-bit sound on the output, the tone the stand-in
        /// sends from its first sample on.</summary>
        static void ЖивойЗвукВВиде(Сервер сервер)
        {
            var звук = сервер.Аудиоустройства.OfType<IАудиоустройство>().First();
            звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Добавить звук в вид")
                .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
            var pcm = Выход(сервер);
            Assert.InRange(pcm.Length, 2 * 3 * 16000 * 8 / 10, 2 * 3 * 16000 * 12 / 10);
            ТонОт(0, pcm);
        }

        /// <summary>An archive view of the stand-in's PRO camera with its microphone's sound on ("Всё", before the camera is put into
        /// the view or after it), played from the recorded hour's half hour: the sound the output got in three seconds, which is
        /// three seconds of the record's sound from that time on (played at its pace); what the output's device is then; then what
        /// follows in the same client.</summary>
        static DirectSoundBuffer АрхивСоЗвуком(bool звукДоКамеры, Action<КлиентскаяФорма> доВоспроизведения = null,
            Action<КлиентскаяФорма, Domination.Net.IPAddress, Сервер, ПанельПроигрывателя> потом = null)
        {
            DirectSoundBuffer устройство = null;
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(Domination.VideoOutput.GridType.RowsByColumns, "Архив", false, 1, 1));
                форма.ДиспетчерСерверов.подключить(адрес);
                var сервер = Готовый(форма, адрес);
                var звук = (ЗвукВПлеере)сервер.Аудиоустройства.OfType<IАудиоустройство>().First().ОбъектВПлеере;
                Action всё = () => звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Всё")
                    .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
                if (звукДоКамеры)
                    всё();
                Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
                if (!звукДоКамеры)
                    всё();
                доВоспроизведения?.Invoke(форма);
                var сейчас = DateTime.Now;
                var панель = Все(форма).OfType<ПанельПроигрывателя>().Single();
                Assert.True(ЖдатьПока(() => сервер.Плеер is Clients.IPlayer п && п.ReadyToPlay), "the player did not get its records");
                панель.установитьДату(new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 30, 0).AddHours(-1));
                панель.PerformButtonPlayClick();
                var pcm = Выход(сервер);
                Assert.InRange(pcm.Length, 2 * 3 * 16000 * 8 / 10, 2 * 3 * 16000 * 12 / 10);
                ТонОт(30 * 60 * VideoServer.Картинка.ЧастотаЗвука, pcm);
                устройство = SoundTests.Устройство(сервер);
                потом?.Invoke(форма, адрес, сервер, панель);
            }, pro: true);
            return устройство;
        }

        [Fact]
        public void AnArchiveViewPlaysAPROCamerasSound() => АрхивСоЗвуком(false);

        /// <summary>The sound chosen before the camera is put into the view (the server's player is made then) plays too.</summary>
        [Fact]
        public void AnArchiveViewPlaysTheSoundChosenBeforeItsCamera() => АрхивСоЗвуком(true);

        /// <summary>The toolbar's sound button pressed before the first sound (the output is then made anew for its segments)
        /// keeps it silent.</summary>
        [Fact]
        public void TheSoundMutedBeforePlayStaysSilent() => Assert.Equal(-10000, АрхивСоЗвуком(false,
            форма => MainFormControlsTests.Нажать(MainFormControlsTests.Поле<System.Windows.Forms.ToolBarButton>(форма, "toolBarButton_Sound"))).Volume);

        /// <summary>After the archive view's sound has played (► then ■), a live view of the camera with its microphone's sound
        /// gets the live tone on the output.</summary>
        [Fact]
        public void ALiveViewAfterAnArchiveViewsSoundPlaysTheLiveSound() => АрхивСоЗвуком(false, потом: (форма, адрес, сервер, панель) =>
        {
            панель.PerformButtonPlayClick();
            ((IМенеджерВидов)форма).открытьВиртуальныйВид(new ВидType(Domination.VideoOutput.GridType.RowsByColumns, "Живой", true, 1, 1));
            Assert.Equal(packetParser.ErrorCodes.Success, ((IViewManager)форма).добавитьКамеруВВид(адрес, 0));
            ЖивойЗвукВВиде(сервер);
        });

        /// <summary>The export panel of an archive view of camera 1 with the microphone's recorded sound chosen ("Всё").</summary>
        internal static ПанельЭкспорта ПанельВидаСоЗвуком(КлиентскаяФорма форма, Domination.Net.IPAddress адрес)
        {
            var экспорт = ExportPanelTests.ПанельВида(форма, адрес, 0);
            var звук = (ЗвукВПлеере)Готовый(форма, адрес).Аудиоустройства.OfType<IАудиоустройство>().First().ОбъектВПлеере;
            звук.ПолучитьКомандыДляКонтекстногоМеню().Single(к => к.название == "Всё")
                .handler(new ReadOnlyCollection<IОбъектВДереве>(new IОбъектВДереве[] { звук }), new CancelEventArgs());
            return экспорт;
        }

        [Fact]
        public void TwoWavExportsOfAPROCamerasSoundHoldTheirIntervalsOfTheTone()
        {
            ВПапкеВЗаписанномЧасе("wav-export", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                var экспорт = ПанельВидаСоЗвуком(форма, адрес);
                foreach (var (с, секунд) in new[] { (начало, 6), (начало.AddMinutes(30), 10) })
                {
                    ЖдатьПока(() => false, 3000); // (the player's flush after the export before)
                    var файл = Path.Combine(папка, с.ToString("HHmmss") + ".wav");
                    ExportPanelTests.Экспортировать(экспорт, 2, с, с.AddSeconds(секунд),
                        () => ArchiveExportTests.Поле<System.Windows.Forms.TextBox>(экспорт, "textBox_File_WAV").Text = файл, 60000);
                    var wav = File.ReadAllBytes(файл);
                    int вСекунду = BitConverter.ToInt32(wav, 24);
                    Assert.Equal(16000, вСекунду);
                    Assert.InRange(BitConverter.ToInt32(wav, 40), 2 * вСекунду * (секунд - 1), 2 * вСекунду * (секунд + 2));
                    Assert.InRange(Частота(wav.Skip(44).ToArray(), вСекунду), 430, 450);
                }
            }, pro: true));
        }
    }
}
