/*
 * Root contract for one ONVIF camera. It holds the device URI builder and credentials, the device
 * manager, optional PTZ, media, analytics and imaging sub-managers, and flags for the services the
 * camera offers. The Create methods build sub-managers, and FillCameraSettingsAsync loads
 * settings, with an onlyPTZ switch that defaults to false. ExecutePTZCommand and the Save and Set
 * methods push commands and configuration to the camera.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Domination.PTZ;

namespace ВидеоКлиент.Imp.Onvif
{
    public interface IOnvifManager
    {
        /// <summary>
        /// Истрочник данный поддерживает Onvif
        /// </summary>
        bool CameraIsOnvif { get; set; }
        /// <summary>
        /// Ссылка на Onvif устройство
        /// </summary>
        UriBuilder Uri { get; set; }

        NetworkCredential OnvifAccount { get; }

        IOnvifDeviceManager OnvifDeviceManager { get; }

        bool Authorized { get; set; }

        Task FillCameraSettingsAsync(bool onlyPTZ = false);

        bool IsPTZ { get; set; }
        IOnvifPTZManager OnvifPTZManager { get; set; }
        Task FillPTZ();
        bool IsVideo { get; set; }

        IOnvifMediaManager OnvifMediaManager { get; set; }
        void CreateOnvifMediaManager();
        bool IsVideoAnalytics { get; set; }

        IOnvifAnalyticsManager OnvifAnalyticsManager { get; set; }

        bool IsImaging { get; set; }

        IOnvifImagingSettingsManager OnvifImagingSettingsManager { get; set; }
        void CreateOnvifImagingSettingsManager();

        bool FocusMovementSupported { get; set; }
        void CreateOnvifPTZManager();
        Task ExecutePTZCommand(PTZCommand cmd);
        Task SaveImagingSettingsAsync();
        Task SetAnalyticsConfigurationAsync();
        Task SetVideoEncoderConfigurationAsync();
    }

    /// <summary>
    /// Names of ONVIF operations: discovery, a series of Get queries and two Set calls.
    /// </summary>
    public enum OnvifCommands
    {
        FindDevices,
        GetSystemDateAndTime,
        GetDeviceInformation,
        GetCapabilities,
        GetProfiles,
        GetVideoEncoderConfigurationOptions,
        GetVideoEncoderConfigurations,
        GetOptions,
        GetImagingSettings,
        GetVideoSources,
        GetStreamUri,
        GetNetworkProtocols,
        SetVideoEncoderConfiguration,
        SetImagingSettings
    }

    /// <summary>
    /// Video codecs numbered by declaration order: JPEG is 0, MPEG4 is 1 and H264 is 2.
    /// </summary>
    public enum VideoEncoding
    {
        JPEG,
        MPEG4,
        H264,
    }

    /// <summary>
    /// Explicit 0 and 1 values, so the enum converts directly to and from an integer.
    /// </summary>
    public enum IdleState
    {
        Разомкнут = 0,
        Замкнут = 1
    }

    /// <summary>
    /// Likewise explicit 0 and 1 values: Нет is 0 and Да is 1.
    /// </summary>
    public enum IsRelayMonostable
    {
        Нет = 0,
        Да = 1
    }
}
