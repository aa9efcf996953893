
/*
 * Sorts IP camera model values into vendor families and answers capability questions about them.
 * It decides whether a server version supports a model, which transport (HTTP or RTSP) a model
 * uses, and whether it has PTZ, sound, detector events, a fixed URL or an MJPEG fallback. Most
 * family checks go through IPCamAliases.AliasesEqual, so aliases of a base model are grouped with
 * it; a few compare exact enum values instead. Wherever an IPCamDescription is passed and carries
 * the field in question, that description decides and the hard-coded model lists are skipped.
 * Supported, IPCamProtocol and CanUseProxy are built from the smaller predicates, so editing one
 * family predicate changes every answer that uses it.
 */
namespace vi
{
    public static class IPCamModelHelper
    {
        /// <summary>
        /// Returns false as soon as one rule rejects the model and true only if every rule passes.
        /// The rules are checked in order: a description entry, then the per-family version flags,
        /// then the XMReg gate, and last the deprecated list.
        /// </summary>
        public static bool Supported(this IPCamModelType model, ВерсияСервера version, IPCamDescriptionList descriptionList)
        {
            // A non-null description entry for the model settles the answer by itself. When that
            // happens, none of the version flags or the deprecated list below are consulted.
            if (descriptionList != null)
            {
                var desc = descriptionList[model];
                if (desc != null)
                {
                    return desc.Supported(version);
                }
            }

            if (!version.ПоддерживаемGarnelio && model.IsGarnelio())
                return false;
            if (!version.ПоддерживаемIPКамерыHikVision892 && model == IPCamModelType.HikVision_892)
                return false;
            if (!version.ПоддерживаемHikMpx && model.IsHikVisionMpx())
                return false;
            // When the server lacks RTSP support, an RTSP model is rejected only if it also has no
            // MJPEG fallback. By this point a non-null description entry would already have
            // returned above.
            if (!version.ПоддерживаемIPКамерыRTSP)
                if (IsRTSP(model, IPCamProtocolType.RTSP, descriptionList?[model]))
                    if (!IsSupportMJPEG(model, descriptionList?[model]))
                        return false;

            if (!version.ПоддерживаемDYNACOLOR && model.IsDynacolor())
                return false;
            // The RTSP argument is fixed, so this rejects both the Beward_N13100 and RVi_IPC11
            // alias groups whenever the Beward_N flag is off.
            if (!version.ПоддерживаемBeward_N && IsBewardN_RTSP_Like(model, IPCamProtocolType.RTSP))
                return false;
            // MicroDigital and BrickCom share one version flag. Panasonic_WV, which
            // IsMicroDigitalLikeCam groups with them, has its own flag on the next check.
            if (!version.ПоддерживаемMicroDigitalИBrickCom)
                if (model.IsMicroDigital() || model.IsBrickCom())
                    return false;
            if (!version.ПоддерживаемPanasonic_WV && model.IsPanasonic_WV())
                return false;

            if (!version.ПоддерживаемGANZ && IsGANZLikeCam(model))
                return false;

            if (!version.ПоддерживаемACTi_TCM && model.IsACTi())
                return false;

            if (!version.ПоддерживаемHUNT && IsHUNTLikeCam(model))
                return false;

            if (!version.ПоддерживаемSunell && IsSunellLikeCam(model))
                return false;
            if (!version.ПоддерживаемEtrovision && model.IsEtrovision())
                return false;

            if (!version.ПоддерживаемSony && model.IsSony())
                return false;

            if (!version.ПоддерживаемNEVIO_HD && model.IsNEVIO_HD())
                return false;

            if (!version.ПоддерживаемSurveon && model.IsSurveon())
                return false;

            if (!version.Поддерживаем_IP_Dahua && model.IsDahua())
                return false;
             if (!version.Поддерживаем_НовыеSamsung && model.IsNewSamsung())
                return false;

            // XMReg and XMReg_multicast are gated by their own flag. The channel variants tested
            // by IsXMRegChannel are not checked here.
            if (IsXMReg(model))
            {
                if (!version.Поддерживаем_XMRegistrator)
                    return false;
            }



            // Runs after all flag checks and rejects a listed model whatever the server version
            // is. Because the description path returns earlier, a model with a description entry
            // never reaches this check.
            if (IsDepricated(model))
                return false;

            return true;
        }

