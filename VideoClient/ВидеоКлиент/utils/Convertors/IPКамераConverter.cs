/*
 * Decides which rows of an IP camera's property grid appear and which are read-only, for one
 * camera or for a multi-selection. GetProperties takes the descriptors from the base converter and
 * sets a batch of local boolean flags from the camera's model, protocol, description, state and
 * server version capabilities. It then walks the descriptors once, dropping hidden ones by name
 * and setting ReadOnly on others. For a single IPКамера each flag is assigned directly. For a
 * collection the flags start true and are narrowed camera by camera, so a row shows only when
 * every selected camera allows it. A Видеовход that is not an IPКамера clears many flags and ends
 * the scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using vi;
namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// Extends the sound-camera converter; GetProperties is the only member overridden here, so
    /// everything else behaves as in the base converter.
    /// </summary>
    public class IPКамераConverter : КамераСоЗвукомConverter
    {
        /// <summary>
        /// Only forms the text put on the Состояние row when StateChangeAvailable is false; it does
        /// not time or enforce anything itself.
        /// </summary>
        private const int StateChangeIntervalSeconds = 3;

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Starting set of rows; every row later kept or dropped comes from here. The final
            // foreach casts each entry to MyPropertyDescriptor, so the base must supply that type.
            var ret_val = base.GetProperties(context, value, attributes);

            // Flags default to true, so an instance of another type or an empty collection hides
            // nothing on their account. The collection branch relies on this seed because it ANDs
            // each flag with every camera.
            bool URL_Visible = true;
            bool URL2_Visible = true;
            bool Substream_Visible = true;
            bool ResolutionStrategy_Visible = true;
            bool Port_Visible = true;
            bool PortForDetector_Visible = true;
            bool MJPEG_visible = true;
            bool URL_AXIS_visible = true;
            bool Detector_AXIS_visible = true;
            bool PortMJPEG_visible = true;

            bool URL_IQeye_visible = true;

            bool URL_Garnelio_visible = true;

            bool Samsung_visible = true;
            bool RTSP_visible = true;
            bool HTTP_visible = true;
            bool HikVisionMPX_visible = true;
            bool Dynacolor_visible = true;
            bool Dynacolor_HTTP_visible = true;
            bool Brickcom_Visible = true;
            bool Sunell_Visible = true;
            bool Etrovision_HTTP_visible = true;
            bool ACTi_Visible = true;
            bool Surveon_Visible = true;
            bool NEVIO_HD_Visible = true;
            bool NewSamsung_Visible = true;

            bool AXIS_RTSP_Visible = true;
            bool ProxyVisible = true;
            bool AuthVisible = true;

            bool RTSPOnvif_visible = true;
            bool OnvifDetector_visible = true;
            bool PTZ_visible = true;
            bool OnvifDetector_visible_only = true;
            bool PTZ_Enabled_visible = true;
            bool PTZOnvif_enabled_visible = true;
            bool Onvif_visible = true;
            bool FindOnvifPTZ_visible = true;
            bool PortOnvif_visible = true;
            bool EnabledChannel_visible = true;
            bool DisabledChannel_visible = true;

            bool Sound_visible_only = true;
            bool Sound_visible = true;

            bool ChuangWe_Hunt_Visible = true;
            bool XMReg_Visible = true;
            bool DahuaReg_Visible = true;
            bool Changeable_Visible = true;
            bool OnvifUrlsRegistry_Visible = true;
            bool StateChangeAvailableCheck = true;
            bool StateChangeAvailable = true;
            bool GPIO_InPinsEnabled = true;
            bool GPIO_OutPinsEnabled = true;
            bool UseTcp_Visible_Only = true;
            bool RTSPOnvifUrl_Visible_Only = true;
            // These two start false and are only ever ORed. A single channel with IsDahuaChannel
            // or IsXmRegChannel set anywhere in the selection switches them on.
            bool ChangeDialConfigDahua_Visible = false;
            bool ChangeDialConfigXM_Visible = false;
            bool ChangeDialConfig_Visible_Only = true;
            bool UseTcp_Visible = true;
            bool PortHikDetector_visible_only = true;
            bool IsAudioBackChannelEnabled_Visible = true;
            bool PortForAudio_Visible = true;

            bool URL_Changeable = true;
            bool Protocol_Changeable = true;
            bool Connected_Check = true;
            bool OnvifDetector_Changeable = true;
            bool PTZOnvif_Changeable = true;
            bool PTZ_Enabled_Changeable = true;
            bool IsAudioBackChannelEnabled_Changeable = true;

            // Starts false, unlike most flags, so the ManyDeltaForUI row stays hidden unless a
            // camera sets it.
            bool ManyDeltaForUI = false;
            if (context.Instance is IPКамера)
            {
                IPКамера cam = (IPКамера)context.Instance;
                var description = cam.Description;
                ПользовательскиеУстановкиType уст = cam.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки();
                // Needs server support, a loaded user-settings object with ManyDelta on, and an
                // H.264 camera. A null settings object yields false rather than failing, because
                // the null test comes before the ManyDelta read.
                ManyDeltaForUI = cam.Сервер.Версия.SupportManyDeltaMode && уст != null && уст.ManyDelta && cam.IsH264;
                URL_AXIS_visible = IPCamModelHelper.IsAXIS_HTTP(cam.Model, cam.Протокол);
                URL_IQeye_visible = IPCamModelHelper.IsIQeye(cam.Model);
                URL_Garnelio_visible = IPCamModelHelper.IsGarnelio(cam.Model);
                Samsung_visible = IPCamModelHelper.IsSamsungDepricated(cam.Model);
                HikVisionMPX_visible = IPCamModelHelper.IsHikVisionMpx(cam.Model);
                Dynacolor_visible = IPCamModelHelper.IsDynacolor(cam.Model) && cam.Протокол == IPCamProtocolType.RTSP;
                Brickcom_Visible = IPCamModelHelper.IsBrickCom(cam.Model);
                ChuangWe_Hunt_Visible = IPCamModelHelper.IsGANZLikeCam(cam.Model);
                ACTi_Visible = IPCamModelHelper.IsACTi(cam.Model);
                Sunell_Visible = IPCamModelHelper.IsSunellLikeCam(cam.Model);
                NEVIO_HD_Visible = IPCamModelHelper.IsNEVIO_HD(cam.Model);
                Surveon_Visible = IPCamModelHelper.IsSurveon(cam.Model);
                NewSamsung_Visible = IPCamModelHelper.IsNewSamsung(cam.Model) && cam.Сервер.Версия.SupportVideoAnalitics;
                // The URL row is hidden where the helper reports the URL as fixed for this model
                // and description.
                URL_Visible = !IPCamModelHelper.IsURLFixed(cam.Model, description);
                URL2_Visible = IPCamModelHelper.IsRTSP(cam.Model, cam.Протокол, description) && cam.Сервер.Версия.Поддерживаем_URL2 && IPCamModelHelper.SupportUrl2(cam.Model, description);
                // In the filter, URL2_Visible governs the SubstreamEnabled row, while
                // Substream_Visible governs the URL2 row and also needs a non-empty URL2. Example:
                // URL2 empty with URL2_Visible true shows SubstreamEnabled but hides both URL2 and
                // ResolutionStrategy.
                Substream_Visible = URL_Visible && URL2_Visible && !string.IsNullOrEmpty(cam.URL2);
                ResolutionStrategy_Visible = !string.IsNullOrEmpty(cam.URL2);
                // RTSP_visible and Dynacolor_visible never both hold. When Dynacolor_visible is
                // true the PortRTSP row gives way to PortMJPEG.
                RTSP_visible = IPCamModelHelper.IsRTSPWithDetector(cam.Model, cam.Протокол, description) && !Dynacolor_visible;
                PortMJPEG_visible = Dynacolor_visible;

                // The generic port is hidden whenever a more specific port row (Garnelio, RTSP or
                // MJPEG) is shown, or for an Adam device. That way only one port field shows.
                Port_Visible = !URL_Garnelio_visible && !RTSP_visible && !PortMJPEG_visible && !cam.IsAdam;
                // PortHikDetector is shown exactly when HikVisionMPX_visible holds.
                PortHikDetector_visible_only = HikVisionMPX_visible;
                ProxyVisible = cam.ПоддерживаемПрокси;
                AuthVisible = cam.ПоддерживаемАвторизацию;
                AXIS_RTSP_Visible = cam.Model == IPCamModelType.AXISVideo;
                // ДетекторAXIS_HTTP needs URL_AXIS_visible and is withheld for the AXISSPECIAL
                // model. HTTP_visible below is cleared whenever this flag is true, so the generic
                // HTTP detector row never shows alongside it.
                Detector_AXIS_visible = URL_AXIS_visible && cam.Model != IPCamModelType.AXISSPECIAL;

                Dynacolor_HTTP_visible = IPCamModelHelper.IsDynacolorHTTP(cam.Model, cam.Протокол);
                Etrovision_HTTP_visible = IPCamModelHelper.IsEtrovisionHTTP(cam.Model, cam.Протокол);

                // Decides whether DetectorNotifycation is shown at all; Changeable_Visible below
                // separately keeps it read-only except for FalcolSmart. The generic case needs an
                // RTSP H.264 description with no explicit MediaType and a model without an autonym
                // alias.
                OnvifUrlsRegistry_Visible = cam.Сервер.Версия.Поддерживаем_DetectorNotifycation &&
                    (cam.Model == IPCamModelType.FalcolSmart || (description != null && description.IsRTSP_H264 && !description.MediaType.HasValue && !IPCamAliases.HasAutonym(cam.Model)));

                Changeable_Visible = (cam.Model == IPCamModelType.FalcolSmart);

                // True for any of the listed model families, or for a model with fixed detector
                // notification on a supporting server. It shows ДетекторВклВсегда and, through
                // RTSPOnvif_visible, hides ДетекторRTSP.
                OnvifDetector_visible = HikVisionMPX_visible || ChuangWe_Hunt_Visible || ACTi_Visible ||
                    Brickcom_Visible || Sunell_Visible || NEVIO_HD_Visible || Surveon_Visible ||
                    (cam.Сервер.Версия.Поддерживаем_DetectorNotifycation && IPCamModelHelper.IsDetectorNotifycationFixed(cam.Model));

                // ДетекторRTSP appears only for RTSP models with a detector that are covered by
                // none of the family detector rows, the analytics row or an Onvif model.
                RTSPOnvif_visible = IPCamModelHelper.IsRTSPWithDetector(cam.Model, cam.Протокол, description) &&
                    !OnvifDetector_visible && !NewSamsung_Visible && !IPCamModelHelper.IsOnvif(cam.Model);

                // PTZ_visible hides no row by itself. It makes ДетекторRTSP read-only and, through
                // EnabledChannel_visible and DisabledChannel_visible, two HTTP detector rows as
                // well. It is false for SimpleJpegUrl media, and otherwise false only when PTZ is
                // enabled without explicit IP PTZ or client commands.
                PTZ_visible = (!cam.PTZ_Enabled || IPCamMediaTypeHelper.IsPTZ_Explicit(cam.Enabled_IPPTZ) || IPCamModelHelper.IsPTZ_cmdClient(cam.Model)) &&
                    cam.MediaType != IPCamMediaType.SimpleJpegUrl;

                OnvifDetector_visible_only = IPCamModelHelper.IsOnvif(cam.Model) && cam.Сервер.Версия.IsOnvifDetectorSupported;
                // Several Changeable flags compare Состояние to Выкл, so those rows can be edited
                // only while the camera is switched off.
                OnvifDetector_Changeable = cam.Состояние == ВклВыклType.Выкл;

                HTTP_visible = IPCamModelHelper.IsHTTPWithDetector(cam.Model, cam.Протокол, description) &&
                    !Detector_AXIS_visible && !Dynacolor_HTTP_visible && !Etrovision_HTTP_visible;

                // When the camera is not off, the long list of connection and detector rows in the
                // second read-only group is locked and НайтиКамеруOnvif is dropped.
                StateChangeAvailableCheck = cam.Состояние == ВклВыклType.Выкл;
                ChangeDialConfigDahua_Visible = ChangeDialConfigDahua_Visible || cam.IsDahuaChannel;
                ChangeDialConfigXM_Visible = ChangeDialConfigXM_Visible || cam.IsXmRegChannel;
                // ПараметрыGarnelio stays editable only while the camera is connected and reports
                // no connect error.
                Connected_Check = cam.Connected && !cam.ConnectError;
                // When IsAXIS_RTSP holds, URL is still shown but made read-only.
                URL_Changeable = !IPCamModelHelper.IsAXIS_RTSP(cam.Model, cam.Протокол);

                // The null-conditional read means a missing description just gives no IP PTZ type.
                IPCamMediaType? ipPtz = description?.IPPTZ;
                // The PTZ_Enabled row needs server or client PTZ commands. It is withheld for
                // Onvif models and when the description's IP PTZ type is an ONVIF one. In those
                // cases the next line shows PTZOnvif_Enabled instead, provided the server supports
                // ONVIF.
                PTZ_Enabled_visible = (IPCamModelHelper.IsPTZ_cmdServer(cam.Model, cam.Сервер.Версия, description) || IPCamModelHelper.IsPTZ_cmdClient(cam.Model)) &&
                    !IPCamModelHelper.IsOnvif(cam.Model) && !(ipPtz.HasValue && IPCamMediaTypeHelper.IsOnvifPTZ(ipPtz.Value));
                PTZOnvif_enabled_visible = !PTZ_Enabled_visible && cam.Сервер.Версия.Поддерживаем_Onvif;
                PTZOnvif_Changeable = cam.Состояние == ВклВыклType.Выкл;

                // The three ONVIF rows share one rule: server ONVIF support and not an Adam
                // device.
                Onvif_visible = cam.Сервер.Версия.Поддерживаем_Onvif && !cam.IsAdam;
                FindOnvifPTZ_visible = cam.Сервер.Версия.Поддерживаем_Onvif && !cam.IsAdam;
                PortOnvif_visible = cam.Сервер.Версия.Поддерживаем_Onvif && !cam.IsAdam;

                XMReg_Visible = IPCamModelHelper.IsXMReg(cam.Model) || IPCamModelHelper.IsXMRegChannel(cam.Model);
                DahuaReg_Visible = IPCamModelHelper.IsDahuaReg(cam.Model) || IPCamModelHelper.IsDahuaChannel(cam.Model) || IPCamModelHelper.IsDominationDahuaEncoder(cam.Model) || IPCamModelHelper.IsDominationDahuaChannel(cam.Model);

                // PTZ_Enabled is locked for models where it is always on, and for Adam devices.
                PTZ_Enabled_Changeable = !IPCamModelHelper.PTZ_Enabled_Always(cam.Model) && !cam.IsAdam;

                Sound_visible = IPCamModelHelper.IsCamWithSound(cam.Model, cam.Сервер.Версия, cam.Протокол, description);
                // ДекодерЗвука needs the sound rows to be shown, an HTTP-type transport, and sound
                // currently on.
                Sound_visible_only = Sound_visible && (IPCamModelHelper.IsAXIS_HTTP(cam.Model, cam.Протокол) || cam.Протокол == IPCamProtocolType.HTTP) && cam.СостояниеЗвука == ВклВыклType.Вкл;

                MJPEG_visible = IPCamModelHelper.IsSupportMJPEG(cam.Model, description);
                // Протокол can be changed unless the model is IsBewardN on a server lacking that
                // model's MJPEG support.
                Protocol_Changeable = !IPCamModelHelper.IsBewardN(cam.Model) || cam.Сервер.Версия.Поддерживаем_Beward_N_MJPEG;

                // Camera-level throttle. When it is false the Состояние row is locked and given
                // the interval message.
                StateChangeAvailable = cam.StateChangeAvailable;

                GPIO_InPinsEnabled = cam.GPIO.InPinsEnabled;
                GPIO_OutPinsEnabled = cam.GPIO.OutPinsEnabled;

                // The UseTcp row is shown for RTSP H.264 media on servers with TCP support;
                // UseTcp_Visible_Only then decides whether it can be edited.
                UseTcp_Visible = cam.Сервер.Версия.IsUseTcpSupported && IPCamMediaTypeHelper.IsRTSP_H264(cam.MediaType, description);
                UseTcp_Visible_Only = UseTcp_Visible;

                // An explicit transport other than AUTO locks UseTcp. AUTO leaves it editable,
                // except on a TVT intercom with bidirectional audio on. Example: AUTO, TVT
                // intercom, audio Вкл gives false, so UseTcp is read-only.
                if (UseTcp_Visible_Only)
                {
                    RTSPTransportType? rtsp_transport = description?.RTSPTransport;
                    // A null description or a null transport counts as AUTO.
                    if ((rtsp_transport ?? RTSPTransportType.AUTO) == RTSPTransportType.AUTO)
                    {
                        if (cam.IsTVTIntercom)
                            UseTcp_Visible_Only = cam.IsBidirectionalAudioEnabled != ВклВыклType.Вкл;
                    }
                        
                    else
                        UseTcp_Visible_Only = false;
                }

                // Controls the AnalyticsRecTimeshift row; Adam devices never show it.
                RTSPOnvifUrl_Visible_Only = cam.Сервер.Версия.IsVideoAnalyticsForestallingSupported && !cam.IsAdam;

                // The OnvifEventsUrl row follows a single server setting rather than the camera.
                ChangeDialConfig_Visible_Only = cam.Сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК;

                // Shows the back-channel row for IsBewardIntercom models on servers with Onvif2
                // support, or for TVT intercoms on servers supporting them. Because && binds
                // tighter than ||, the TVT pair is evaluated as one unit.
                IsAudioBackChannelEnabled_Visible = (IPCamModelHelper.IsBewardIntercom(cam.Model) && cam.Сервер.Версия.Поддерживаем_Onvif2) || cam.IsTVTIntercom && cam.Сервер.Версия.IsTVTInterComSupported;
                // For IsBewardIntercom models the row is shown but always locked. Other models can
                // edit it only while the camera is off.
                IsAudioBackChannelEnabled_Changeable = !IPCamModelHelper.IsBewardIntercom(cam.Model) && cam.Состояние == ВклВыклType.Выкл;
                // PortForAudio needs the back-channel row shown, bidirectional audio on and an
                // IsBewardIntercom model.
                PortForAudio_Visible = IsAudioBackChannelEnabled_Visible && cam.IsBidirectionalAudioEnabled == ВклВыклType.Вкл && IPCamModelHelper.IsBewardIntercom(cam.Model);

            }
            else if (context.Instance is System.Collections.ICollection)
            {
                // Multi-selection: from here flags are combined across the selected items.
                System.Collections.ICollection list = (System.Collections.ICollection)context.Instance;
                // ManyDeltaForUI is taken from the first Видеовход only. OfType skips elements of
                // other types here, unlike the loop below.
                var firstVideoInput = list.OfType<Видеовход>().FirstOrDefault();
                if (firstVideoInput != null)
                {
                    ПользовательскиеУстановкиType уст = firstVideoInput.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки();
                    ManyDeltaForUI = firstVideoInput.Сервер.Версия.SupportManyDeltaMode && уст != null && уст.ManyDelta && firstVideoInput.IsH264;
                }
                // The foreach cast requires every element to be a Видеовход; an element of another
                // type throws InvalidCastException.
                foreach (Видеовход item in list)
                {
                    // A Видеовход that is not an IPКамера gives null here and goes to the else
                    // branch.
                    IPКамера cam = item as IPКамера;
                    var description = cam?.Description;
                    if (cam != null)
                    {
                        // From here on each flag is ANDed with the current camera. Example: three
                        // cameras where only two are Garnelio leave URL_Garnelio_visible false.
                        URL_AXIS_visible = URL_AXIS_visible && IPCamModelHelper.IsAXIS_HTTP(cam.Model, cam.Протокол);
                        URL_IQeye_visible = URL_IQeye_visible && IPCamModelHelper.IsIQeye(cam.Model);
                        URL_Garnelio_visible = URL_Garnelio_visible && IPCamModelHelper.IsGarnelio(cam.Model);
                        Samsung_visible = Samsung_visible && IPCamModelHelper.IsSamsungDepricated(cam.Model);
                        HikVisionMPX_visible = HikVisionMPX_visible && IPCamModelHelper.IsHikVisionMpx(cam.Model);
                        Dynacolor_visible = Dynacolor_visible && IPCamModelHelper.IsDynacolor(cam.Model) && cam.Протокол == IPCamProtocolType.RTSP;
                        Brickcom_Visible = Brickcom_Visible && IPCamModelHelper.IsBrickCom(cam.Model);
                        ChuangWe_Hunt_Visible = ChuangWe_Hunt_Visible && IPCamModelHelper.IsGANZLikeCam(cam.Model);
                        ACTi_Visible = ACTi_Visible && IPCamModelHelper.IsACTi(cam.Model);
                        Sunell_Visible = Sunell_Visible && IPCamModelHelper.IsSunellLikeCam(cam.Model);
                        NEVIO_HD_Visible = NEVIO_HD_Visible && IPCamModelHelper.IsNEVIO_HD(cam.Model);
                        Surveon_Visible = Surveon_Visible && IPCamModelHelper.IsSurveon(cam.Model);
                        NewSamsung_Visible = NewSamsung_Visible && IPCamModelHelper.IsNewSamsung(cam.Model) && cam.Сервер.Версия.SupportVideoAnalitics;
                        URL_Visible = URL_Visible && !IPCamModelHelper.IsURLFixed(cam.Model, description);
                        URL2_Visible = URL2_Visible && IPCamModelHelper.IsRTSP(cam.Model, cam.Протокол, cam.Description) && cam.Сервер.Версия.Поддерживаем_URL2 && IPCamModelHelper.SupportUrl2(cam.Model, description);
                        Substream_Visible = Substream_Visible && URL_Visible && URL2_Visible && !string.IsNullOrEmpty(cam.URL2);
                        ResolutionStrategy_Visible = ResolutionStrategy_Visible && !string.IsNullOrEmpty(cam.URL2);
                       
                        // One switched-on camera is enough to lock the state-dependent rows for
                        // the whole selection.
                        StateChangeAvailableCheck = StateChangeAvailableCheck && cam.Состояние == ВклВыклType.Выкл;
                        ChangeDialConfigXM_Visible = ChangeDialConfigXM_Visible || item.IsXmRegChannel;
                        ChangeDialConfigDahua_Visible = ChangeDialConfigDahua_Visible || item.IsDahuaChannel;
                        URL_Changeable = URL_Changeable && !IPCamModelHelper.IsAXIS_RTSP(cam.Model, cam.Протокол);

                        // Uses the running Dynacolor_visible, already narrowed by this camera, so
                        // the exclusion matches the single-camera rule.
                        RTSP_visible = RTSP_visible && IPCamModelHelper.IsRTSPWithDetector(cam.Model, cam.Протокол, description) && !Dynacolor_visible;
                        PortMJPEG_visible = PortMJPEG_visible && Dynacolor_visible;

                        // The same one-port-field rule, applied to the running flags.
                        Port_Visible = Port_Visible && !URL_Garnelio_visible && !RTSP_visible && !PortMJPEG_visible && !item.IsAdam;
                        PortHikDetector_visible_only = PortHikDetector_visible_only && HikVisionMPX_visible;
                        ProxyVisible = ProxyVisible && cam.ПоддерживаемПрокси;
                        AuthVisible = AuthVisible && cam.ПоддерживаемАвторизацию;
                        AXIS_RTSP_Visible = AXIS_RTSP_Visible && cam.Model == IPCamModelType.AXISVideo;
                        Detector_AXIS_visible = Detector_AXIS_visible && URL_AXIS_visible && cam.Model != IPCamModelType.AXISSPECIAL;

                        Dynacolor_HTTP_visible = Dynacolor_HTTP_visible && IPCamModelHelper.IsDynacolorHTTP(cam.Model, cam.Протокол);
                        Etrovision_HTTP_visible = Etrovision_HTTP_visible && IPCamModelHelper.IsEtrovisionHTTP(cam.Model, cam.Протокол);

                        OnvifUrlsRegistry_Visible = OnvifUrlsRegistry_Visible && cam.Сервер.Версия.Поддерживаем_DetectorNotifycation &&
                            (cam.Model == IPCamModelType.FalcolSmart || (description != null && description.IsRTSP_H264 && !description.MediaType.HasValue && !IPCamAliases.HasAutonym(cam.Model)));

                        Changeable_Visible = Changeable_Visible && (cam.Model == IPCamModelType.FalcolSmart);

                        // Unlike most flags, this one is not ANDed with its own previous value. It
                        // is recomputed on each pass from the running family flags and the current
                        // camera.
                        OnvifDetector_visible = HikVisionMPX_visible || ChuangWe_Hunt_Visible || ACTi_Visible || Brickcom_Visible ||
                            Sunell_Visible || NEVIO_HD_Visible || Surveon_Visible ||
                                ((item.Сервер.Версия.Поддерживаем_DetectorNotifycation && IPCamModelHelper.IsDetectorNotifycationFixed(cam.Model)));

                        RTSPOnvif_visible = RTSPOnvif_visible && IPCamModelHelper.IsRTSPWithDetector(cam.Model, cam.Протокол, description) &&
                            !OnvifDetector_visible && !NewSamsung_Visible && !IPCamModelHelper.IsOnvif(cam.Model);

                        PTZ_visible = PTZ_visible && (!cam.PTZ_Enabled || IPCamMediaTypeHelper.IsPTZ_Explicit(cam.Enabled_IPPTZ) || IPCamModelHelper.IsPTZ_cmdClient(cam.Model)) &&
                            cam.MediaType != IPCamMediaType.SimpleJpegUrl;

                        OnvifDetector_visible_only = OnvifDetector_visible_only && IPCamModelHelper.IsOnvif(cam.Model) && item.Сервер.Версия.IsOnvifDetectorSupported;
                        OnvifDetector_Changeable = OnvifDetector_Changeable && cam.Состояние == ВклВыклType.Выкл;

                        HTTP_visible = HTTP_visible && IPCamModelHelper.IsHTTPWithDetector(cam.Model, cam.Протокол, description) &&
                            !Detector_AXIS_visible && !Dynacolor_HTTP_visible && !Etrovision_HTTP_visible;

                        Connected_Check = Connected_Check && cam.Connected && !cam.ConnectError;

                        PTZ_Enabled_visible = PTZ_Enabled_visible && (IPCamModelHelper.IsPTZ_cmdServer(cam.Model, cam.Сервер.Версия, cam.Description) || IPCamModelHelper.IsPTZ_cmdClient(cam.Model)) && !IPCamModelHelper.IsOnvif(cam.Model);
                        PTZ_Enabled_Changeable = PTZ_Enabled_Changeable && !IPCamModelHelper.PTZ_Enabled_Always(cam.Model) && !cam.IsAdam;

                        Sound_visible = Sound_visible && IPCamModelHelper.IsCamWithSound(cam.Model, item.Сервер.Версия, cam.Протокол, cam.Description);
                        Sound_visible_only = Sound_visible_only && Sound_visible && IPCamModelHelper.IsAXIS_HTTP(cam.Model, cam.Протокол) &&
                            (cam.СостояниеЗвука == ВклВыклType.Вкл);

                        MJPEG_visible = MJPEG_visible && IPCamModelHelper.IsSupportMJPEG(cam.Model, description);
                        Protocol_Changeable = Protocol_Changeable && (!IPCamModelHelper.IsBewardN(cam.Model) || item.Сервер.Версия.Поддерживаем_Beward_N_MJPEG);

                        StateChangeAvailable = StateChangeAvailable && cam.StateChangeAvailable;

                        GPIO_InPinsEnabled = GPIO_InPinsEnabled && cam.GPIO.InPinsEnabled;
                        GPIO_OutPinsEnabled = GPIO_OutPinsEnabled && cam.GPIO.OutPinsEnabled;

                        // Any selection holding an IPКамера drops these four ONVIF rows, so they
                        // appear only in the single-camera branch.
                        PTZOnvif_enabled_visible = false;
                        Onvif_visible = false;
                        FindOnvifPTZ_visible = false;
                        PortOnvif_visible = false;

                        XMReg_Visible = XMReg_Visible && (IPCamModelHelper.IsXMReg(cam.Model) || IPCamModelHelper.IsXMRegChannel(cam.Model));
                        DahuaReg_Visible = DahuaReg_Visible && (IPCamModelHelper.IsDahuaReg(cam.Model) || IPCamModelHelper.IsDahuaChannel(cam.Model) || IPCamModelHelper.IsDominationDahuaEncoder(cam.Model) || IPCamModelHelper.IsDominationDahuaChannel(cam.Model));

                        UseTcp_Visible = UseTcp_Visible && cam.Сервер.Версия.IsUseTcpSupported && IPCamMediaTypeHelper.IsRTSP_H264(cam.MediaType, cam.Description);

                        // A per-camera copy of the UseTcp editability rule, then ANDed into the
                        // running flag. One locked camera locks UseTcp for the whole selection.
                        bool useTcpChangeable = UseTcp_Visible;
                        if (useTcpChangeable)
                        {
                            RTSPTransportType? rtsp_transport = description?.RTSPTransport;
                            if ((rtsp_transport ?? RTSPTransportType.AUTO) == RTSPTransportType.AUTO)
                            {
                                if (cam.IsTVTIntercom)
                                    useTcpChangeable = cam.IsBidirectionalAudioEnabled != ВклВыклType.Вкл;
                            }

                            else
                                useTcpChangeable = false;
                        }
                        UseTcp_Visible_Only = UseTcp_Visible_Only && useTcpChangeable;

                        RTSPOnvifUrl_Visible_Only = RTSPOnvifUrl_Visible_Only && item.Сервер.Версия.IsVideoAnalyticsForestallingSupported && !cam.IsAdam;

                        ChangeDialConfig_Visible_Only = item.Сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК;

                        IsAudioBackChannelEnabled_Visible = IsAudioBackChannelEnabled_Visible && ((IPCamModelHelper.IsBewardIntercom(cam.Model) && cam.Сервер.Версия.Поддерживаем_Onvif2) || cam.IsTVTIntercom && cam.Сервер.Версия.IsTVTInterComSupported);
                        IsAudioBackChannelEnabled_Changeable = IsAudioBackChannelEnabled_Changeable && !IPCamModelHelper.IsBewardIntercom(cam.Model) && cam.Состояние == ВклВыклType.Выкл;
                        PortForAudio_Visible = PortForAudio_Visible && IsAudioBackChannelEnabled_Visible && cam.IsBidirectionalAudioEnabled == ВклВыклType.Вкл && IPCamModelHelper.IsBewardIntercom(cam.Model);
                    }
                    else
                    {
                        // Flags not listed here keep whatever earlier cameras left, and break
                        // stops later items from being examined. PortForDetector_Visible is
                        // cleared only here, so PortForDetector is hidden only for such mixed
                        // selections.
                        URL_AXIS_visible = false;
                        URL_IQeye_visible = false;
                        URL_Garnelio_visible = false;
                        Samsung_visible = false;
                        HikVisionMPX_visible = false;
                        Dynacolor_visible = false;
                        StateChangeAvailableCheck = false;
                        URL_Changeable = false;
                        Connected_Check = false;
                        Sound_visible = false;
                        Sound_visible_only = false;
                        RTSP_visible = false;
                        PortForDetector_Visible = false;
                        Port_Visible = false;
                        ProxyVisible = false;
                        AuthVisible = false;
                        MJPEG_visible = false;
                        Dynacolor_HTTP_visible = false;
                        Etrovision_HTTP_visible = false;
                        PTZOnvif_enabled_visible = false;
                        Onvif_visible = false;
                        FindOnvifPTZ_visible = false;
                        RTSPOnvifUrl_Visible_Only = false;
                        break;
                    }
                }
            }
            // These two rows reuse PTZ_visible for their read-only test.
            EnabledChannel_visible = PTZ_visible;
            DisabledChannel_visible = PTZ_visible;

            // A fresh collection that starts empty; kept descriptors are added in base order.
            PropertyDescriptorCollection filteredCollection = new PropertyDescriptorCollection(null);
            // Each descriptor passes two stages: name checks that skip hidden rows with continue,
            // then read-only marking. This method only ever sets ReadOnly to true, never back to
            // false.
            foreach (MyPropertyDescriptor item in ret_val)
            {
                if (!ManyDeltaForUI && (item.Name == "ManyDeltaForUI"))
                    continue;
                if (!URL_Visible && (item.Name == "URL"))
                    continue;
                if (!URL2_Visible && (item.Name == "SubstreamEnabled"))
                    continue;
                if (!Substream_Visible && (item.Name == "URL2"))
                    continue;
                if (!ResolutionStrategy_Visible && (item.Name == "ResolutionStrategy"))
                    continue;
                if (!MJPEG_visible && (item.Name == "Протокол"))
                    continue;

                // ДетекторAXIS_HTTP is dropped by either this check or the next one.
                if (!URL_AXIS_visible && (item.Name == "URL_AXIS" || item.Name == "ДетекторAXIS_HTTP"))
                    continue;
                if (!Detector_AXIS_visible && (item.Name == "ДетекторAXIS_HTTP"))
                    continue;
                if (!Dynacolor_HTTP_visible && (item.Name == "ДетекторDynacolor_HTTP"))
                    continue;
                if (!Etrovision_HTTP_visible && (item.Name == "ДетекторEtrovision_HTTP"))
                    continue;
                if (!Onvif_visible && (item.Name == "ПараметрыOnvif"))
                    continue;

                if (!FindOnvifPTZ_visible && (item.Name == "НайтиКамеруOnvif"))
                    continue;
                if (!PortOnvif_visible && (item.Name == "PortOnvif"))
                    continue;
                if (!XMReg_Visible && (item.Name == "XMAlarmDetectorWrap"))
                    continue;
                if (!DahuaReg_Visible && (item.Name == "DahuaAlarmDetector"))
                    continue;
                if (!RTSPOnvif_visible && (item.Name == "ДетекторRTSP"))
                    continue;
                if (!OnvifDetector_visible_only && (item.Name == "OnvifDetector"))
                    continue;
                if (!HTTP_visible && (item.Name == "ДетекторHTTP"))
                    continue;
                if (!OnvifDetector_visible && (item.Name == "ДетекторВклВсегда"))
                    continue;
                if (!URL_IQeye_visible && (item.Name == "URL_IQeye" || item.Name == "ДетекторIQ"))
                    continue;
                if (!URL_Garnelio_visible && (item.Name == "URL_Garnelio" || item.Name == "ДетекторGarnelio" || item.Name == "ПараметрыGarnelio"))
                    continue;
                if (!Samsung_visible && (item.Name == "ДетекторSamsung"))
                    continue;

                if (!Port_Visible && (item.Name == "Port"))
                    continue;
                if (!RTSP_visible && (item.Name == "PortRTSP"))
                    continue;
                if (!PortForDetector_Visible && (item.Name == "PortForDetector"))
                    continue;
                if (!PortMJPEG_visible && (item.Name == "PortMJPEG"))
                    continue;

                if (!ProxyVisible && (item.Name == "UseProxy"))
                    continue;
                if (!AuthVisible && (item.Name == "УчётнаяЗапись"))
                    continue;

                if (!AXIS_RTSP_Visible && (item.Name == "Настройки_AXIS_Media_Control"))
                    continue;
                if (!Sound_visible && (item.Name == "ПраваЗвука" || item.Name == "ВыводитьЗвук" || item.Name == "СостояниеЗвука"))
                    continue;
                if (!Sound_visible_only && item.Name == "ДекодерЗвука")
                    continue;
                if (!PortHikDetector_visible_only && (item.Name == "PortHikDetector"))
                    continue;
                if (!PTZ_Enabled_visible && (item.Name == "PTZ_Enabled"))
                    continue;
                if (!PTZOnvif_enabled_visible && (item.Name == "PTZOnvif_Enabled"))
                    continue;

                if (!OnvifUrlsRegistry_Visible && (item.Name == "DetectorNotifycation"))
                    continue;
                if (!NewSamsung_Visible && (item.Name == "ДетекторSamsungAnalitycs"))
                    continue;
                // IP_forInfo is always dropped, whatever the flags.
                if (item.Name == "IP_forInfo")
                    continue;
                if (!GPIO_InPinsEnabled && (item.Name == "GPIONumInPins"))
                    continue;
                if (!GPIO_OutPinsEnabled && (item.Name == "GPIONumOutPins"))
                    continue;
                if (!UseTcp_Visible && item.Name == "UseTcp")
                    continue;
                if (!RTSPOnvifUrl_Visible_Only && item.Name == "AnalyticsRecTimeshift")
                    continue;
                if (!ChangeDialConfig_Visible_Only && item.Name == "OnvifEventsUrl")
                    continue;
                if (!IsAudioBackChannelEnabled_Visible && item.Name == "IsBidirectionalAudioEnabled")
                    continue;
                if (!PortForAudio_Visible && item.Name == "PortForAudio")
                    continue;
                // НайтиКамеруOnvif is also hidden while any selected camera is not off, besides
                // the ONVIF checks above.
                if (!StateChangeAvailableCheck && item.Name == "НайтиКамеруOnvif")
                    continue;

                // First read-only group: rows locked by their own Changeable or visibility flag,
                // regardless of camera state.
                if ((!URL_Changeable && item.Name == "URL") ||
                    (!PTZ_visible && item.Name == "ДетекторRTSP") ||
                    (!OnvifDetector_Changeable && item.Name == "OnvifDetector") ||
                    (!PTZOnvif_Changeable && item.Name == "PTZOnvif_Enabled") ||
                    (!EnabledChannel_visible && item.Name == "ДетекторDynacolor_HTTP") ||
                    (!DisabledChannel_visible && item.Name == "ДетекторEtrovision_HTTP") ||
                    (!Changeable_Visible && item.Name == "DetectorNotifycation") ||
                    (!Protocol_Changeable && item.Name == "Протокол") ||
                    (!UseTcp_Visible_Only && item.Name == "UseTcp") ||
                    (!IsAudioBackChannelEnabled_Changeable && item.Name == "IsBidirectionalAudioEnabled"))
                {
                    item.ReadOnly = true;
                }
                else if (!StateChangeAvailableCheck &&
                    (item.Name == "URL_AXIS" ||
                    item.Name == "URL_IQeye" ||
                    item.Name == "URL_Garnelio" ||
                    item.Name == "URL" ||
                    item.Name == "URL2" ||
                    item.Name == "SubstreamEnabled" ||
                    item.Name == "GPIONumInPins" ||
                    item.Name == "GPIONumOutPins" ||
                    item.Name == "IP" ||
                    item.Name == "Port" ||
                    item.Name == "PortForDetector" ||
                    item.Name == "PortRTSP" ||
                    item.Name == "PortMJPEG" ||
                    item.Name == "Timeout" ||
                    item.Name == "ДетекторAXIS_HTTP" ||
                    item.Name == "ДетекторIQ" ||
                    item.Name == "ДетекторGarnelio" ||
                    item.Name == "ДетекторSamsung" ||
                    item.Name == "ДетекторRTSP" ||
                    item.Name == "ДетекторHTTP" ||
                    item.Name == "ДетекторDynacolor_HTTP" ||
                    item.Name == "ДетекторEtrovision_HTTP" ||
                    item.Name == "Model" ||
                    item.Name == "UseProxy" ||
                    item.Name == "УчётнаяЗапись" ||
                    item.Name == "Протокол" ||
                    item.Name == "PortHikDetector" ||
                    item.Name == "PTZ_Enabled" ||
                    item.Name == "DetectorNotifycation" ||
                    item.Name == "НайтиКамеруOnvif" ||
                    item.Name == "ДетекторSamsungAnalitycs" ||
                    item.Name == "UseTcp"))
                {
                    // Reached only when the first group did not match. While any selected camera
                    // is not off, every connection, port, detector and model row in this list is
                    // locked.
                    item.ReadOnly = true;
                }
                else if ((!Connected_Check && item.Name == "ПараметрыGarnelio") ||
                    (!PTZ_Enabled_Changeable && item.Name == "PTZ_Enabled"))
                {
                    // ПараметрыGarnelio needs a live connection; PTZ_Enabled falls back here to
                    // its own changeability rule.
                    item.ReadOnly = true;
                }
                else if (!StateChangeAvailable && item.Name == "Состояние")
                {
                    // Because of the else-if chain, this text is set only when no earlier group
                    // matched. Состояние appears in none of them, so the text is set whenever
                    // StateChangeAvailable is false.
                    item.setDescription("Изменение состояния камеры возможо не чаще одного раза в " + StateChangeIntervalSeconds + " секунд.");
                    item.ReadOnly = true;
                }

                // Runs after the chain above and apart from it. Any Dahua or XM registration
                // channel in the selection locks the addressing, credential, RTSP detector and
                // audio-decoder rows.
                if (ChangeDialConfigDahua_Visible || ChangeDialConfigXM_Visible)
                {
                    if ((item.Name == "URL" ||
                        item.Name == "URL2" ||
                        item.Name == "SubstreamEnabled" ||
                        item.Name == "IP" ||
                        item.Name == "Port" ||
                        item.Name == "PortForDetector" ||
                        item.Name == "PortRTSP" ||
                        item.Name == "ДетекторRTSP" ||
                        item.Name == "УчётнаяЗапись" ||
                        item.Name == "PortOnvif" ||
                        item.Name == "PTZOnvif_Enabled" ||
                        item.Name == "ДекодерЗвука"))
                        item.ReadOnly = true;
                }
                // XM registration channels additionally lock PTZ_Enabled.
                if (ChangeDialConfigXM_Visible == true)
                    {
                        if (item.Name == "PTZ_Enabled")
                            item.ReadOnly = true;
                    }
                // НайтиКамеруOnvif is left out whenever either dial-config flag is set; every
                // other descriptor that survived the checks is added.
                if (!(ChangeDialConfigDahua_Visible || ChangeDialConfigXM_Visible)
                    || item.Name != "НайтиКамеруOnvif")
                    filteredCollection.Add(item);
            }
            // Rows keep the base order; only the hidden ones are missing.
            return filteredCollection;
        }
    }
}
