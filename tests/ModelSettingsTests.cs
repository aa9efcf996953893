using System;
using Xunit;
using ВидеоКлиент.Imp;

namespace Tests
{
    /// <summary>
    /// The calibration points of a slave PTZ camera as the model stores them in the server setting
    /// "ptz.control.points": each value in three hex digits (tenths of a degree for pan and tilt),
    /// read back field by field in the order written (ВидеоКлиент.Imp.StringValueHelper).
    /// </summary>
    public class ModelSettingsTests
    {
        [Fact]
        public void CalibrationPointSurvivesTheSettingRoundTrip()
        {
            int x = 352, y = 17, pan = (int)Math.Round(123.4 * 10), tilt = (int)Math.Round(-45.6 * 10);
            string setting = StringValueHelper.закодироватьЗначение(x, 3) + StringValueHelper.закодироватьЗначение(y, 3)
                + StringValueHelper.закодироватьЗначение(pan, 3) + StringValueHelper.закодироватьЗначение(tilt, 3);

            string rest = setting;
            Assert.Equal(x, StringValueHelper.раскодироватьЗначение(ref rest, 3));
            Assert.Equal(y, StringValueHelper.раскодироватьЗначение(ref rest, 3));
            Assert.Equal(1234, StringValueHelper.раскодироватьЗначение(ref rest, 3));
            Assert.Equal(-456, StringValueHelper.раскодироватьЗначение(ref rest, 3));
            Assert.Equal(string.Empty, rest);
        }

        [Fact]
        public void ValueTooWideForItsFieldSaturatesAndACutRecordIsRefused()
        {
            Assert.Equal("FFF", StringValueHelper.закодироватьЗначение(70000, 3));

            string cut = "0A";
            Assert.Throws<ArgumentException>(() => StringValueHelper.раскодироватьЗначение(ref cut, 3));
        }
    }
}
