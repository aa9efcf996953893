using Xunit;
using static Tests.ClientStartTests;
using static Tests.PlayerSpeedAndStepsTests;

namespace Tests
{
    /// <summary>
    /// On a server's camera and on a storage's camera (PlayerSpeedAndStepsTests' job): » pressed while playing steps
    /// from the time shown, not from where the server had got to (it sends ahead as far as the acknowledgements allow); the
    /// "сек" box's lowest value is the players' untouched skipsec 0 (every frame), also after another value.
    /// </summary>
    [Collection("packetConsts")]
    public class SecondsStepTests
    {
        [Fact]
        public void SecondsStepPressedWhilePlayingLandsThatManySecondsAfterTheTimeShown()
        {
            НаОбеихКамерах((плеер, плееры, вывод, время) =>
            {
                foreach (var секунд in new[] { 1, 10 })
                {
                    Секунд(плеер, секунд);
                    uint было = плееры.PlayTime;
                    плеер.PerformButtonPlayClick();
                    Assert.True(ЖдатьПока(() => плееры.PlayTime >= было + 2 * секунд, 10000), "it did not play: " + (плееры.PlayTime - было));
                    uint показано = плееры.PlayTime;
                    плеер.PerformButtonSecForwardClick();
                    Assert.True(Стоит(вывод) && плееры.PlayTime == показано + секунд && вывод().мс / 1000 == показано + секунд,
                        "» by " + секунд + " s at " + показано % 1000 + " s went to " + плееры.PlayTime % 1000 + " s");
                }
            }, 3); // (the storage is read some moments ahead: "сек" 10 would meet a minute's end at once)
        }

        [Fact]
        public void SecondsSetBackToTheBoxsLowestValuePlayEveryFrameAgain()
        {
            НаОбеихКамерах((плеер, плееры, вывод, время) =>
            {
                Секунд(плеер, 10);
                Секунд(плеер, 0); // the box's lowest
                плеер.PerformButtonPlayClick();
                ЖдатьПока(() => false, 1000);
                int было = вывод().кадров;
                ЖдатьПока(() => false, 3000);
                int кадров = вывод().кадров - было;
                плеер.PerformButtonPlayClick();
                ЖдатьПока(() => false, 2500); // the stop's flush
                Assert.InRange(кадров, 10, 20); // 5 a second
            });
        }
    }
}
