/*
 * Keeps the shared camera settings consistent whenever the user changes the camera model, the
 * protocol, a detector option or PTZ use. Process is the central path: it picks a media type and
 * stream URL for the new model, overlays values from the model's entry in descriptionList, turns
 * off a proxy the model cannot use, calls setValidPort to choose the main, detector and audio
 * ports, and on a model change resets audio and GPIO settings. The detector setters let the
 * settings object recompute the media type and then reuse setValidPort with the model treated as
 * unchanged. The PTZ methods derive a PTZ mode from the description list, detectPtzIndex and
 * CalcIpPtz. All state lives in the injected ipCamSettings, and the *WithCheck helpers write a
 * property only when its value differs.
 */
using System;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Логика работы с настройками камеры в основном окне программы
    /// </summary>
    public class IPCamSettingsLogic
    {
        /// <summary>Настройки камеры</summary>
        private IIPCamSettings ipCamSettings;

        /// <summary>Лист с описанием камер для описанных в нем моделек</summary>
        private IPCamDescriptionList descriptionList;

        /// <summary>Версия сервера (для определния возможности использовать TCP)</summary>
        readonly private ВерсияСервера version;

        /// <summary>
        /// Конструктор
        /// </summary>
        public IPCamSettingsLogic(IIPCamSettings ipCamSettings, IPCamDescriptionList descriptionList, ВерсияСервера version)
        {
            // References are stored as given, with no null checks. Every other instance method
            // reads or writes ipCamSettings, and most of them also index descriptionList.
            this.ipCamSettings = ipCamSettings;
            this.descriptionList = descriptionList;
            this.version = version;
        }

        /// <summary>
        /// Установка модели
        /// </summary>
        /// <param name="oldProtocol">Старый протокол</param>
        /// <param name="newProtocol">Новый протокол</param>
        /// <param name="oldModel">Старая модель</param>
        /// <param name="newModel">Новая модель</param>
        /// <param name="newMediaType">Новый тип медиа-данных (выходной параметр)</param>
        public void SetModel(IPCamProtocolType oldProtocol, IPCamProtocolType newProtocol,
            IPCamModelType oldModel, IPCamModelType newModel, out IPCamMediaType newMediaType)
        {
            // The out value is whatever Process settled on: a value set by a model branch or the
            // description entry, or the current ipCamSettings.MediaType when no branch matched.
            Process(oldProtocol, newProtocol, oldModel, newModel, out newMediaType);
        }

        /// <summary>
        /// Установка протокола
        /// </summary>
        /// <param name="oldProtocol">Старый протокол</param>
        /// <param name="newProtocol">Новый протокол</param>
        /// <param name="model">Модель</param>
        public void SetProtocol(IPCamProtocolType oldProtocol, IPCamProtocolType newProtocol, IPCamModelType model)
        {
            IPCamMediaType dummy;
            // Passing the same model as old and new makes модельИзменилась false, so audio and
            // GPIO settings survive and setValidPort keeps user ports where it honours that flag.
            // The model-specific URL and media type are still reapplied; only the out media type
            // is discarded.
            Process(oldProtocol, newProtocol, model, model, out dummy);
        }

        /// <summary>
        /// Установка признака, что детектор использует RTSP
        /// </summary>
        /// <param name="model">модель</param>
        /// <param name="protocol">протокол</param>
        /// <param name="detectorEnabled">Определяет, будет ли необходим RTSP-поток для детектора</param>
        public void SetDetectorRTSP(IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled)
        {
            IPCamMediaType newMediaType;
            // The protocol is passed as both old and new and the model counts as unchanged. With
            // RTSP, the "coming from HTTP" port branch in setValidPort therefore never fires.
            ipCamSettings.updateMediaTypeForRTSP(model, protocol, detectorEnabled, out newMediaType);
            setValidPort(protocol, protocol, model, false, newMediaType);
        }

        /// <summary>
        /// Устанановка признака что детектор использует OnVif
        /// </summary>
        /// <param name="isDetectorEnabled"></param>
        /// <param name="onvifCameraManager"> </param>
        public void SetDetectorOnvif(bool isDetectorEnabled, IOnvifManager onvifCameraManager)
        {
            // The conditional operator evaluates only one side, so onvifCameraManager is
            // dereferenced only when the detector is enabled; disabling clears the events URL.
            var newMediaType = isDetectorEnabled ? IPCamMediaType.Onvif_PullPoint : IPCamMediaType.RTSPStreamOnly;
            ipCamSettings.MediaType = newMediaType;
            ipCamSettings.OnvifEventsUrl = isDetectorEnabled ? onvifCameraManager.OnvifDeviceManager.Events_XAddr : string.Empty;
            // This must follow the MediaType write: only a pull-point type copies PortOnvif into
            // PortForDetector, while RTSPStreamOnly leaves the ports unchanged.
            SetValidPort2ForOnvif(newMediaType);
        }


        /// <summary>
        /// Установка признака, что детектор использует HTTP
        /// </summary>
        /// <param name="model">модель</param>
        /// <param name="protocol">протокол</param>
        /// <param name="detectorEnabled">Определяет, будет ли необходим HTTP-Snapshot-поток</param>
        public void SetDetectorHTTP(IPCamModelType model, IPCamProtocolType protocol, bool detectorEnabled)
        {
            IPCamMediaType newMediaType;
            ipCamSettings.updateMediaTypeForHTTP(model, protocol, detectorEnabled, out newMediaType);
            // With protocol HTTP for both old and new, setValidPort's HTTP branch sets the main
            // port to 80, because its "same model coming from RTSP" case needs oldProtocol to be
            // RTSP. Example: Port 8080 becomes 80, and the detector and audio ports then follow it
            // to 80.
            setValidPort(protocol, protocol, model, false, newMediaType);
        }

        public void EnableSoundOnBewardAndEvidance(vi.IPCamModelType model)
        {
            // Matching goes through aliases, so models aliased to these two Beward types also get
            // sound turned on. Other models are left alone, and this method never turns sound off.
            if(IPCamAliases.AliasesEqual(model, IPCamModelType.BewardN_HTTP_and_RTSP) 
                || IPCamAliases.AliasesEqual(model, IPCamModelType.BewardN_HTTP_and_HTTP_mp2v_only))
            {
                ipCamSettings.СостояниеЗвука = ВклВыклType.Вкл; //звук включен влевую по умолчанию
            }
        }

        /// <summary>
        /// Внутренний обработчик смены модели и/или протокола
        /// </summary>
        private void Process(IPCamProtocolType oldProtocol, IPCamProtocolType newProtocol,
            IPCamModelType oldModel, IPCamModelType newModel, out IPCamMediaType newMediaType)
        {
            // Computed first because the port defaults and the audio/GPIO resets at the end depend
            // on it.
            bool модельИзменилась = (newModel != oldModel);
            //выставляем тип мультимедиа в зависимости от выбранной модели
            if (newModel == IPCamModelType.Полноэкранная)
            {
                ipCamSettings.MediaType = IPCamMediaType.Нет;
                newMediaType = IPCamMediaType.Нет;
            }
            else if (newModel == IPCamModelType.ШтриховКод)
            {
                ipCamSettings.MediaType = IPCamMediaType.MJPEG;
                newMediaType = IPCamMediaType.MJPEG;
            }
            else if (IPCamModelHelper.IsAXIS_HTTP(newModel, newProtocol))
            {
                if(newModel == IPCamModelType.AXIS_M5014)
                {
                    // AXIS_M5014 passes false as the fourth argument; every other AXIS HTTP model
                    // passes true. The current sound state is passed through.
                    ipCamSettings.updateMediaTypeForAXIS_HTTP(newModel, newProtocol, ipCamSettings.СостояниеЗвука, false, out newMediaType);
                }
                else
                {
                    ipCamSettings.updateMediaTypeForAXIS_HTTP(newModel, newProtocol, ipCamSettings.СостояниеЗвука, true, out newMediaType);
                }
                // The URL is rebuilt from the AXIS-specific settings and written only if it
                // differs. ResetURLsExcept then receives that same AXIS settings object.
                if (ipCamSettings.URL != ipCamSettings.URL_AXIS.ToURL())
                {
                    ipCamSettings.URL = ipCamSettings.URL_AXIS.ToURL();
                }
                ipCamSettings.ResetURLsExcept(ipCamSettings.URL_AXIS);
            }
            else if (IPCamModelHelper.IsIQeye(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.MJPEG;
                newMediaType = IPCamMediaType.MJPEG;
                // IQeye follows the AXIS pattern: fixed MJPEG, the URL taken from its own settings
                // object, then ResetURLsExcept with that object.
                if (ipCamSettings.URL != ipCamSettings.URL_IQeye.ToURL())
                {
                    ipCamSettings.URL = ipCamSettings.URL_IQeye.ToURL();
                }
                ipCamSettings.ResetURLsExcept(ipCamSettings.URL_IQeye);
            }
            else if (IPCamModelHelper.IsGarnelio(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.USBПолноэкранная_требуетZmplayer264;
                newMediaType = IPCamMediaType.USBПолноэкранная_требуетZmplayer264;
                if (ipCamSettings.URL != ipCamSettings.URL_Garnelio.ToURL())
                {
                    // Defaults are applied to the Garnelio settings only when the current URL
                    // differs, so a matching URL keeps its user-edited parameters.
                    НастройкиGarnelio urlGarnelio = ipCamSettings.URL_Garnelio;
                    urlGarnelio.SetDefaults();
                    ipCamSettings.URL = urlGarnelio.ToURL();
                }
                ipCamSettings.ResetURLsExcept(ipCamSettings.URL_Garnelio);
            }
            else if (newModel == IPCamModelType.Polling_ImageXpert)
            {
                ipCamSettings.MediaType = IPCamMediaType.HttpSnapshot;
                newMediaType = IPCamMediaType.HttpSnapshot;
            }
            else if (IPCamModelHelper.IsHikVisionMpx(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSPStreamOnly_h265;
                newMediaType = IPCamMediaType.RTSPStreamOnly_h265;
                // Unlike the other families, HikVision Mpx gets an empty URL instead of a path.
                ipCamSettings.URL = String.Empty;
            }
            else if (IPCamModelHelper.IsNewSamsungRTSP(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                // From here on, each literal path overwrites any user-edited URL unconditionally.
                // There is no compare step like the AXIS, IQeye and Garnelio branches use.
                ipCamSettings.URL = "profile2/media.smp";
            }
            else if (IPCamModelHelper.IsNewSamsungHTTP(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForHTTP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "cgi-bin/video.cgi?msubmenu=mjpg";
            }
            else if (IPCamModelHelper.IsAXIS_RTSP(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "axis-media/media.amp";
            }
            else if (IPCamModelHelper.IsDynacolorRTSP(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "h264";
            }
            else if (IPCamModelHelper.IsDynacolorHTTP(newModel, newProtocol))
            {
                // Dynacolor HTTP leaves the media-type choice to the settings object, with the
                // flag set to true, and sets an empty URL.
                ipCamSettings.updateMediaTypeForDynacolorHTTP(newModel, true, out newMediaType);
                ipCamSettings.URL = "";
            }
            else if (IPCamModelHelper.IsBewardN(newModel) && newProtocol == IPCamProtocolType.HTTP)
            {
                ipCamSettings.updateMediaTypeForBewardN_HTTP(newModel, true, out newMediaType);
                ipCamSettings.URL = "video.mjpg";
            }
            else if (IPCamModelHelper.IsBewardN_RTSP_Like(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "video.h264";
            }
            else if (IPCamModelHelper.IsMicroDigital(newModel))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "cam0_0";
            }
            else if (IPCamModelHelper.IsBrickCom(newModel))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "channel1";
            }
            else if (IPCamModelHelper.IsPanasonic_WV(newModel))
            {
                ipCamSettings.updateMediaTypeForRTSP(newModel, newProtocol, true, out newMediaType);
                ipCamSettings.URL = "MediaInput/h264/stream_1";
            }
            else if (IPCamModelHelper.IsGANZ(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSPStreamOnly;
                newMediaType = IPCamMediaType.RTSPStreamOnly;
                ipCamSettings.URL = "gnz_media/main";
            }
            else if (IPCamModelHelper.IsITXorLTV(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSPStreamOnly;
                newMediaType = IPCamMediaType.RTSPStreamOnly;
                ipCamSettings.URL = "live/main";
            }
            else if (IPCamModelHelper.IsACTi(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.MjpgLikeActi;
                newMediaType = IPCamMediaType.MjpgLikeActi;
                ipCamSettings.URL = "";
            }
            else if (IPCamModelHelper.IsHUNTLikeCam(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.hunt_mjpeg;
                newMediaType = IPCamMediaType.hunt_mjpeg;
                ipCamSettings.URL = "";
            }
            else if (IPCamModelHelper.IsSunellLikeCam(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.SnLaxPost;
                newMediaType = IPCamMediaType.SnLaxPost;
                ipCamSettings.URL = "snl/live/1/1/Ux/sido=-Ux/sido=";
            }
            else if (IPCamModelHelper.IsEtrovisionRTSP(newModel, newProtocol))
            {
                ipCamSettings.MediaType = IPCamMediaType.EtrovisionRTSP;
                newMediaType = IPCamMediaType.EtrovisionRTSP;
                ipCamSettings.URL = "rtpvideo1.sdp";
            }
            else if (IPCamModelHelper.IsEtrovisionHTTP(newModel, newProtocol))
            {
                ipCamSettings.updateMediaTypeForEtrovisionHTTP(newModel, true, out newMediaType);
                ipCamSettings.URL = "stream/mjpg.cgi?profile=1";
            }
            else if (IPCamModelHelper.IsSony(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.Sony_RTSP_PrBuf_h264;
                newMediaType = IPCamMediaType.Sony_RTSP_PrBuf_h264;
                ipCamSettings.URL = "media/video1";
            }
            else if (IPCamModelHelper.IsNEVIO_HD(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.NevioHDGen2_h264;
                newMediaType = IPCamMediaType.NevioHDGen2_h264;
                ipCamSettings.URL = "streaming/channels/0";
            }
            else if (IPCamModelHelper.IsSurveon(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSP_PrBuf_h264;
                newMediaType = IPCamMediaType.RTSP_PrBuf_h264;
                ipCamSettings.URL = "stream1";
            }
            else if (IPCamModelHelper.IsS3Vision(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSP_PrBufEnabled;
                newMediaType = IPCamMediaType.RTSP_PrBufEnabled;
                ipCamSettings.URL = "cam1/h264";
            }
            else if (IPCamModelHelper.IsDahua(newModel))
            {
                ipCamSettings.MediaType = IPCamMediaType.Dahua;
                newMediaType = IPCamMediaType.Dahua;
                ipCamSettings.URL = "cam/realmonitor?channel=1&subtype=0";
            }
            else if (newModel == IPCamModelType.VirtualCamera)
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSPStreamOnly;
                newMediaType = IPCamMediaType.RTSPStreamOnly;
            }
            else if (newModel == IPCamModelType.AxxonVirt)
            {
                ipCamSettings.MediaType = IPCamMediaType.RTSPStreamOnly;
                newMediaType = IPCamMediaType.RTSPStreamOnly;
            }
            else
                newMediaType = ipCamSettings.MediaType;
            // The description entry, if any, overrides the branch results above. The indexer can
            // return null for models without an entry, and then this whole block is skipped.
            IPCamDescription camDescr = descriptionList[newModel];
            if (camDescr != null)
            {
                //подстраиваем протокол под модель (для тех моделей, для которых это надо)
                if (newProtocol == IPCamProtocolType.HTTP)
                {
                    //multipart-поток
                    ipCamSettings.MediaType = IPCamMediaType.MJPEG;
                    // For HTTP, any described model is forced to MJPEG with the description's
                    // MJPEG URL, replacing whatever the model branch chose.
                    newMediaType = IPCamMediaType.MJPEG;
                    ipCamSettings.URL = camDescr.UrlMJPEG;

                }
                else if (!IPCamAliases.HasAutonym(newModel))
                {
                    // For models without an autonym, the URL depends on whether sound is on. A
                    // described media type replaces the branch result, and its ONVIF events URL is
                    // copied only for pull-point types. Without a described media type,
                    // DetectorNotifycation is copied instead. Models with an autonym only take a
                    // non-empty description URL.
                    ipCamSettings.URL = camDescr.GetURL(ipCamSettings.СостояниеЗвука == ВклВыклType.Вкл); //подстраивание адреса под звук
                    if (camDescr.MediaType != null)
                    {
                        IPCamMediaType mt = camDescr.MediaType.Value;
                        ipCamSettings.MediaType = newMediaType = mt;
                        //OnvifEventsUrl
                        if (camDescr.OnvifEventsUrl != null && IPCamMediaTypeHelper.IsOnvifPullPoint(mt))
                            ipCamSettings.OnvifEventsUrl = camDescr.OnvifEventsUrl;
                    }
                    else
                        ipCamSettings.DetectorNotifycation = camDescr.DetectorNotifycation;
                }
                else if (!String.IsNullOrEmpty(camDescr.URL))
                {
                    ipCamSettings.URL = camDescr.URL;
                }
                //подстраиваем порт под модель (для onvif важно присваивать до setvalidport, т.к. от него зависит порт для детектора)
                if (camDescr.PortOnVif != null)
                {
                    SetOnvifPortWithCheck((int)camDescr.PortOnVif);
                }
                // UseTcp changes only when the server version supports it. It is set true exactly
                // when the Tcp flag is among the described transport flags, and false otherwise.
                if (camDescr.RTSPTransport != null && version.IsUseTcpSupported)
                    ipCamSettings.UseTcp = ((RTSPTransportType)camDescr.RTSPTransport).HasFlag(RTSPTransportType.Tcp);
            }
            //если сменили RTSP и прокси несовместимо с RTSP или HTTP, переключаемся без его использования
            if (ipCamSettings.UseProxy && !IPCamModelHelper.CanUseProxy(newModel, newProtocol, camDescr))
                ipCamSettings.UseProxy = false;
            //подстраиваем порты камеры под модель
            setValidPort(newProtocol, oldProtocol, newModel, модельИзменилась, newMediaType);
            //требуем поддерживает ли камера звук
            if (!IPCamModelHelper.IsCamWithSound(newModel, ipCamSettings.Сервер_Версия, newProtocol, camDescr))
                if (ipCamSettings.СостояниеЗвука == ВклВыклType.Вкл)
                    ipCamSettings.СостояниеЗвука = ВклВыклType.Выкл;

            // These resets happen only on a real model change, so re-selecting a protocol keeps
            // the audio codec, audio sender and GPIO settings.
            if (модельИзменилась)
            {
                ipCamSettings.ResetAudioCodecType();
                ipCamSettings.ResetAudioSender();
                //нельзя еще и обнулять IsNotSpecVideoPlayer, потому что пользователю надо дать возможность менять его
                if (camDescr?.MediaType != null && IPCamMediaTypeHelper.IsAdam((IPCamMediaType)camDescr?.MediaType))
                {
                    // For a model whose described media type is an Adam type, the pin counts are
                    // set to the model's maxima; every other model gets its GPIO settings reset.
                    ipCamSettings.NumInPins = camDescr.MaxInPins;
                    ipCamSettings.NumOutPins = camDescr.MaxOutPins;
                }
                else
                    ipCamSettings.ResetGPIO();
            }
        }

        /// <summary>
        /// Public counterpart used for ONVIF: it updates only the detector port and leaves the
        /// audio port, unlike setPortHTTPWithCheck. Non-pull-point media types change nothing.
        /// </summary>
        public void SetValidPort2ForOnvif(IPCamMediaType mediaType)
        {
            if (IPCamMediaTypeHelper.IsOnvifPullPoint(mediaType))
                if (ipCamSettings.PortForDetector != ipCamSettings.PortOnvif)
                    ipCamSettings.PortForDetector = ipCamSettings.PortOnvif;
        }

        /// <summary>
        /// Внутренний метод для подставления подходящих данной модели портов
        /// </summary>
        private void setValidPort(IPCamProtocolType newProtocol, IPCamProtocolType oldProtocol,
            IPCamModelType newModel, bool модельИзменилась, IPCamMediaType newMediaType)
        {
            // Vendor families are checked first, and each returns early, so the protocol-based
            // defaults below never apply to them. Dynacolor: main port 8008 for HTTP, otherwise
            // 554.
            if (IPCamModelHelper.IsDynacolor(newModel))
            {
                setPortWithCheck((newProtocol == IPCamProtocolType.HTTP) ? 8008 : 554);
                return;
            }
            if (IPCamModelHelper.IsEtrovision(newModel))
            {
                setPortWithCheck((newProtocol == IPCamProtocolType.HTTP) ? 80 : 554);
                return;
            }
            if (IPCamModelHelper.IsBewardN(newModel))
            {
                //т.к. для этой модели пока только по HTTP или RTSP, то этот код актуален когда есть детектор,
                //т.к. если выбрать только HTTP без детектора то RTSP уже не надо
                setPortWithCheck((newProtocol == IPCamProtocolType.HTTP) ? 80 : 554);
                // BewardN also forces the detector and audio ports to 80, whatever the protocol.
                setPortHTTPWithCheck(80);
                return;
            }
            if (IPCamModelHelper.IsACTi(newModel))
            {
                setPortWithCheck(7070);
                return;
            }
            if (newProtocol == IPCamProtocolType.RTSP_Server)
            {
                // RTSP_Server sets only the main port and leaves the detector and audio ports
                // untouched.
                setPortWithCheck(8000);
                return;
            }
            else if (newProtocol == IPCamProtocolType.RTSP)
            {
                // In the RTSP case the detector/audio port may be written several times, and the
                // last write wins: the media-type default first, then the description's PortHTTP,
                // or else the fallbacks below.
                if (newMediaType == IPCamMediaType.RTSPStreamOnly_h265)
                    setPortHTTPWithCheck(8000);
                else if (IPCamMediaTypeHelper.IsPortHttpFixed80(newMediaType))
                    setPortHTTPWithCheck(80);

                // Fallback chain when the description has no PortHTTP: coming from HTTP with the
                // same model, the current main port (the old HTTP stream port) becomes the
                // detector port; coming from HTTP with a new model, it becomes 80; otherwise 80
                // only if the detector port is still 0. Example: same model, HTTP with Port 8080
                // switched to RTSP and no description entry gives detector/audio 8080 and main
                // port 554.
                IPCamDescription camDescr = descriptionList[newModel];
                if (camDescr != null && camDescr.PortHTTP.HasValue)
                    setPortHTTPWithCheck((int)camDescr.PortHTTP);
                else if (oldProtocol == IPCamProtocolType.HTTP)//подставляем порт по умолчанию для СНИМКОВ (если только что не выбрали HTTP и потом опять RTSP сразу)
                    setPortHTTPWithCheck(!модельИзменилась ? ipCamSettings.Port : 80);
                else if (ipCamSettings.PortForDetector == 0)//был MJPEG
                    setPortHTTPWithCheck(80);
                                                                                                                  //подставляем порт по умолчанию для стрима
                setPortWithCheck(camDescr?.PortRTSP ?? 554);
                return;
            }
            else if (newProtocol == IPCamProtocolType.HTTP)
            {
                //подставляем порт по умолчанию для Снимков, продублированных в MJPEG, продублирован для случая первоначального зазыва
                setPortWithCheck(!модельИзменилась && oldProtocol == IPCamProtocolType.RTSP ? ipCamSettings.PortForDetector : 80);
                //подставляем порт по умолчанию для MJPEG-стриме, включенном в то и дело только что выключавшийся Детектор
                setPortHTTPWithCheck(IPCamModelHelper.IsDynacolor(newModel) ? 80 : ipCamSettings.Port);
                return;
            }
            else if (newProtocol == IPCamProtocolType.Onvif_PullPoint)
            {
                // For Onvif_PullPoint, only the detector/audio port changes: it takes the
                // description's PortHTTP, falling back to PortRTSP. The main port is untouched,
                // and any other protocol leaves all ports as they are.
                IPCamDescription camDescr = descriptionList[newModel];
                if (camDescr != null && (camDescr.PortHTTP != null || camDescr.PortRTSP != null))
                {
                    var port = camDescr.PortHTTP ?? camDescr.PortRTSP;
                    if (port != null)
                        setPortHTTPWithCheck((int)port);
                }
            }
        }

        /// <summary>
        /// Установить порт с проверкой
        /// </summary>
        private void setPortWithCheck(int port)
        {
            // Compare before writing, so the property setter runs only when the value actually
            // changes.
            if (ipCamSettings.Port != port)
                ipCamSettings.Port = port;
        }

        /// <summary>
        /// Установить порт детектора с проверкой
        /// </summary>
        private void setPortHTTPWithCheck(int port)
        {
            // One value feeds both the detector port and the audio port; the two are always set
            // together here.
            if (ipCamSettings.PortForDetector != port)
                ipCamSettings.PortForDetector = port;
            if (ipCamSettings.PortForAudio != port)
                ipCamSettings.PortForAudio = port;
        }

        /// <summary>
        /// Установить порт Onvif с проверкой
        /// </summary>
        public void SetOnvifPortWithCheck(int port)
        {
            if (ipCamSettings.PortOnvif != port)
                ipCamSettings.PortOnvif = port;
        }

        /// <summary>
        /// Функция для установления PTZ для данной модели
        /// </summary>
        public void SetPTZForModel(IPCamModelType newModel, IPCamMediaType newMediaType, Action enableOnvifPTZ)
        {
            IPCamMediaType MediaType;

            // PTZ mode priority: the description's IPPTZ, then MJPEG for Adam media types, then
            // detectPtzIndex for models with PTZ always enabled, and Нет otherwise.
            var camDescr = descriptionList[newModel];
            if (camDescr != null && camDescr.IPPTZ != null) //если в предопределенных установах для модели указанно значение PTZ
                MediaType = (IPCamMediaType)camDescr.IPPTZ;
            else if (IPCamMediaTypeHelper.IsAdam(newMediaType))
                MediaType = IPCamMediaType.MJPEG;
            else
                MediaType = IPCamModelHelper.PTZ_Enabled_Always(newModel) ? detectPtzIndex(newModel) : IPCamMediaType.Нет;
            // An ONVIF PTZ mode is handed to the caller's callback and returns before the settings
            // write, so Enabled_IPPTZ is not updated on that path.
            if (IPCamMediaTypeHelper.IsOnvifPTZ(MediaType))
            {
                enableOnvifPTZ();
                return;
            }
            // SetIpPtzInternal receives the caller's media type together with the PTZ mode and
            // runs only when the mode differs from the current one.
            if (ipCamSettings.Enabled_IPPTZ != MediaType)
                ipCamSettings.SetIpPtzInternal(newMediaType, MediaType);
        }

        /// <summary>
        /// Установить поворотный механизм
        /// </summary>
        /// <param name="value"> Флаг использования поворотного механизма </param>
        /// <param name="isGpioInUse"> Флаг использования GPIO </param>
        public void SetPTZ(bool value, bool isGpioInUse, IPCamProtocolType protocol, IPCamModelType model)
        {
            // Example: value false and isGpioInUse false give Нет, which switches PTZ off if it
            // was on. SetPTZ's value is passed as CalcIpPtz's isPtzInUse.
            IPCamMediaType ipPtz = CalcIpPtz(detectPtzIndex(model), value, isGpioInUse, version);
            if (ipCamSettings.Enabled_IPPTZ != ipPtz)
            {
                ipCamSettings.SetIpPtzInternal(ipCamSettings.MediaType, ipPtz);
                //для моделек с пресетами, если их включают ставим элементарные установки для обязательного запуска основного детектора
                if (IPCamMediaTypeHelper.IsPTZ_On(ipPtz) && !IPCamMediaTypeHelper.IsPTZ_Explicit(ipPtz))
                {
                    if (IPCamModelHelper.IsDynacolorHTTP(model, protocol))
                    {
                        if (ipCamSettings.ДетекторDynacolor_HTTP != ВклВыклType.Вкл)
                            ipCamSettings.ДетекторDynacolor_HTTP = ВклВыклType.Вкл;
                    }
                    else if (IPCamModelHelper.IsEtrovisionHTTP(model, protocol))
                    {
                        if (ipCamSettings.ДетекторEtrovision_HTTP != ВклВыклType.Вкл)
                            ipCamSettings.ДетекторEtrovision_HTTP = ВклВыклType.Вкл;
                    }
                    else if (ipCamSettings.ДетекторRTSP != ВклВыклType.Вкл)
                        ipCamSettings.ДетекторRTSP = ВклВыклType.Вкл;
                    // Dynacolor with PTZ in use also moves the detector and audio ports to 80.
                    if (value && IPCamModelHelper.IsDynacolor(model))//устанавливаем порт для получения настроек динаколора
                        setPortHTTPWithCheck(80);
                }
            }
        }

        /// <summary>
        /// Определить способ использования поворотного устройства для данной модели.
        /// Пока фал не сериализован, подглядываем сюда.
        /// </summary>
        /// <param name="model"> Модель системы</param>
        /// <returns> предполагаемый тип работы поворотного устройства</returns>
        private IPCamMediaType detectPtzIndex(IPCamModelType model)
        {
            // A described model returns its IPPTZ; without one, it falls back to MJPEG if the
            // model has an autonym and Нет otherwise. A model missing from the list gets MJPEG.
            IPCamDescription camDescr = descriptionList[model];
            if (camDescr != null)
                return camDescr.IPPTZ ?? (IPCamAliases.HasAutonym(model) ? IPCamMediaType.MJPEG : IPCamMediaType.Нет);
            return IPCamMediaType.MJPEG;
        }

        /// <summary>
        /// Neither PTZ nor GPIO gives Нет, and any mode other than Onvif_PullPoint passes through
        /// unchanged. Example: Onvif_PullPoint with GPIO only and ONVIF detector support gives
        /// ONVIF_input; without support, or with PTZ in use, the result stays Onvif_PullPoint.
        /// </summary>
        internal static IPCamMediaType CalcIpPtz(IPCamMediaType ipptz, bool isPtzInUse, bool isGpioInUse, ВерсияСервера version)
        {
            if (!isGpioInUse && !isPtzInUse)
                return IPCamMediaType.Нет;
            if (ipptz != IPCamMediaType.Onvif_PullPoint)
                return ipptz;
            if (version.IsOnvifDetectorSupported && isGpioInUse && !isPtzInUse)
                return IPCamMediaType.ONVIF_input;
            else
                return IPCamMediaType.Onvif_PullPoint;
        }
    }
}
