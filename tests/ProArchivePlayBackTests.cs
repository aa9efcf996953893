using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Tests.ClientStartTests;
using static Tests.DayChangeAndPlayBackTests;

namespace Tests
{
    /// <summary>
    /// A PRO camera's archive (H.264 frames; reverse play gets one I frame a second). ◄ goes back second by second
    /// to the record's start, the server held back by the player's acknowledgements while its frames wait to be shown, and
    /// the panel stops there; ► to the record's end stops at its last second.
    /// </summary>
    [Collection("packetConsts")]
    public class ProArchivePlayBackTests
    {
        [Fact]
        public void PlayBackGoesBackSecondBySecondToTheRecordsStartAndPlayStopsAtTheRecordsLastSecond()
        {
            ВАрхивномВиде((плеер, плееры, начало) =>
            {
                плеер.установитьДату(начало.AddSeconds(20));
                плеер.PerformButtonPlayBackClick(); // ◄ at x1
                var показано = new List<DateTime>();
                var прочитано = начало.AddSeconds(20); // the frames read by the time 10 s after the start is shown
                Assert.True(ЖдатьПока(() =>
                {
                    показано.Add(Время(плееры));
                    if (показано.Last() > начало.AddSeconds(10))
                        прочитано = Utils.TimeConverter.timeIndex2time(плееры.Players.Cast<Clients.IPlayer>().Single().ПозицияПлеера);
                    return !плеер.IsPlayingBack;
                }, 40000), "the panel still plays back at " + Время(плееры));
                Assert.Equal(new[] { "◄", "►" }, new[] { плеер.button_PlayBack.Text, плеер.PlayButton.Text });
                // every second of the way shown, the last the record's start, as the panel stops
                Assert.Equal(начало, показано.Last());
                Assert.Equal(Enumerable.Range(0, 19).Select(i => начало.AddSeconds(18 - i)), показано.Where(t => t <= начало.AddSeconds(18)).Distinct());
                // the server sent on as the frames were shown, not the whole way at once
                Assert.True(прочитано > начало, "the frames read had reached the start by the time " + начало.AddSeconds(11).ToString("HH:mm:ss") + " was shown");

                плеер.установитьДату(начало.AddHours(1).AddSeconds(-3));
                плеер.PerformButtonPlayClick(); // ►
                Assert.True(ЖдатьПока(() => !плеер.IsPlaying, 15000), "the panel still plays at " + Время(плееры));
                Assert.Equal(начало.AddHours(1).AddSeconds(-1), Время(плееры));
            }, pro: true);
        }
    }
}
