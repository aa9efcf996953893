using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    /// <summary>
    /// Picture settings of an encoder channel (0..100 each), as SDK_VIDEOCOLOR carries them for a
    /// time section.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_VIDEOCOLOR_PARAM
    {
        public int nBrightness;
        public int nContrast;
        public int nSaturation;
        public int nHue;
        public int mGain;
        public int mWhitebalance;
        public int nAcutance;
    }
}
