/*
 * Shared definitions for recording and camera configuration. Two interfaces describe a recorded
 * time interval and a collection that adds, removes, enumerates and paints such intervals; the
 * enums give the numeric codes for RTSP transport, camera models, media types, protocols, stream
 * kinds and analytics events. Many enums declare several names for one number, so converting a
 * value back to text may give any of its names, and display text comes from Description
 * attributes. Analytics events also carry a Порядок key for display order, and RecordingPriority
 * gives the uint levels that a record piece's Priority reports.
 */
using System;
using System.ComponentModel;
using commonUtils;

namespace vi
{
    /// <summary>
    /// Record interval. End presumably equals Start plus Duration; implementations must keep these
    /// consistent.
    /// </summary>
    public interface IRecordPiece
	{
        int Start {get;}
        int Duration { get;}
        /// <summary>
        /// Priority takes the RecordingPriority constants at the end of this file, so a piece
        /// recorded on an alarm reports 2 and one recorded on analytics reports 3.
        /// </summary>
        uint Priority { get;}
        int End { get; }
	}
    /// <summary>
    /// Paint draws only the pieces inside the range from start to end, scaled to size.
    /// </summary>
    public interface IRecordsMap : System.Collections.Generic.IEnumerable<IRecordPiece>
    {
        /// <summary>
        /// Add takes the concrete RecordPiece rather than IRecordPiece, so other implementations of
        /// the interface cannot be added, while enumeration, First and Last still hand pieces out
        /// as the interface.
        /// </summary>
        void Add(RecordPiece record);
        IRecordPiece Last { get; }
        IRecordPiece First { get; }
        void Clear();
        /// <summary>
        /// start and end use the same unit as IRecordPiece.Start and End, so passing a piece's own
        /// Start and End paints just the part of the map that piece covers.
        /// </summary>
        void Paint(System.Drawing.Graphics graphics, System.Drawing.Size size, int start, int end);
        /// <summary>
        /// Remove takes a start and a duration rather than an end, the same way IRecordPiece
        /// defines an interval: Remove(100, 60) names the span from 100 to 160.
        /// </summary>
        void Remove(int start, int duration);
    }

    /// <summary>
    /// Flags enum; All is 3 and means both UDP and TCP are allowed.
    /// </summary>
    [Flags]
    public enum RTSPTransportType
    {
        /// <summary>
        /// UDP and TCP are single bits, so a test such as (value &amp; TCP) != 0 accepts both TCP
        /// and All.
        /// </summary>
        UDP = 0x01,
        TCP = 0x02,
        All = UDP | TCP,
        /// <summary>
        /// Tcp and AUTO are aliases of TCP and All, so a stored 3 can read back as either All or
        /// AUTO.
        /// </summary>
        Tcp = TCP,
        AUTO = All,
    }

