using System;
using System.Linq;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The motion sensitivity of a registrator's channel (ZenrorixRegSensLevel, 1 lowest .. 6
    /// highest) against the client detector's sensitivity in percent.
    /// </summary>
    public static class ZenroRixRegSensitivityConverter
    {
        public static ZenrorixRegSensLevel[] GetAllLevels()
        {
            return Enum.GetValues(typeof(ZenrorixRegSensLevel)).Cast<ZenrorixRegSensLevel>().OrderBy(l => l).ToArray();
        }

        /// <summary>
        /// Level 1..6 gives 17..100 %; a level out of the range (the detector is off) gives 0.
        /// </summary>
        public static int ConvertPerIntToPerctnt(int level)
        {
            int уровней = GetAllLevels().Length;
            if (level < (int)ZenrorixRegSensLevel.Lowest || level > (int)ZenrorixRegSensLevel.Highest)
                return 0;
            return (int)Math.Round(level * 100.0 / уровней);
        }
    }
}