        /// <summary>
        /// The raw value 0 counts as unknown, alongside the two explicit unknown MJpeg and
        /// RTSP_H264 members.
        /// </summary>
        public static bool IsUnknow(this IPCamModelType value)
        {
            return value == 0 || value == IPCamModelType.Неизвестная_MJpeg || value == IPCamModelType.Неизвестная_RTSP_H264;
        }

        /// <summary>
        /// Uses exact equality, not aliases, so an alias of a listed model is not treated as
        /// deprecated. Unlike most helpers here, this is not an extension method.
        /// </summary>
        public static bool IsDepricated(IPCamModelType value)
        {
            return value == IPCamModelType.AXIS_207
                   || value == IPCamModelType.AXIS_223M
                   || value == IPCamModelType.AXIS_211M
                   || value == IPCamModelType.AXIS_206
                   || value == IPCamModelType.AXIS_207MW
                   || value == IPCamModelType.AXIS_M1011
                   || value == IPCamModelType.Samsung_Depricated
                   || value == IPCamModelType.Sunell_PTZ_Depricated
                   || value == IPCamModelType.RVi_PTZ_Depricated
                   || value == IPCamModelType._3S_Vision
                   || value == IPCamModelType.Beward_BD_Серия
                   || value == IPCamModelType.Beward_N13100
                   || value == IPCamModelType.EverFocus_NEVIO_HD
                   || value == IPCamModelType.EverFocus_HD_Series
                   || value == IPCamModelType.Evidence_Dome_M2
                   || value == IPCamModelType.Evidence_Apix_Box
                   || value == IPCamModelType.HikVision_892
                   || value == IPCamModelType.HikVision_Mpx
                   || value == IPCamModelType.J2000_B_D_P
                   || value == IPCamModelType.J2000_C
                   || value == IPCamModelType.J2000_SD
                   || value == IPCamModelType.Panasonic_WV_SP30X
                   || value == IPCamModelType.RVi_IPC_21_31
                   || value == IPCamModelType.RVi_IPC11
                   || value == IPCamModelType.Dahua
                   || value == IPCamModelType.Hunt
                   || value == IPCamModelType.LTV_IP
                   || value == IPCamModelType.Sunell
                   || value == IPCamModelType.ACTi_TCM
                   || value == IPCamModelType.DYNACOLOR
                   || value == IPCamModelType.Etrovision
                   || value == IPCamModelType.ITX
                   || value == IPCamModelType.Samsung
                   || value == IPCamModelType.Sony;
        }

        /// <summary>
        /// With C# precedence (&amp;&amp; binds tighter than ||), AXIS, AXIS_PTZ and AXIS_M1011
        /// match only with HTTP. AXIS_207, 223M, 211M, 206 and 207MW match with any protocol.
        /// </summary>
        public static bool IsAXIS_HTTP(IPCamModelType value, IPCamProtocolType protocol)
        {
            return ((value == IPCamModelType.AXIS) || (value == IPCamModelType.AXIS_PTZ)) && protocol == IPCamProtocolType.HTTP
                   ||
                   ((value == IPCamModelType.AXIS_207)
                    || (value == IPCamModelType.AXIS_223M)
                    || (value == IPCamModelType.AXIS_211M)
                    || (value == IPCamModelType.AXIS_206)
                    || (value == IPCamModelType.AXIS_207MW))
                   || (value == IPCamModelType.AXIS_M1011) && ((protocol == IPCamProtocolType.HTTP));
        }

        public static bool IsPTZ_cmdClient(this IPCamModelType value)
        {
            return value == IPCamModelType.AXIS_PTZ;
        }

