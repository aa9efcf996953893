using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Tests.ClientStartTests;

namespace Tests
{
    /// <summary>
    /// The events window shown by the user in a client too small to have room for it (the embedded
    /// control of a small host): the layout hides it for want of room, the user's choice wins, and it
    /// stays shown and saved.
    /// </summary>
    [Collection("packetConsts")]
    public class LogVisibilityTests
    {
        [Fact]
        public void TheLogShownInAFormWithNoRoomForItStaysShownAndSaved()
        {
            СФормой(форма =>
            {
                var окно = форма.УправляемаяФорма;
                окно.ClientSize = new Size(320, 200);
                окно.Show();
                var лог = Все(форма).OfType<ВидеоКлиент.utils.Log>().Single();
                форма.LogShow(false);
                форма.LogShow(true);
                Application.DoEvents();
                Assert.True(лог.Visible);
                Assert.True(форма.рабочийПроект.GetПользовательскиеУстановки().ОкноСобытийВидимо);
            });
        }
    }
}
