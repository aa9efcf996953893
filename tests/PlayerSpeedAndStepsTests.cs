using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Domination.Net;
using packetParser;
using vi;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The archive player's speed ("x"), second steps (« » by "сек") and frame steps (‹ ›) on a server's camera and
    /// on a storage's camera alike (the video server stand-in sent its record in real time and took ±2 for a run at four
    /// times; the storage engine stand-in ignored its stop and skipped "сек" before every frame; the players' list put a
    /// server's frames out unpaced and dropped those that came while it held one; a step pressed while playing was dropped).
    /// </summary>
    [Collection("packetConsts")]
    public class PlayerSpeedAndStepsTests
    {
        /// <summary>The job on the stand-in's camera 1 in an archive view, then on a storage's camera (a minute of its own from
        /// the start, or the minutes given) in a view of its own, each rewound to its time: the panel, the players' list, the count of that camera's
        /// frames put out with the time of the last one (ms), and the time set.</summary>
        internal static void НаОбеихКамерах(Action<ПанельПроигрывателя, PlayerEventListener, Func<(int кадров, long мс)>, DateTime> работа, int минут = 1) =>
            ВПапкеВЗаписанномЧасе("steps-storage", (папка, начало) => СоСтендом("secret", (форма, адрес, стенд) =>
            {
                САрхивнымВидом(форма, адрес, 1);
                var хранилища = ServerAndStoragePlayTests.СХранилищем(форма, папка, начало, минут).Видеоустройства.Cast<IВидеовход>().Single();
                var плееры = ArchiveExportTests.Поле<PlayerEventListener>(форма, "players");
                var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                Host источник = адрес;
                var вывод = (кадров: 0, мс: 0L);
                var замок = new object();
                // read before the form's handler: once the cells have drawn the frame, its decoder takes the frame's holder for the next
                var формы = (Action<Decoders.IDecoder, Connections.IStreamClient>)typeof(Clients.TPlayerList).GetField("OnImageOutputCallback",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(плееры);
                плееры.OnImageOutputCallback -= формы;
                плееры.OnImageOutputCallback += (decoder, client) =>
                {
                    var заголовок = client.OutBuffer_ImageHeaderCopy;
                    if (Equals(client.Host, источник) && client.OutBuffer_PacketType.IsVideo())
                        lock (замок) вывод = (вывод.кадров + 1, заголовок.time * 1000L + заголовок.speed * 40);
                };
                плееры.OnImageOutputCallback += формы;
                foreach (var время in new[] { начало.AddMinutes(20), начало })
                {
                    if (время == начало)
                    {
                        источник = хранилища.Host;
                        ArchiveViewAfterStorageTests.ВидСКамерой(форма, хранилища);
                    }
                    плеер.установитьДату(время);
                    ЖдатьПока(() => false, 2500); // (after a step the list flushes first)
                    работа(плеер, плееры, () => { lock (замок) return вывод; }, время);
                }
            }));

        internal static void Секунд(ПанельПроигрывателя плеер, int секунд) => Все(плеер).OfType<NumericUpDown>().Single(n => n.Maximum == 3600).Value = секунд;

        /// <summary>Waits until nothing more comes for 1.5 s (false if frames still come after 15 s).</summary>
        internal static bool Стоит(Func<(int кадров, long мс)> вывод)
        {
            var было = вывод();
            var часы = System.Diagnostics.Stopwatch.StartNew();
            return ЖдатьПока(() => { if (было != вывод()) { было = вывод(); часы.Restart(); } return часы.ElapsedMilliseconds >= 1500; });
        }

        [Fact]
        public void StepsMoveOnceAndHoldAlsoWhenPressedWhilePlaying()
        {
            НаОбеихКамерах((плеер, плееры, вывод, время) =>
            {
                long с = Utils.TimeConverter.time2timeIndex(время) * 1000L;
                Секунд(плеер, 10);
                foreach (var (шаг, мс) in new (Action, long)[] { (плеер.PerformButtonSecForwardClick, 10000), (плеер.PerformButtonSecBackClick, 0),
                    (плеер.PerformButtonFrameForwardClick, 200), (плеер.PerformButtonFrameBackClick, 0) })
                {
                    шаг();
                    Assert.True(ЖдатьПока(() => вывод().мс == с + мс, 5000) && Стоит(вывод) && вывод().мс == с + мс, "a step to " + мс + " ms went to " + (вывод().мс - с));
                }

                // » while playing (by seconds of 1): the play stops, with a step on, and holds there (from the time shown:
                // SecondsStepTests)
                Секунд(плеер, 1);
                плеер.PerformButtonPlayClick();
                Assert.True(ЖдатьПока(() => вывод().мс >= с + 3000, 10000), "it did not play: " + (вывод().мс - с));
                long по = вывод().мс;
                плеер.PerformButtonSecForwardClick();
                Assert.False(плеер.IsPlaying);
                Assert.True(Стоит(вывод) && вывод().мс >= по + 1000, "» at " + (по - с) + " ms of play went to " + (вывод().мс - с));
            });
        }

        [Fact]
        public void PlayGoesAtTheSpeedSetAndWithSecondsSetFromMomentToMoment()
        {
            НаОбеихКамерах((плеер, плееры, вывод, время) =>
            {
                // ► for 5 s at that speed (after a second's start), then ■; the frames' times put out meanwhile
                List<long> Играть(int скорость, out long секунд)
                {
                    плеер.СкоростьПроигрывателя = скорость;
                    плеер.PerformButtonPlayClick();
                    ЖдатьПока(() => false, 1000);
                    var времена = new List<long>();
                    uint было = плееры.PlayTime;
                    ЖдатьПока(() => { if (времена.LastOrDefault() != вывод().мс) времена.Add(вывод().мс); return false; }, 5000);
                    секунд = плееры.PlayTime - было;
                    плеер.PerformButtonPlayClick();
                    ЖдатьПока(() => false, 2500); // the stop's flush
                    return времена;
                }
                Играть(1, out long прошло); // (the panel's at first)
                Assert.InRange(прошло, 3, 7);
                Играть(4, out прошло);
                Assert.InRange(прошло, 12, 24);

                // "сек" 2: the play goes from moment to moment 2 s on (one frame each), at the list's pace (1 s/s)
                Секунд(плеер, 2);
                var времена = Играть(1, out прошло);
                Assert.InRange(прошло, 3, 7);
                Assert.True(времена.Count >= 3 && времена.Zip(времена.Skip(1), (a, b) => b - a).All(d => d == 2000), "frames at " + string.Join(" ", времена.Select(t => t % 100000)));
            });
        }
    }
}