        /// <summary>
        /// Counts AXIS_PTZ and any alias of J2000_SD.
        /// </summary>
        public static bool PTZ_Enabled_Always(this IPCamModelType value)
        {
            return IsPTZ_cmdClient(value) || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD);
        }

        /// <summary>
        /// Resolves PTZ in three stages. First, the listed alias groups return true, Dahua and
        /// RVi_IPC_21_31 only when their PTZ flag is set. Next, each of the six named families
        /// returns its own version flag. Last, the description's IPPTZ value decides. Example: a
        /// Dahua model with Поддерживаем_DahuaPTZ off fails the first stage; IsDahua is not in the
        /// second stage, so the result depends on desc.IPPTZ.
        /// </summary>
        public static bool IsPTZ_cmdServer(this IPCamModelType value, ВерсияСервера версия, IPCamDescription desc)
        {
            if (IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell_PTZ_Depricated)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_PTZ_Depricated)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD)
                || (IPCamAliases.AliasesEqual(value, IPCamModelType.Dahua) && версия.Поддерживаем_DahuaPTZ)
                || (IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC_21_31) && версия.Поддерживаем_RViPTZ)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell)
            )
                return true;


            if (IsDynacolor(value))
                return версия.ПоддерживаемPTZ_ipCams;
            if (IsPanasonic_WV(value))
                return версия.ПоддерживаемPTZ_ipCams;
            if (IsEtrovision(value))
                return версия.Поддерживаем_EtrovisionPTZ;
            if (IsSony(value))
                return версия.Поддерживаем_SonyPTZ;
            if (IsOnvif(value))
                return версия.Поддерживаем_Onvif;
            if (IsNewSamsung(value))
                return версия.Поддерживаем_SamsungPTZ;

            // A null description, or one with no IPPTZ value, yields false.
            return desc != null && desc.IPPTZ.HasValue && IPCamMediaTypeHelper.IsPTZ_On(desc.IPPTZ.Value);
        }

        /// <summary>
        /// A description counts only if it sets PTZBehavior.ContinuesPTZ and its IPPTZ value is on.
        /// In every other case, only the Dynacolor family returns true.
        /// </summary>
        public static bool IsContinuesPTZ(this IPCamModelType value, IPCamDescription desc)
        {
            if (desc != null && desc.PTZBehavior != null && desc.PTZBehavior.ContinuesPTZ ) 
                if(desc.IPPTZ.HasValue && IPCamMediaTypeHelper.IsPTZ_On(desc.IPPTZ.Value))
                    return true;

            return IsDynacolor(value);
        }

        public static bool IsAXIS_RTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return protocol == IPCamProtocolType.RTSP
                   && 
                    ( value == IPCamModelType.AXIS_M1011 || value == IPCamModelType.AXIS || value == IPCamModelType.AXIS_PTZ);
        }

        /// <summary>
        /// Passes fixed HTTP and RTSP arguments, so this is true for any AXIS model that either
        /// transport check accepts, regardless of the camera's configured protocol.
        /// </summary>
        public static bool IsAXIS(this IPCamModelType Model)
        {
            return IsAXIS_HTTP(Model, IPCamProtocolType.HTTP) || IsAXIS_RTSP(Model, IPCamProtocolType.RTSP);
        }

        public static bool IsIQeye(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.IQ_eye_702);
        }

        public static bool IsGarnelio(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Garnelio_Vision);
        }

        public static bool IsHikVisionMpx(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.HikVision_Mpx);
        }

        public static bool IsXMReg(this IPCamModelType value)
        {
            return value == IPCamModelType.XMReg || value == IPCamModelType.XMReg_multicast;
        }

        public static bool IsXMRegChannel(this IPCamModelType value)
        {
            return value == IPCamModelType.XMReg_Channel || value == IPCamModelType.XMReg_Channel_multicast;
        }

        public static bool IsDahuaReg(this IPCamModelType value)
        {
            return value == IPCamModelType.Dahua_Reg;
        }

        public static bool IsDahuaChannel(this IPCamModelType value)
        {
            return value == IPCamModelType.Dahua_Channel;
        }

        public static bool IsDominationDahuaEncoder(this IPCamModelType value)
        {
            return value == IPCamModelType.DominationDahua_Encoder;
        }

        public static bool IsDominationDahuaChannel(this IPCamModelType value)
        {
            return value == IPCamModelType.DominationDahua_Channel;
        }


        /// <summary>
        /// Currently true only for the two XMReg channel values.
        /// </summary>
        public static bool IsInternal(this IPCamModelType value)
        {
            return value.IsXMRegChannel();
        }

        public static bool IsSamsungDepricated(this IPCamModelType value)
        {
            return value == IPCamModelType.Samsung_Depricated;
        }

       
        /// <summary>
        /// Matches by alias of Samsung, while IsSamsungDepricated below compares one exact value.
        /// </summary>
        public static bool IsNewSamsung(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Samsung);
        }
        public static bool IsNewSamsungHTTP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsNewSamsung(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsNewSamsungRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsNewSamsung(value) && protocol == IPCamProtocolType.RTSP;
        }





        /// <summary>
        /// The Dynacolor family also takes in the Beward BD series, Evidence Apix Box and EverFocus
        /// HD series alias groups.
        /// </summary>
        public static bool IsDynacolor(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.DYNACOLOR)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_BD_Серия)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Evidence_Apix_Box)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.EverFocus_HD_Series);
        }

        public static bool IsBewardN(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_N13100);
        }

        /// <summary>
        /// Any protocol other than RTSP gives false before the aliases are looked at.
        /// </summary>
        public static bool IsBewardN_RTSP_Like(this IPCamModelType value, IPCamProtocolType protocol)
        {
            if (protocol != IPCamProtocolType.RTSP)
                return false;
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_N13100)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC11);
        }

        public static bool IsDynacolorHTTP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsDynacolor(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsDynacolorRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsDynacolor(value) && protocol == IPCamProtocolType.RTSP;
        }

        public static bool IsMicroDigital(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.MicroDigital);
        }

        public static bool IsBrickCom(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.BrickCom);
        }

        public static bool IsPanasonic_WV(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Panasonic_WV_SP30X);
        }
        public static bool IsGANZ(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.GANZ_ZN_C);
        }
        public static bool IsITXorLTV(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.ITX) || IPCamAliases.AliasesEqual(value, IPCamModelType.LTV_IP);
        }
        public static bool IsGANZLikeCam(this IPCamModelType value)
        {
            return IsGANZ(value) || IsITXorLTV(value);
        }

        public static bool IsACTi(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.ACTi_TCM);
        }

        public static bool IsHUNTLikeCam(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Hunt)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_C)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Evidence_Dome_M2)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.zenroRix);
        }

        /// <summary>
        /// Adds Panasonic_WV to MicroDigital and BrickCom; IsURLFixed relies on this grouping.
        /// </summary>
        public static bool IsMicroDigitalLikeCam(this IPCamModelType value)
        {
            return value.IsMicroDigital() || value.IsBrickCom() || value.IsPanasonic_WV();
        }

        public static bool IsSunellLikeCam(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Sunell_PTZ_Depricated)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_IPC_21_31)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.RVi_PTZ_Depricated)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_B_D_P)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.J2000_SD);
        }

        public static bool IsEtrovision(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Etrovision);
        }

        public static bool IsEtrovisionRTSP(this IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsEtrovision(value) && protocol == IPCamProtocolType.RTSP;
        }

        public static bool IsEtrovisionHTTP(IPCamModelType value, IPCamProtocolType protocol)
        {
            return IsEtrovision(value) && protocol == IPCamProtocolType.HTTP;
        }

        public static bool IsSony(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Sony);
        }

        public static bool IsNEVIO_HD(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.EverFocus_NEVIO_HD);
        }

        public static bool IsSurveon(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Surveon);
        }

        public static bool IsS3Vision(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType._3S_Vision);
        }

        public static bool IsDahua(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Dahua);
        }

        public static bool IsOnvif(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Onvif);
        }

        public static bool IsBewardIntercom(this IPCamModelType value)
        {
            return IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_BD_873_M)
                || IPCamAliases.AliasesEqual(value, IPCamModelType.Beward_BD09_);
        }

        /// <summary>
        /// When the description has a MediaType, it decides the answer. An Adam media type is never
        /// RTSP; any other media type means RTSP exactly when the protocol is RTSP. Without that,
        /// the model list decides: some families match only with the RTSP protocol, the others
        /// match whatever protocol is passed. Example: Sony with HTTP gives true, while Etrovision
        /// with HTTP gives false.
        /// </summary>
        public static bool IsRTSP(IPCamModelType value, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (desc != null && desc.MediaType.HasValue)
            {
                if (IPCamMediaTypeHelper.IsAdam(desc.MediaType.Value))
                    return false;
                return protocol == IPCamProtocolType.RTSP;
            }

            return (value == IPCamModelType.Неизвестная_RTSP_H264)
                   || value.IsOnvif()
                   || value.IsAXIS_RTSP(protocol)
                   || value.IsDynacolorRTSP(protocol)
                   || value.IsHikVisionMpx()
                   || value.IsBewardN_RTSP_Like(protocol)
                   || value.IsMicroDigital()
                   || value.IsBrickCom()
                   || value.IsPanasonic_WV()
                   || value.IsGANZLikeCam()
                   || value.IsACTi()
                   || value.IsHUNTLikeCam()
                   || value.IsSunellLikeCam()
                   || value.IsEtrovisionRTSP(protocol)
                   || value.IsSony()
                   || value.IsNEVIO_HD()
                   || value.IsSurveon()
                   || value.IsS3Vision()
                   || value.IsDahua()
                   || value.IsNewSamsungRTSP(protocol)
                ;
        }

        /// <summary>
        /// Differs from IsRTSP in two ways. A description whose media type is not a detector type
        /// falls through to the model list instead of deciding the answer. The unknown RTSP_H264
        /// model is left out of the list.
        /// </summary>
        public static bool IsRTSPWithDetector(IPCamModelType value, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (desc != null && desc.MediaType.HasValue)
                if (IPCamMediaTypeHelper.IsDetector(desc.MediaType.Value))
                    return protocol == IPCamProtocolType.RTSP;

            return value.IsAXIS_RTSP(protocol)
                   || value.IsDynacolorRTSP(protocol)
                   || value.IsHikVisionMpx()
                   || value.IsBewardN_RTSP_Like(protocol)
                   || value.IsMicroDigital()
                   || value.IsBrickCom()
                   || value.IsPanasonic_WV()
                   || value.IsGANZLikeCam()
                   || value.IsACTi()
                   || value.IsHUNTLikeCam()
                   || value.IsSunellLikeCam()
                   || value.IsEtrovisionRTSP(protocol)
                   || value.IsSony()
                   || value.IsNEVIO_HD()
                   || value.IsSurveon()
                   || value.IsS3Vision()
                   || value.IsDahua()
                   || value.IsNewSamsungRTSP(protocol)
                   || value.IsOnvif();

        }
        
        /// <summary>
        /// Any MediaTypeMJPEG value in the description makes the answer depend only on the
        /// protocol. Without it, the value 0 and the unknown MJpeg model count as HTTP for any
        /// protocol.
        /// </summary>
        public static bool IsHTTP(IPCamModelType value, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (desc != null && desc.MediaTypeMJPEG.HasValue )
                return protocol == IPCamProtocolType.HTTP;
            return (value == 0)
                   || (value == IPCamModelType.Неизвестная_MJpeg)
                   || (value.IsDynacolorHTTP(protocol))
                   || (IsAXIS_HTTP(value, protocol))
                   || (value.IsSamsungDepricated())
                   || (value.IsIQeye())
                   || (value.IsBewardN() && protocol == IPCamProtocolType.HTTP)
                   || (IsEtrovisionHTTP(value, protocol))
                ;
        }

        /// <summary>
        /// Unlike IsHTTP, a non-detector MJPEG media type falls through to the model list, and the
        /// unknown models are not included.
        /// </summary>
        public static bool IsHTTPWithDetector(IPCamModelType value, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (desc != null && desc.MediaTypeMJPEG.HasValue)
                if(IPCamMediaTypeHelper.IsDetector(desc.MediaTypeMJPEG.Value))
                    return protocol == IPCamProtocolType.HTTP;
            return 
                (value.IsDynacolorHTTP(protocol))
                || (IsAXIS_HTTP(value, protocol))
                || (value.IsSamsungDepricated())
                || (value.IsIQeye())
                || (value.IsBewardN() && protocol == IPCamProtocolType.HTTP)
                || (IsEtrovisionHTTP(value, protocol))
                ;
        }

        /// <summary>
        /// A description always decides when present. Otherwise the order matters: AXIS_206 and
        /// AXIS_M1011 are excluded before the IsAXIS_HTTP test, which would accept them. Example:
        /// AXIS over HTTP returns the Axis audio flag, while AXIS over RTSP reaches the true
        /// branch.
        /// </summary>
        public static bool IsCamWithSound(IPCamModelType value, ВерсияСервера версия, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (desc != null)
                return desc.IsCamWithSound;

            if (value == IPCamModelType.AXIS_206 || value == IPCamModelType.AXIS_M1011)
                return false;
            if (IsAXIS_HTTP(value, protocol))
                return версия.ПоддерживаемIPКамерыAxisAudio;
            if (value == IPCamModelType.AXIS || value == IPCamModelType.AXIS_PTZ)
                return true;
            if (value == IPCamModelType.HikVision_892)
                return версия.ПоддерживаемIPКамерыHikVision892;
            // Any remaining model gets sound only over RTSP, and only when the server supports
            // sound on unknown RTSP cameras.
            return protocol == IPCamProtocolType.RTSP && версия.ПоддерживаемЗвукНаНеизвестныхRTSP;
        }

        /// <summary>
        /// Garnelio_Vision counts as H264 only with the H264 stream type. Other media types are
        /// left to IPCamMediaTypeHelper.IsRTSP_H264.
        /// </summary>
        public static bool IsCamH264(IPCamMediaType mediaType, IPCameraStreamType streamType, IPCamDescription desc)
        {
            return (mediaType == IPCamMediaType.HIK_VISION_DET_AUDIO) ||
                    mediaType == IPCamMediaType.Garnelio_Vision && streamType == IPCameraStreamType.H264 ||
                   IPCamMediaTypeHelper.IsRTSP_H264(mediaType, desc);
        }



        /// <summary>
        /// HTTP is tested before RTSP, so a model that satisfies both resolves to HTTP. Example:
        /// value 0 always matches IsHTTP, so it resolves to HTTP. HikVision_892 with no description
        /// matches neither test and falls to the HikVision branch.
        /// </summary>
        public static IPCamProtocolType IPCamProtocol(IPCamModelType value, IPCamProtocolType protocol, IPCamDescription desc)
        {
            if (IsHTTP(value, protocol, desc))
                return IPCamProtocolType.HTTP;
            if (IsRTSP(value, protocol, desc))
                return IPCamProtocolType.RTSP;
            if (value == IPCamModelType.HikVision_892)
                return IPCamProtocolType.HikVision;
            if(value.IsGarnelio())
                return IPCamProtocolType.Garnelio;
            return IPCamProtocolType.Unknow;
        }

        public static bool IsDetector(IPCamMediaType mediaType)
        {
            return mediaType == IPCamMediaType.AXIS_DET
                   || mediaType == IPCamMediaType.AXIS_DET_AUDIO
                   || mediaType == IPCamMediaType.HIK_VISION_DET_AUDIO
                   || mediaType == IPCamMediaType.RTSP_H264_AXIS_DET
                   || mediaType == IPCamMediaType.SAMSUNG_MJPEG_DET
                   || mediaType == IPCamMediaType.RTSP_H264_Dynacolor_DET
                   || mediaType == IPCamMediaType.Dynacolor_mgpeg_DET
                   || mediaType == IPCamMediaType.RTSP_HIK_VISION_MPX_DET
                   || mediaType == IPCamMediaType.BewardN_H264_DET_AUDIO
                   || mediaType == IPCamMediaType.MicroDigital_H264_DET_AUDIO
                   || mediaType == IPCamMediaType.BrickCom_DET_AUDIO
                   || mediaType == IPCamMediaType.Panas_WV_DET_AUDIO
                   || mediaType == IPCamMediaType.ACTi_TCM_DET_AUDIO
                   || mediaType == IPCamMediaType.HUNT_DET_AUDIO
                   || mediaType == IPCamMediaType.HUNT_DET_AUDIO_GPIO
                   || mediaType == IPCamMediaType.Sunell_DET_AUDIO
                   || mediaType == IPCamMediaType.Etrovision_DET_AUDIO
                   || mediaType == IPCamMediaType.Sony_DET_AUDIO
                   || mediaType == IPCamMediaType.NEVIOHD_DET_AUDIO
                   || mediaType == IPCamMediaType.Dahua_DET_AUDIO
                   || mediaType == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO
                   || mediaType == IPCamMediaType.SAMSUNG_RTSP_ANALITICS;
        }

        /// <summary>
        /// True only when IPCamProtocol resolves to HTTP, so every rule in IsHTTP, including the
        /// description override, also applies here.
        /// </summary>
        public static bool CanUseProxy(IPCamModelType model, IPCamProtocolType protocol, IPCamDescription desc)
        {
            return IPCamProtocol(model, protocol, desc) == IPCamProtocolType.HTTP;
        }

        /// <summary>
        /// A non-null description's UrlFixed value overrides the model list entirely.
        /// </summary>
        public static bool IsURLFixed(this IPCamModelType model, IPCamDescription desc)
        {
            if (desc != null)
                return desc.UrlFixed;
            return model.IsAXIS()
                   || model.IsIQeye()
                   || model.IsGarnelio()
                   || model.IsSamsungDepricated()
                   || model == IPCamModelType.HikVision_892
                   || model.IsHikVisionMpx()
                   || model.IsDynacolor()
                   || model.IsMicroDigitalLikeCam()
                   || model.IsGANZ()
                   || model.IsACTi()
                   || model.IsEtrovision()
                   || model.IsSony()
                   || model.IsNEVIO_HD()
                   || model.IsSurveon()
                   || model.IsS3Vision()
                   || model.IsDahua()
                   || model.IsSunellLikeCam() 
                   || model.IsNewSamsung()
                ;
        }

        /// <summary>
        /// With no description this returns true; with a description it requires a non-null URL2.
        /// </summary>
        public static bool SupportUrl2(this IPCamModelType model, IPCamDescription desc)
        {
            return desc == null || desc.URL2 != null;
        }

        public static bool IsDetectorNotifycationFixed(IPCamModelType model)
        {
            return model.IsS3Vision();
        }

        /// <summary>
        /// A description only adds support, through a non-null UrlMJPEG. Without one, the model
        /// list is still consulted.
        /// </summary>
        public static bool IsSupportMJPEG(this IPCamModelType model, IPCamDescription desc)
        {
            if (desc != null && desc.UrlMJPEG != null)
                return true;
            return model.IsAXIS_RTSP(IPCamProtocolType.RTSP)
                || model.IsDynacolorRTSP(IPCamProtocolType.RTSP)
                || model.IsBewardN()
                || model.IsEtrovision()
                || model.IsNewSamsung()
                ;
        }

        /// <summary>
        /// Combines the Dahua, XMReg and DominationDahua registrator and channel values, all by
        /// exact equality.
        /// </summary>
        public static bool IsRegistratorChannel(this IPCamModelType model)
        {
            return IsDahuaReg(model) 
                || IsDahuaChannel(model) 
                || IsXMReg(model) 
                || IsXMRegChannel(model) 
                || IsDominationDahuaEncoder(model) 
                || IsDominationDahuaChannel(model);
        }
    }
}