    /// <summary>
    /// Values are stored in configuration as numbers, so they must not be renumbered. Description
    /// holds the display text; a member without one shows its own name.
    /// </summary>
    public enum IPCamModelType
    {
        [Description("Jpeg")]
        Неизвестная_Jpeg = 0,
        [Description("MJpeg")]
        Неизвестная_MJpeg = 1,
        [Description("207")]
        AXIS_207 = 2,
        [Description("223M")]
        AXIS_223M = 3,
        [Description("Eye 702")]
        IQ_eye_702 = 4,
        [Description("211M")]
        AXIS_211M = 5,
        Garnelio_Vision = 6,
        [Description("Old PTZ models")]
        AXIS_PTZ = 7,
        [Description("206")]
        AXIS_206 = 8,
        [Description("207MW")]
        AXIS_207MW = 9,
        [Description("892")]
        HikVision_892 = 10,
        /// <summary>
        /// Deprecated models keep their values so that saved configurations still load.
        /// </summary>
        Samsung_Depricated = 11,
        [Description("RTSP_H264")]
        Неизвестная_RTSP_H264 = 12,
        [Description("M1011")]
        AXIS_M1011 = 13,
        DYNACOLOR = 14,
        [Description("Mpx")]
        HikVision_Mpx = 15,
        [Description("N1310x/N35110")]
        Beward_N13100 = 16,
        [Description("Old models")]
        AXIS = 17,
        MicroDigital = 18,
        BrickCom = 19,
        [Description("WV_SP30X")]
        Panasonic_WV_SP30X = 20,
        [Description("BD Серия")]
        Beward_BD_Серия = 21,
        [Description("M2/M3/M5/S2")]
        Evidence_Apix_Box = 22,
        [Description("IPC11")]
        RVi_IPC11 = 23,
        [Description("PixelPro")]
        GANZ_ZN_C = 24,
        [Description("ACTi")]
        ACTi_TCM = 25,
        Hunt = 26,
        [Description("C")]
        J2000_C = 27,
        Sunell = 28,
        [Description("Sunell PTZ")]
        Sunell_PTZ_Depricated = 29,
        [Description("IPC 21/31/33/51")]
        RVi_IPC_21_31 = 30,
        [Description("PTZ")]
        RVi_PTZ_Depricated = 31,
        [Description("B/D/P")]
        J2000_B_D_P = 32,
        [Description("SD")]
        J2000_SD = 33,
        Etrovision = 34,
        [Description("M1/DOME E2")]
        Evidence_Dome_M2 = 35,
        Sony = 36,
        zenroRix = 37,
        ITX = 38,
        LTV_IP = 39,
        [Description("NEVIO_HD")]
        EverFocus_NEVIO_HD = 40,
        [Description("HD_Series")]
        EverFocus_HD_Series = 41,
        Surveon = 42,
        [Description("3S Vision")]
        _3S_Vision = 43,
        [Description("IPC-22/23/32/41/42/52")]
        Dahua = 44,
        Samsung = 45,
        Onvif = 46,
        // Registrators and their channels: catalogue indexes (IPCamDescriptionList's constants).
        XMReg = IPCamDescriptionList.XmRegD1Index,
        /// <summary>
        /// These members take their numbers from IPCamDescriptionList constants, so changing one of
        /// those constants renumbers the model here and in every saved configuration that stores
        /// it. The compiler accepts an enum member whose value equals another's, so a constant that
        /// happens to match an existing number silently becomes an alias.
        /// </summary>
        XMReg_multicast = IPCamDescriptionList.XmRegAHDIndex,
        XMReg_Channel = IPCamDescriptionList.XmRegD1Channel,
        XMReg_Channel_multicast = IPCamDescriptionList.XmRegAHDChannel,
        Dahua_Reg = IPCamDescriptionList.DAHUARegIndex,
        Dahua_Channel = IPCamDescriptionList.DAHUARegChannelIndex,
        DominationDahua_Encoder = IPCamDescriptionList.DominationDahuaEncoderIndex,
        DominationDahua_Channel = IPCamDescriptionList.DominationDahuaChannelIndex,
        /// <summary>
        /// Literal values resume here and must stay clear of the IPCamDescriptionList constants
        /// above unless an alias is intended.
        /// </summary>
        Beward_BD_873_M = 55,
        Beward_BD09_ = 56,

