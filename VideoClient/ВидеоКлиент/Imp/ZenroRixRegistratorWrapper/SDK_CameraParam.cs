/*
 * Mirrors the native camera-settings record of one encoder channel field for field. Sequential
 * layout makes the declared order the byte order the SDK reads, so fields must keep their order,
 * types and count.
 */
using System.Runtime.InteropServices;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    /// <summary>
    /// Camera (sensor) settings of one encoder channel, an entry of SDK_AllCameraParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CameraParam
    {
        public uint whiteBalance;
        public uint dayNightColor;
        public int elecLevel;
        public uint apertureMode;
        public uint BLCMode;
        /// <summary>
        /// The nested config structs sit inline here, not as pointers.
        /// </summary>
        public SDK_ExposureCfg exposureConfig;
        public SDK_GainCfg gainConfig;
        public uint PictureFlip;
        public uint PictureMirror;
        public uint RejectFlicker;
        public uint EsShutter;
        public int ircut_mode;
        public int dnc_thr;
        public int ae_sensitivity;
        public int Day_nfLevel;
        public int Night_nfLevel;
        public int Ircut_swap;
    }
}
