// The IP camera slot over the settings chain ("video.input.[N]." of the slots after the board
// inputs). Keys as the server's dictionary (vi.ServerDictionary.Video.Input) names them:
// cammodel, mediatype, ip, port, port2 (the detector's), portOnvif, url, url2, use_proxy,
// ptz.ipptz, gpio.*, username/cam_password, OnvifPTZPanVelocity/OnvifPTZZoomVelocity; the server's
// "signal ipcam=N connect|disconnect|IPCAM_ERROR …" as TControlClient writes them (the journal reads
// them so). Not in the dictionary nor named by another caller or the stand-in (this client's names):
// cam_protocol, port.rtsp, port.audio, ptz.enabled, rtsp.tcp, onvif.events, detector_*,
// audio.backchannel, resolution.strategy, manydelta, garnelio.[N].
using System;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// An IP camera slot of the server: a Видеовход whose source is a network camera of a model,
    /// reached over a protocol at an address, with its own account, PTZ and GPIO.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(utils.Convertors.IPКамераConverter))]
    public partial class IPКамера : КамераСоЗвуком, IIPКамера, IIPCamSettings
    {
        private readonly УчётнаяЗаписьНаIPКамере учётнаяЗапись;
        private IPCameraGPIO gpio;

        public IPКамера(Сервер сервер, ПередатчикКомманды передатчик, int порядковыйНомер)
            : base(сервер, передатчик, порядковыйНомер)
        {
            учётнаяЗапись = new УчётнаяЗаписьНаIPКамере(this);
            ОбъектВПлеере = new IPКамераВПлеере(this, ((КамераСоЗвукомВПлеере)ОбъектВПлеере).ЗвукВПлеере);
        }

        public override bool IsIP { get { return true; } }
        public override bool IsAdam { get { return MediaType.IsAdam(); } }

        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Учётная запись")]
        [System.ComponentModel.Editor(typeof(utils.Editors.УчётнаяЗаписьEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public УчётнаяЗаписьНаIPКамере УчётнаяЗапись
        {
            get { return учётнаяЗапись; }
        }

        /// <summary>
        /// The camera's model; a change is first offered to the server's encoder managers (a Dahua or XM encoder model
        /// connects the encoder's group of channels, leaving one lets it go), which may cancel it.
        /// </summary>
        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Модель")]
        [System.ComponentModel.TypeConverter(typeof(utils.Convertors.IPCamModelConverter))]
        [System.ComponentModel.Editor(typeof(utils.Editors.IPCamModelEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public vi.IPCamModelType Model
        {
            get { return (vi.IPCamModelType)получитьНастройкуInt("cammodel"); }
            set
            {
                var старая = Model;
                var args = new System.ComponentModel.CancelEventArgs();
                сервер.DahuaEncoderManager.ModelChanging(this, value, старая, args);
                сервер.DahuaEncoderHybridManager.ModelChanging(this, value, старая, args);
                сервер.xmRegistratorsManager.ModelChanging(this, value, старая, args);
                if (!args.Cancel)
                    SetModelInternal(value);
            }
        }

        /// <summary>Writes the model with no other setting touched (the registrators' channels).</summary>
        public void SetModelInternal(vi.IPCamModelType model)
        {
            изменитьНастройку("cammodel", (int)model);
        }

        public vi.IPCamMediaType MediaType
        {
            get { return (vi.IPCamMediaType)получитьНастройкуInt("mediatype"); }
            set { изменитьНастройку("mediatype", (int)value); }
        }

        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Протокол")]
        [System.ComponentModel.TypeConverter(typeof(utils.Convertors.IPCamProtocolConverter))]
        public IPCamProtocolType Протокол
        {
            get { return (IPCamProtocolType)получитьНастройкуInt("cam_protocol"); }
            set { изменитьНастройку("cam_protocol", (int)value); }
        }

        /// <summary>The description of the model from the server's ipcams list (null if unknown).</summary>
        public IPCamDescription Description
        {
            get
            {
                var список = сервер.СистемныеОбъекты.IPCamDescriptions;
                return список != null ? список[Model] : null;
            }
        }

        /// <summary>The camera's address (0.0.0.0 while none is set).</summary>
        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("IP адрес")]
        [System.ComponentModel.TypeConverter(typeof(IPAdressConverter))]
        public System.Net.IPAddress IP
        {
            get
            {
                System.Net.IPAddress адрес;
                return System.Net.IPAddress.TryParse(получитьНастройку("ip", string.Empty), out адрес) ? адрес : System.Net.IPAddress.Any;
            }
            set { изменитьНастройку("ip", value == null ? string.Empty : value.ToString()); }
        }

        /// <summary>Sets the address as given, with no name resolution (registrator channels, ONVIF search).</summary>
        public System.Net.IPAddress IPDirectly
        {
            get { return IP; }
            set { изменитьНастройку("ip", value == null ? string.Empty : value.ToString()); }
        }

        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Порт")]
        public int Port
        {
            get { return получитьНастройкуInt("port", 80); }
            set { изменитьНастройку("port", value); }
        }

        public int PortRTSP
        {
            get { return получитьНастройкуInt("port.rtsp", 554); }
            set { изменитьНастройку("port.rtsp", value); }
        }

        public int PortOnvif
        {
            get { return получитьНастройкуInt("portOnvif", 80); }
            set { изменитьНастройку("portOnvif", value); }
        }

        public int PortForAudio
        {
            get { return получитьНастройкуInt("port.audio"); }
            set { изменитьНастройку("port.audio", value); }
        }

        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("URL")]
        [System.ComponentModel.Editor(typeof(utils.Editors.IPCamURLEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string URL
        {
            get { return получитьНастройку("url", string.Empty); }
            set { изменитьНастройку("url", value); }
        }

        public string URL2
        {
            get { return получитьНастройку("url2", string.Empty); }
            set { изменитьНастройку("url2", value); }
        }

        /// <summary>ONVIF pan/tilt speed, percent (PTZVelocitySettings).</summary>
        public int OnvifPTZPanVelocity
        {
            get { return получитьНастройкуInt("OnvifPTZPanVelocity", 50); }
            set { изменитьНастройку("OnvifPTZPanVelocity", value); }
        }

        /// <summary>ONVIF zoom speed, percent (PTZVelocitySettings).</summary>
        public int OnvifPTZZoomVelocity
        {
            get { return получитьНастройкуInt("OnvifPTZZoomVelocity", 50); }
            set { изменитьНастройку("OnvifPTZZoomVelocity", value); }
        }

        public bool PTZ_Enabled
        {
            get { return получитьНастройкуBool("ptz.enabled"); }
            set { изменитьНастройку("ptz.enabled", value); }
        }

        /// <summary>The PTZ channel of the camera (its own media type: Onvif, HTTP ...).</summary>
        public vi.IPCamMediaType Enabled_IPPTZ
        {
            get { return (vi.IPCamMediaType)получитьНастройкуInt("ptz.ipptz"); }
            set { изменитьНастройку("ptz.ipptz", (int)value); }
        }

        public override bool IsH264
        {
            get { return MediaType.IsRTSP_H264(Description); }
        }

        public IIPCameraGPIO GPIO
        {
            get { return gpio ?? (gpio = new IPCameraGPIO(this)); }
        }

        /// <summary>The camera's contacts go into the tree under it (they are built once the camera is there).</summary>
        public override void добавитьСебяВДерево()
        {
            base.добавитьСебяВДерево();
            if (gpio == null)
                gpio = new IPCameraGPIO(this);
        }

        /// <summary>Whether the model has sound on this server (its description and version decide).</summary>
        public override bool ПоддерживаемЗвук
        {
            get { return vi.IPCamModelHelper.IsCamWithSound(Model, сервер.Версия, Протокол, Description); }
        }

        public override bool? IsContinuesPTZ
        {
            get { return Enabled_IPPTZ.IsKindOfOnvif() ? (bool?)true : null; }
        }

        #region IIPCamSettings

        public ВерсияСервера Сервер_Версия
        {
            get { return сервер.Версия; }
        }

        /// <summary>The port the camera's detector (event) stream is taken from.</summary>
        public int PortForDetector
        {
            get { return получитьНастройкуInt("port2"); }
            set { изменитьНастройку("port2", value); }
        }

        public bool UseProxy
        {
            get { return получитьНастройкуBool("use_proxy"); }
            set { изменитьНастройку("use_proxy", value); }
        }

        public bool UseTcp
        {
            get { return получитьНастройкуBool("rtsp.tcp"); }
            set { изменитьНастройку("rtsp.tcp", value); }
        }

        public string OnvifEventsUrl
        {
            get { return получитьНастройку("onvif.events", string.Empty); }
            set { изменитьНастройку("onvif.events", value ?? string.Empty); }
        }

        public DetectorNotifycation DetectorNotifycation
        {
            get { return (DetectorNotifycation)получитьНастройкуInt("detector_notification"); }
            set { изменитьНастройку("detector_notification", (int)value); }
        }

        public int NumInPins
        {
            get { return получитьНастройкуInt("gpio.numinpins"); }
            set { изменитьНастройку("gpio.numinpins", value); }
        }

        public int NumOutPins
        {
            get { return получитьНастройкуInt("gpio.numoutpins"); }
            set { изменитьНастройку("gpio.numoutpins", value); }
        }

        public void ResetGPIO()
        {
            NumInPins = 0;
            NumOutPins = 0;
        }

        public void ResetAudioCodecType()
        {
            стеретьНастройку("AudioCodec");
        }

        public void ResetAudioSender()
        {
            стеретьНастройку("audio.sender");
        }

        private ВклВыклType детектор(string ключ)
        {
            return получитьНастройкуInt(ключ) == 1 ? ВклВыклType.Вкл : ВклВыклType.Выкл;
        }

        public ВклВыклType ДетекторRTSP
        {
            get { return детектор("detector_rtsp"); }
            set { изменитьНастройку("detector_rtsp", (int)value); }
        }

        public ВклВыклType ДетекторDynacolor_HTTP
        {
            get { return детектор("detector_dynacolor"); }
            set { изменитьНастройку("detector_dynacolor", (int)value); }
        }

        public ВклВыклType ДетекторEtrovision_HTTP
        {
            get { return детектор("detector_etrovision"); }
            set { изменитьНастройку("detector_etrovision", (int)value); }
        }

        public ВклВыклType ДетекторGarnelio
        {
            get { return URL_Garnelio.Детектор ? ВклВыклType.Вкл : ВклВыклType.Выкл; }
            set { URL_Garnelio.Детектор = value == ВклВыклType.Вкл; }
        }

        /// <summary>The camera's own ONVIF event detector (pull point).</summary>
        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Детектор ONVIF")]
        [System.ComponentModel.Editor(typeof(utils.Editors.OnvifDetectorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ВклВыклType OnvifDetector
        {
            get { return MediaType.IsOnvifPullPoint() ? ВклВыклType.Вкл : ВклВыклType.Выкл; }
        }

        private НастройкиAXIS urlAXIS;
        private НастройкиIQeye urlIQeye;
        private НастройкиGarnelio urlGarnelio;

        /// <summary>The URL read as an AXIS stream's parameters.</summary>
        public НастройкиAXIS URL_AXIS
        {
            get { return urlAXIS ?? (urlAXIS = new НастройкиAXIS(this)); }
        }

        public НастройкиIQeye URL_IQeye
        {
            get { return urlIQeye ?? (urlIQeye = new НастройкиIQeye(this)); }
        }

        public НастройкиGarnelio URL_Garnelio
        {
            get { return urlGarnelio ?? (urlGarnelio = new НастройкиGarnelio(this)); }
        }

        /// <summary>Drops the URL readings of the other makes: they are read from the URL again when asked.</summary>
        public void ResetURLsExcept(НастройкиIPКамеры оставить)
        {
            if (!ReferenceEquals(urlAXIS, оставить)) urlAXIS = null;
            if (!ReferenceEquals(urlIQeye, оставить)) urlIQeye = null;
            if (!ReferenceEquals(urlGarnelio, оставить)) urlGarnelio = null;
        }

        /// <summary>Writes the media type and the PTZ channel together (PTZ over the camera's own media type or apart).</summary>
        public void SetIpPtzInternal(vi.IPCamMediaType mediaType, vi.IPCamMediaType ipPtz)
        {
            MediaType = mediaType;
            изменитьНастройку("ptz.ipptz", (int)ipPtz);
        }

        private vi.IPCamMediaType установитьТип(vi.IPCamMediaType тип)
        {
            MediaType = тип;
            return тип;
        }

        /// <summary>RTSP: the model's own media type carries the detector; without it the plain H.264 stream.</summary>
        public void updateMediaTypeForRTSP(vi.IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            var описание = описаниеМодели(model);
            newMediaType = установитьТип(detectorEnabled && описание != null && описание.MediaType.HasValue
                ? описание.MediaType.Value : vi.IPCamMediaType.RTSP_H264);
        }

        /// <summary>HTTP: the model's MJPEG media type carries the detector; without it plain MJPEG.</summary>
        public void updateMediaTypeForHTTP(vi.IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            var описание = описаниеМодели(model);
            vi.IPCamMediaType? сДетектором = описание == null ? null : описание.MediaTypeMJPEG ?? описание.MediaType;
            newMediaType = установитьТип(detectorEnabled && сДетектором.HasValue ? сДетектором.Value : vi.IPCamMediaType.MJpeg);
        }

        public void updateMediaTypeForAXIS_HTTP(vi.IPCamModelType model, IPCamProtocolType protocol, ВклВыклType звук, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            bool соЗвуком = звук == ВклВыклType.Вкл;
            newMediaType = установитьТип(detectorEnabled
                ? (соЗвуком ? vi.IPCamMediaType.AXIS_DET_AUDIO : vi.IPCamMediaType.AXIS_DET)
                : (соЗвуком ? vi.IPCamMediaType.AXIS_AUDIO : vi.IPCamMediaType.MJpeg));
        }

        public void updateMediaTypeForDynacolorHTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            newMediaType = установитьТип(detectorEnabled ? vi.IPCamMediaType.Dynacolor_mgpeg_DET : vi.IPCamMediaType.MJpeg);
        }

        public void updateMediaTypeForEtrovisionHTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            newMediaType = установитьТип(detectorEnabled ? vi.IPCamMediaType.Etrovision_MJPEG_DET : vi.IPCamMediaType.MJpeg);
        }

        public void updateMediaTypeForBewardN_HTTP(vi.IPCamModelType model, bool detectorEnabled, out vi.IPCamMediaType newMediaType)
        {
            newMediaType = установитьТип(detectorEnabled ? vi.IPCamMediaType.BEVARD_N_MJPEG_DET : vi.IPCamMediaType.MJpeg);
        }

        private IPCamDescription описаниеМодели(vi.IPCamModelType model)
        {
            var список = сервер.СистемныеОбъекты.IPCamDescriptions;
            return список != null ? список[model] : null;
        }

        #endregion

        #region модель, подключение

        public override bool IsXmRegChannel { get { return vi.IPCamModelHelper.IsXMRegChannel(Model); } }
        public override bool IsDahuaChannel { get { return vi.IPCamModelHelper.IsDahuaChannel(Model); } }
        public bool IsHik892 { get { return IPCamAliases.AliasesEqual(Model, vi.IPCamModelType.HikVision_892); } }
        public bool IsTVTIntercom { get { return MediaType == vi.IPCamMediaType.TVTIntercom; } }
        public bool IsOnvifPTZ { get { return Enabled_IPPTZ.IsOnvifPTZ(); } }

        /// <summary>Two-way sound of an intercom (the client's sound goes back to the camera).</summary>
        public ВклВыклType IsBidirectionalAudioEnabled
        {
            get { return получитьНастройкуInt("audio.backchannel") == 1 ? ВклВыклType.Вкл : ВклВыклType.Выкл; }
            set { изменитьНастройку("audio.backchannel", (int)value); }
        }

        public bool ПоддерживаемПрокси
        {
            get { return vi.IPCamModelHelper.CanUseProxy(Model, Протокол, Description); }
        }

        public bool ПоддерживаемАвторизацию
        {
            get { return Протокол == IPCamProtocolType.HTTP || Протокол == IPCamProtocolType.RTSP; }
        }

        private bool connected, connectError;

        /// <summary>The server reports the camera connected ("signal ipcam=N connect", TControlClient
        /// writes it as the camera's "connect"; "disconnect" when the link is lost).</summary>
        public bool Connected
        {
            get { return connected; }
        }

        /// <summary>The server's last attempt to reach the camera failed ("signal ipcam=N IPCAM_ERROR …").</summary>
        public bool ConnectError
        {
            get { return connectError; }
        }

        /// <summary>The user may switch the camera on and off (a registrator's channels follow the registrator).</summary>
        public bool StateChangeAvailable
        {
            get { return !IsXmRegChannel && !IsDahuaChannel && МожемНастраивать; }
        }

        public ResolutionStrategyType ResolutionStrategy
        {
            get { return (ResolutionStrategyType)получитьНастройкуInt("resolution.strategy"); }
            set { изменитьНастройку("resolution.strategy", (int)value); }
        }

        public ManyDeltaMode ManyDeltaForUI
        {
            get { return (ManyDeltaMode)получитьНастройкуInt("manydelta"); }
            set { изменитьНастройку("manydelta", (int)value); }
        }

        /// <summary>View the camera's main stream (PTZ by mouse needs the full picture).</summary>
        public void УстановитьМаксимальноеРазрешениеПросмотра()
        {
            var client = сервер.найтиВидеоКлиента(порядковыйНомер);
            if (client != null)
                client.ReceiveSubstream(false);
        }

        /// <summary>The stream that fits the cell: the substream unless the strategy or a large cell asks for the main one.</summary>
        public void УстановитьРазрешениеПросмотра(System.Drawing.Size размерЯчейки)
        {
            var client = сервер.найтиВидеоКлиента(порядковыйНомер);
            if (client == null) return;
            bool substream;
            switch (ResolutionStrategy)
            {
                case ResolutionStrategyType.Всегда_высокое: substream = false; break;
                case ResolutionStrategyType.Всегда_низкое: substream = true; break;
                default: substream = размерЯчейки.Width < 640 && размерЯчейки.Height < 480; break;
            }
            client.ReceiveSubstream(substream);
        }

        /// <summary>An analytics event of the camera's channel starts a detector event of the camera.</summary>
        public void CheckAnalitycsEvent(VideoAnalyticsEvent ev)
        {
            if (ev != null && ev.IsStart)
                OnДетектор(packetParser.EEventType.etAnalitics);
        }

        private OnvifCameraDispatcher onvifCameraDispatcher;

        public OnvifCameraDispatcher OnvifCameraDispatcher
        {
            get { return onvifCameraDispatcher ?? (onvifCameraDispatcher = new OnvifCameraDispatcher(this)); }
        }

        /// <summary>An IP camera with its PTZ channel on ("ptz.ipptz") is steered by its own commands.</summary>
        protected override PTZ.IPTZ создатьPTZ()
        {
            if (Enabled_IPPTZ.IsPTZ_On())
                return new PTZ_ipCam();
            return base.создатьPTZ();
        }

        /// <summary>An ONVIF PTZ camera's commands go through its ONVIF manager.</summary>
        public override void послатьКоммандуPTZ(Domination.PTZ.PTZCommand комманда)
        {
            var manager = IsOnvifPTZ ? OnvifCameraDispatcher.OnvifCameraManager : null;
            if (manager == null)
            {
                base.послатьКоммандуPTZ(комманда);
                return;
            }
            manager.ExecutePTZCommand(комманда);
        }

        /// <summary>The ONVIF camera settings changed the camera's address or ports (RTSP, HTTP/ONVIF).</summary>
        public void ChangeActiveCameraSettings(System.Net.IPAddress ip, int? portRTSP, int? portHTTP)
        {
            if (ip != null)
                IPDirectly = ip;
            if (portRTSP.HasValue)
                PortRTSP = portRTSP.Value;
            if (portHTTP.HasValue)
                PortOnvif = portHTTP.Value;
        }

        private ПараметрыGarnelioImp параметрыGarnelio;

        /// <summary>The parameters of a Garnelio camera (the settings panel).</summary>
        [System.ComponentModel.Category("Камера")]
        [System.ComponentModel.DisplayName("Параметры камеры")]
        [System.ComponentModel.Editor(typeof(utils.Editors.ПараметрыGarnelioEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ПараметрыGarnelioImp ПараметрыGarnelio
        {
            get { return параметрыGarnelio ?? (параметрыGarnelio = new ПараметрыGarnelioImp(this)); }
        }

        public delegate void ConnectedStateChangedHandler(IPКамера камера, bool connected, bool connectedError);

        /// <summary>The server's connect/disconnect/IPCAM_ERROR of the camera came.</summary>
        public event ConnectedStateChangedHandler ConnectedStateChanged;

        private НастройкиAMC настройкиAMC;

        /// <summary>The AXIS Media Control (the camera's own PTZ page) settings of the camera.</summary>
        public НастройкиAMC Настройки_AXIS_Media_Control
        {
            get { return настройкиAMC ?? (настройкиAMC = new НастройкиAMC(this)); }
        }

        /// <summary>The address and the PTZ account the AXIS Media Control logs in with.</summary>
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public class НастройкиAMC
        {
            private readonly IPКамера камера;
            private readonly УчётнаяЗаписьAXIS_PTZ учётнаяЗапись;

            public НастройкиAMC(IPКамера камера)
            {
                this.камера = камера;
                учётнаяЗапись = new УчётнаяЗаписьAXIS_PTZ(камера);
            }

            [System.ComponentModel.Browsable(false)]
            public IPКамера Камера { get { return камера; } }

            public string IP { get { return камера.IP.ToString(); } }

            public УчётнаяЗаписьAXIS_PTZ УчётнаяЗаписьAXIS_PTZ { get { return учётнаяЗапись; } }

            public override string ToString() { return IP; }
        }

        #endregion

        public override bool опознатьНастройку(string настройка, string value)
        {
            if (!base.опознатьНастройку(настройка, value))
                return false;
            if (gpio != null)
                gpio.опознатьНастройку(настройка, value);
            if (!настройка.StartsWith(строкаНастройки))
                return true;
            string параметр = настройка.Substring(строкаНастройки.Length);
            if (параметрыGarnelio != null)
                параметрыGarnelio.опознатьНастройку(параметр, value);
            if (параметр == "connect" || параметр == "disconnect" || параметр == "IPCAM_ERROR")
            {
                connected = параметр == "connect";
                connectError = параметр == "IPCAM_ERROR";
                if (ConnectedStateChanged != null)
                    ConnectedStateChanged(this, connected, connectError);
            }
            return true;
        }
    }
}