        // Models the client names besides those above (catalogue indexes after the last).
        AXISSPECIAL = 57,
        AXISVideo = 58,
        AXIS_M5014 = 59,
        Auto = 60,
        AxxonVirt = 61,
        BewardN_HTTP_and_HTTP_mp2v_only = 62,
        BewardN_HTTP_and_RTSP = 63,
        /// <summary>
        /// Both are offsets from one registrator index, so DOMINATION_DAHUA30 is always one above
        /// DOMINATION_DAHUA29, and both move if that index changes.
        /// </summary>
        DOMINATION_DAHUA29 = IPCamDescriptionList.DAHUARegIndex + 29,
        DOMINATION_DAHUA30 = IPCamDescriptionList.DAHUARegIndex + 30,
        DahuaEncoderRecorded = 66,
        FalcolSmart = 67,
        /// <summary>
        /// These four names alias the registrator members, so they share their numbers and add no
        /// new models.
        /// </summary>
        IPCamModelXMH1A02 = XMReg,
        IPCamModelXMH1A02Channel = XMReg_Channel,
        IPCamModelXMHA2A02 = XMReg_multicast,
        IPCamModelXMHA2A02Channel = XMReg_Channel_multicast,
        MD6663 = 72,
        Polling_ImageXpert = 73,
        VirtualCamera = 74,
        Zetta_AP550VF = 75,
        acti = 76,
        avigilon = 77,
        axisMQ1775_BE = 78,
        axisQ1755 = 79,
        axisQ1775 = 80,
        axisQ1790 = 81,
        axisQ1795 = 82,
        axisQ1928 = 83,
        axisQ3515_LVE = 84,
        axisQ3517_LVE = 85,
        bewardD31 = 86,
        bewardD53 = 87,
        bricom_BVM_365V_IRT = 88,
        dynacolorPT3620SD = 89,
        etrovisionEV_10N20_434H = 90,
        everFocus_EPIP_720WIRm = 91,
        everFocus_EPPZ127MIR = 92,
        evidenceAPIX_2_0MP = 93,
        evidence_IR3MPMiniIntercomV2 = 94,
        ganzZN4MVC360 = 95,
        garnelioRMP = 96,
        hikivisionDS2CD8254F_EGelevator = 97,
        hikivisionIDS2CD6412FWDIA = 98,
        huntHMC200 = 99,
        iqinvision50 = 100,
        itxISR_360MNW = 101,
        j2000_DTV108vzoom = 102,
        j2000_ST2000fx = 103,
        j2000_ZG_IPCB6300VF = 104,
        lanthTDN408D_56IRWQ = 105,
        ltv_LPB_1362 = 106,
        multicast = 107,
        panasonic_WV_SUD668 = 108,
        rviIP4V = 109,
        rviIPC11 = 110,
        rviIPC111 = 111,
        rviIPC13VF = 112,
        s3VisionS3_IPC_ZIR360I = 113,
        samsungSND3080 = 114,
        sonyBRC_300_P = 115,
        sunell_SN_PTZ2036 = 116,
        sunell_SN_PTZ3326IRE = 117,
        surveonCAM5632 = 118,
        zenroRix_IPC_670virtualPTZ12x = 119,
        Запрещена = 120,
        Полноэкранная = 121,
        ШтриховКод = 122,

        // Other names of the models above.
        DahuaEncoder = Dahua_Reg,
        DahuaEncoderChannel = Dahua_Channel,
        /// <summary>
        /// IPCamModelUnknown and unknown resolve to 0, so default(IPCamModelType), or a field that
        /// was never set, reads as the unknown JPEG model.
        /// </summary>
        IPCamModelUnknown = Неизвестная_Jpeg,
        unknown = Неизвестная_Jpeg,
        rtspСтрим = Неизвестная_RTSP_H264,
    }

    /// <summary>
    /// The numbering has gaps, for example 33 to 35 are unused. Values are exchanged as numbers, so
    /// new media types need explicit values.
    /// </summary>
    public enum IPCamMediaType
    {
        /// <summary>
        /// NONE is -1, so default(IPCamMediaType) is Jpeg (0), not NONE; "no media type" must be
        /// set explicitly.
        /// </summary>
        NONE = -1,
        Jpeg = 0,
        MJpeg = 1,
        AXIS_DET = 2,
        IQeye = 3,
        Garnelio_Vision = 4,
        AXIS_AUDIO = 5,
        AXIS_DET_AUDIO = 6,
        HIK_VISION_DET_AUDIO = 7,
        SAMSUNG_MJPEG = 8,
        SAMSUNG_MJPEG_DET = 9,
        RTSP_H264 = 10,
        RTSP_H264_AXIS_DET = 11,
        RTSP_H264_Dynacolor_DET = 12,
        Dynacolor_mgpeg_DET = 13,
        RTSP_HIK_VISION_MPX_DET = 14,
        BewardN_H264_DET_AUDIO = 15,
        MicroDigital_H264_DET_AUDIO = 16,
        BrickCom_DET_AUDIO = 17,
        Panas_WV_DET_AUDIO = 18,
        ACTi_TCM_DET_AUDIO = 19,
        HUNT_DET_AUDIO = 20,
        Sunell_DET_AUDIO = 21,
        Etrovision_DET_AUDIO = 22,
        Sony_DET_AUDIO = 23,
        NEVIOHD_DET_AUDIO = 24,
        SURVEON_DET_AUDIO = 25,
        RTSP_UDP_NOTIFICATION = 26,
        RTSP_TCP_NOTIFICATION = 27,
        Dahua_DET_AUDIO = 28,
        SAMSUNG_RTSP_DET_AUDIO = 29,
        AVTECH_DET_AUDIO = 30,
        NOVUS_DET_AUDIO = 31,
        SMARTTEC_OPTi_DET_AUDIO = 32,
        BEVARD_N_MJPEG_DET = 36,
        SAMSUNG_RTSP_ANALITICS = 37,
        Etrovision_MJPEG_DET = 40,
        TVT = 44,
        Genetec_ANALITICS = 46,
        SAMSUNG_MJPEG_ANALITICS = 48,
        HUNT_DET_AUDIO_GPIO = 49,
        ONVIF = 50,
        ZENRORIX_REGISTRATOR = 52,
        D_Link_MJPEG_DET = 53,
        DAHUA_MJPEG_DET = 54,
        ADAM = 55,
        BEWARD_Analytics = 65,
        TopView2_Analytics = 67,
        OnvifPullPoint = 80,
        OnvifRelaysOnly = 83,
        TVTIntercom = 84,

