/*
 * Declares the IP camera settings that can be read and written through this interface: the stream
 * URL and media type, ports, transport flags, detector switches, pin counts and per-vendor URL
 * groups, plus reset operations and media-type calculations for each protocol family.
 */
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The IP camera's settings as IPCamSettingsLogic adjusts them when the model, the protocol or
    /// a detector changes (IPКамера implements it).
    /// </summary>
    public interface IIPCamSettings
    {
        string URL { get; set; }
        vi.IPCamMediaType MediaType { get; set; }
        vi.IPCamMediaType Enabled_IPPTZ { get; }
        ВерсияСервера Сервер_Версия { get; }
        ВклВыклType СостояниеЗвука { get; set; }
        int Port { get; set; }
        int PortOnvif { get; set; }
        int PortForAudio { get; set; }
        int PortForDetector { get; set; }
        bool UseProxy { get; set; }
        bool UseTcp { get; set; }
        string OnvifEventsUrl { get; set; }
        /// <summary>
        /// DetectorNotifycation and the two pin counts below can only be set through this
        /// interface, never read.
        /// </summary>
        DetectorNotifycation DetectorNotifycation { set; }
        int NumInPins { set; }
        int NumOutPins { set; }
        ВклВыклType ДетекторRTSP { get; set; }
        ВклВыклType ДетекторDynacolor_HTTP { get; set; }
        ВклВыклType ДетекторEtrovision_HTTP { get; set; }
        НастройкиAXIS URL_AXIS { get; }
        НастройкиIQeye URL_IQeye { get; }
        НастройкиGarnelio URL_Garnelio { get; }
        void ResetURLsExcept(НастройкиIPКамеры оставить);
        void ResetAudioCodecType();
        void ResetAudioSender();
        void ResetGPIO();
        /// <summary>
        /// Enabled_IPPTZ is read-only here, so this is the interface's only way to write it,
        /// together with a media type.
        /// </summary>
        void SetIpPtzInternal(vi.IPCamMediaType mediaType, vi.IPCamMediaType ipPtz);
        /// <summary>
        /// Each updateMediaTypeFor… method takes the model and the detector switch, some also the
        /// protocol or sound state, and returns the chosen media type through its out parameter.
        /// </summary>
        void updateMediaTypeForRTSP(vi.IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
        void updateMediaTypeForHTTP(vi.IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
        void updateMediaTypeForAXIS_HTTP(vi.IPCamModelType model, IPCamProtocolType protocol, ВклВыклType звук, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
        void updateMediaTypeForDynacolorHTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
        void updateMediaTypeForEtrovisionHTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
        void updateMediaTypeForBewardN_HTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType);
    }
}
