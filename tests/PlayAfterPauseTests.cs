using System;
using System.Linq;
using Xunit;
using ВидеоКлиент;
using ВидеоКлиент.Логика;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// An archive view with the video server stand-in's two cameras, played, stopped (■) for a few
    /// seconds and played again (►) goes on from where it stopped, not as far ahead as the pause lasted; the player's panel
    /// shows the time played.
    /// </summary>
    [Collection("packetConsts")]
    public class PlayAfterPauseTests
    {
        [Fact]
        public void PlayAfterAPauseGoesOnFromWhereThePlayerStopped()
        {
            СоСтендом("secret", (форма, адрес, стенд) =>
            {
                САрхивнымВидом(форма, адрес, 0, 1);
                var плеер = Все(форма).OfType<ПанельПроигрывателя>().Single();
                var сейчас = DateTime.Now;
                плеер.установитьДату(new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 0, 0).AddMinutes(-30)); // the recorded hour
                var плееры = ArchiveExportTests.Поле<Clients.TPlayerList>(форма, "players");

                плеер.PerformButtonPlayClick(); // ►
                var было = плееры.PlayTime;
                Assert.True(ЖдатьПока(() => плееры.PlayTime > было + 2), "the archive did not play");
                var время = ArchiveExportTests.Поле<System.Windows.Forms.Label>(плеер, "время"); // the panel's time, under its calendar
                Assert.True(ЖдатьПока(() => время.Text == Utils.TimeConverter.timeIndex2time(плееры.PlayTime).ToString("HH:mm:ss"), 3000), "the panel's time stood at " + время.Text);
                плеер.PerformButtonPlayClick(); // ■ (the list drops what comes for up to 2 s, then rewinds the player to the time it shows)
                ЖдатьПока(() => false, 8000);
                var остановлен = плееры.PlayTime;
                плеер.PerformButtonPlayClick(); // ►
                Assert.True(ЖдатьПока(() => плееры.PlayTime > остановлен), "the archive did not play again");
                ЖдатьПока(() => false, 1000);
                Assert.InRange(плееры.PlayTime, остановлен, остановлен + 3u); // on from where it stopped, not the pause's 8 s on
            });
        }
    }
}