        // Media types the client names besides those above (numbered after the last).
        Dahua = 85,
        Detector = 86,
        EtrovisionRTSP = 87,
        GANZ_LL = 88,
        Garnelio_8_interface = 89,
        HttpSnapshot = 90,
        IPCamAXIS = 91,
        IPCamTwoWay = 92,
        LowLatency = 93,
        MjpgLikeActi = 94,
        MultiStream = 95,
        NevioHDGen2_h264 = 96,
        ONVIF_input = 97,
        RTSPStreamOnly_h265 = 98,
        RTSP_PrBufEnabled = 99,
        RTSP_PrBuf_h264 = 100,
        RelayFixed = 101,
        RelayInput = 102,
        SimpleJpegUrl = 103,
        SnLaxPost = 104,
        Sony_RTSP_PrBuf_h264 = 105,
        TCPClient = 106,
        USBПолноэкранная_требуетZmplayer264 = 107,
        audio = 108,
        hunt_mjpeg = 109,
        video2 = 110,

        // Other names of the media types above.
        MJPEG = MJpeg,
        Нет = NONE,
        Onvif_PullPoint = OnvifPullPoint,
        onvif = ONVIF,
        RTSPStreamOnly = RTSP_H264,
        // the PTZ input of an ONVIF camera (Enabled_IPPTZ): off / pan-tilt through ONVIF
        ипцммNone = NONE,
        ипцммPanTilt = ONVIF_input,
    }

    /// <summary>
    /// Unknow means the protocol has not been determined.
    /// </summary>
    public enum IPCamProtocolType
    {
        /// <summary>
        /// Unknow is 0, so a default or uninitialised IPCamProtocolType reads as an undetermined
        /// protocol.
        /// </summary>
        Unknow      =0,
        Garnelio     =1,
        HikVision   =2,
        HTTP        =3,
        RTSP        =4,
        RTSP_Server =5,
        Onvif_PullPoint =6,
        /// <summary>
        /// JPEG and H264 alias HTTP (3) and RTSP (4), so they add no values and cannot be told
        /// apart from those members once stored.
        /// </summary>
        JPEG        =HTTP,
        H264        =RTSP,
    }
    /// <summary>
    /// No explicit values: MJPEG is 0 and H264 is 1, so inserting a member before H264 would change
    /// its stored number.
    /// </summary>
    public enum IPCameraStreamType
    {
        MJPEG,
        H264
    }

    /// <summary>
    /// Порядок sets the display order, not the numeric value. Several events share an order, for
    /// example CrossLine, CrossLineAB and PeopleCounter all use 2. Value 5 is unused and HikFever
    /// jumps to 35.
    /// </summary>
    public enum AnalyticsEventType
    {
        /// <summary>
        /// Unknown and Custom both carry Порядок 99, the highest order used in this enum.
        /// </summary>
        [Description("Неизвестное событие"), Порядок(99)]
        Unknown = 0,
        [Description("Пересечение линии"), Порядок(2)]
        CrossLine = 1,
        [Description("Вход в зону"), Порядок(5)]
        EnterArea = 2,
        [Description("Выход из зоны"), Порядок(6)]
        ExitArea = 3,
        [Description("Вторжение/нахождение в зоне"), Порядок(4)]
        Intrusion = 4,

