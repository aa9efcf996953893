/*
 * Holds constants and settings objects for the video panel. There are static display constants,
 * hardware settings with a Default and a Clone, panel settings, and title settings with a Default.
 */
using Domination.VideoOutput;

namespace vi.VideoPanel
{
    public static class VideoCellSettings
    {
        /// <summary>
        /// Одна временная зона, в минутах
        /// </summary>
        public const int ОДНА_ВРЕМЕННАЯ_ЗОНА = 128;
        /// <summary>
        /// Масштаб относительных координат для PTZFastControl.
        /// </summary>
        public const int МасштабОтносительныхКоординатДляPTZFastControl = 4095;

        /// <summary>
        /// Таймаут по умолчанию для получения скриншота (в мс).
        /// </summary>
        public const int SceenshootTimeoutDefault = 2000;

        /// <summary>
        /// Unlike the constants above, this is a mutable static field shared by the whole process.
        /// </summary>
        public static int DetectorZonesPitch = 24;
    }

    public class VideoPanelHardwareSettings : IVideoPanelHardwareSettings
    {
        public SurfacesAllocation SurfacesAllocation { get; set; }

        public System.Drawing.Size MaxTextureSize { get; set; }

        public bool UseSystemMemory { get; set; }

        public bool UseSafeDrawRectangle { get; set; }

        public bool UseSafeYUVConvertion { get; set; }

        public System.Collections.Generic.ICollection<VideoDeviceInfoPattern> ForcedStrechDevices { get; set; }

        public static VideoPanelHardwareSettings Default
        {
            get
            {
                // A new instance is built on each get, so a caller can change its copy without
                // affecting others. The texture size limit is set to the largest int in both
                // dimensions.
                return new VideoPanelHardwareSettings
                {
                    SurfacesAllocation = SurfacesAllocation.SystemLikeAGP,
                    MaxTextureSize = new System.Drawing.Size(int.MaxValue, int.MaxValue),
                    UseSystemMemory = false,
                    UseSafeDrawRectangle = false,
                    ForcedStrechDevices = new System.Collections.Generic.List<VideoDeviceInfoPattern>(),
                    UseSafeYUVConvertion = false
                };
            }
        }
        
        /// <summary>
        /// ForcedStrechDevices is copied by reference, so adding to the clone's collection also
        /// changes the original.
        /// </summary>
        public VideoPanelHardwareSettings Clone()
        {
            return new VideoPanelHardwareSettings
            {
                SurfacesAllocation = SurfacesAllocation,
                MaxTextureSize = MaxTextureSize,
                UseSystemMemory = UseSystemMemory,
                UseSafeDrawRectangle = UseSafeDrawRectangle,
                ForcedStrechDevices = ForcedStrechDevices,
                UseSafeYUVConvertion = UseSafeYUVConvertion
            };
        }
    }

    /// <summary>
    /// A new instance has null titles settings, the enum's default value and false flags.
    /// </summary>
    public class VideoPanelSettings : IVideoPanelSettings
    {
        public ITitlesSettings TitlesSettings { get; set; }

        public KeepFrameRatioMethod KeepFrameRatio { get; set; }

        public bool DrawTrueImageSize { get; set; }

        public bool ShowNoSignalBanner { get; set; }

        // по умолчанию - ничего не включено
    }

    public class TitlesSettings : ITitlesSettings
    {
        /// <summary>
        /// A new instance is built on each get. A plain new TitlesSettings() instead has all flags
        /// false and a scale factor of 0.
        /// </summary>
        public static TitlesSettings Default
        {
            get
            {
                return new TitlesSettings
                {
                    NeedCaptionsOutput = true,
                    NeedTimeCaptionsOutput = true,
                    NeedDateCaptionsOutput = true,
                    TitleColor = System.Drawing.Color.Black,
                    TitleBackColor = System.Drawing.SystemColors.ControlLight,
                    UserScaleFactor = 1.0f
                };
            }
        }
        
        public bool NeedCaptionsOutput { get; set; }

        public bool NeedTimeCaptionsOutput { get; set; }

        public bool NeedDateCaptionsOutput { get; set; }

        public System.Drawing.Color TitleColor { get; set; }

        public System.Drawing.Color TitleBackColor { get; set; }

        public float UserScaleFactor { get; set; }
    }
}
