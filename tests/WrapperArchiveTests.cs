using System;
using System.Linq;
using Domination;
using Xunit;

namespace Tests
{
    [Collection("packetConsts")]
    public class WrapperArchiveTests
    {

        /// <summary>
        /// The plate-recognition programs' wrapper (Alrelin.DominationWrapper) shows a recorded moment of a camera: a one-cell archive
        /// view, the server connected on demand, the camera put in the cell, its player put at the asked time and set playing.
        /// </summary>
        [Fact]
        public void TheHostsWrapperPlaysACameraOfTheArchiveFromTheAskedTime()
        {
            ControlTests.СКонтролом((контрол, сервер) =>
            {
                var помощник = new Alrelin.DominationWrapper.DominationHelperBase(контрол);
                DateTime? время = null;
                PlayMode? режим = null;
                помощник.TimeChanged += t => время = t;
                помощник.PlayerChangeState += m => режим = m;
                var сейчас = DateTime.Now;
                var запрошено = new DateTime(сейчас.Year, сейчас.Month, сейчас.Day, сейчас.Hour, 0, 0).AddMinutes(-30); // the stand-in's recorded hour
                помощник.ShowCell(запрошено, сервер, 1);
                // the day's records came (ReadyToPlay), the player was put at the asked time and set playing forward
                Assert.True(ClientStartTests.ЖдатьПока(() => режим == PlayMode.Forward && время != null), "the archive was not played");
                Assert.InRange(время.Value.ToLocalTime(), запрошено, запрошено.AddSeconds(5)); // at the asked time (a busy machine may have played a few seconds on)
                var ячейка = контрол.VideoPanelsManager.Cells.Single();
                Assert.Equal(1, ячейка.SourceNo);
                // it plays on: the recorded frames are put out in time order and the play time goes forward
                Assert.True(ClientStartTests.ЖдатьПока(() => время.Value.ToLocalTime() > запрошено), "the play time did not advance");
            });
        }
    }
}