        [Description("Объект оставлен или забран"), Порядок(7)]
        ObjectLeftOrTake = 6,
        [Description("Объект оставлен"), Порядок(8)]
        ObjectLeft = 7,
        [Description("Объект забран"), Порядок(9)]
        ObjectTakenaway = 8,
        /// <summary>
        /// Face and ATTENTION_FACE both carry order 0, the lowest used here.
        /// </summary>
        [Description("Появление лица"), Порядок(0)]
        Face = 9,

        [Description("Вход или выход"), Порядок(3)]
        EnterOrExit = 10,
        [Description("Изменение громкости звука"), Порядок(10)]
        AudioException = 11,
        [Description("Изменение сцены"), Порядок(11)]
        SceneChange = 12,
        [Description("Расфокусировка"), Порядок(12)]
        Defocus = 13,

        [Description("Праздношатание"), Порядок(13)]
        Loiter = 14,
        [Description("Пересечение линии A -> B"), Порядок(2)]
        CrossLineAB = 15,
        [Description("Пересечение линии B -> A"), Порядок(2)]
        CrossLineBA = 16,
        [Description("Подсчёт посетителей"), Порядок(2)]
        PeopleCounter = 17,

        /// <summary>
        /// Fire and smoke share order 10 with AudioException and MovementDetection, so sorting by
        /// Порядок alone leaves these four tied.
        /// </summary>
        [Description("Обнаружение огня"), Порядок(10)]
        FireDetected = 18,
        [Description("Обнаружение дыма"), Порядок(10)]
        SmokeDetected = 19,

        [Description("Низкая скорость"), Порядок(11)]
        LowSpeed = 20,
        [Description("Высокая скорость"), Порядок(11)]
        HighSpeed = 21,
        [Description("Неправильное направление"), Порядок(11)]
        WrongDirection = 22,
        [Description("Вход посетителя"), Порядок(2)]
        VisitorEntered = 23,
        [Description("Выход посетителя"), Порядок(2)]
        VisitorExited = 24,

        [Description("Измерение температуры"), Порядок(20)]
        HikFever = 35,

        // The kinds the analytics plug-in's archive report asks for (DominationAnalytics ReportViewModel, AnalyticEventsRequester).
        [Description("Подсчёт объектов"), Порядок(2)]
        ObjectCount = 36,
        /// <summary>
        /// The report kinds continue from 36, right after HikFever's 35, so numbers here follow
        /// declaration order while Custom below does not.
        /// </summary>
        [Description("Обнаружение движения"), Порядок(10)]
        MovementDetection = 37,
        [Description("Внимание к камере"), Порядок(0)]
        ATTENTION_FACE = 38,
        [Description("Счётчик"), Порядок(2)]
        COUNTER = 39,
        [Description("Динамическое событие"), Порядок(14)]
        DYNAMIC = 40,
        /// <summary>
        /// SIMPLE ends the run at 41; Custom below takes 25, one of the values free between 24 and
        /// 35, so a new event's number must be checked against both ranges.
        /// </summary>
        [Description("Простое событие"), Порядок(14)]
        SIMPLE = 41,

        /// <summary>
        /// An event whose kind is told by its description text (see VideoAnalyticsEventFactory).
        /// </summary>
        [Порядок(99)]
        Custom = 25,
    }

    /// <summary>
    /// Priorities of a record piece (RecordPiece.Priority): plain recording is 0.
    /// </summary>
    public static class RecordingPriority
    {
        /// <summary>
        /// These are const, so their values are copied into callers at build time and changing one
        /// means rebuilding every assembly that uses it. As uints they compare numerically:
        /// Analitics 3 &gt; Alarm 2 &gt; Signal 1 &gt; plain recording 0.
        /// </summary>
        public const uint Signal = 1;
        public const uint Alarm = 2;
        public const uint Analitics = 3;
    }
}
