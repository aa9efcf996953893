/*
 * Declares the numeric codes the packet parser and the client share: packet types, event types,
 * error codes and event behaviours. It also declares the sequential structs for a packet header
 * and for the player and storage filters. Most enums give one code several names, and aliases are
 * the same value. A switch cannot have case labels for two aliases of one code, because that is a
 * duplicate case label. Turning a value back into text can yield any of its aliases, so store and
 * compare the number.
 */
namespace packetParser
{

    /// <summary>
    /// Values run 0 to 2 in declaration order; doCaptureRecord is another name for ebReset, so both
    /// are 0, which is also what an unset field holds.
    /// </summary>
    public enum EEventBehaviour
    {
        ebReset,
        ebDrop,
        ebQueue,
        doCaptureRecord = ebReset,
    }
    /// <summary>
    /// Primary codes run from -1 to 10, and every later name is an alias of one of them, so the
    /// type has twelve distinct values. default(EEventType) is etAlarm (0), not etNone, so an unset
    /// field reads as an alarm.
    /// </summary>
    public enum EEventType
    {
        etNone        = -1,
        etAlarm       = 0,
        etMotion      = 1,
        etTimer       = 2,
        etUser        = 3,
        etVers        = 4,
        etContact     = 5,
        etAdam        = 6,
        etSignalLost  = 7,
        etSignalRestore = 8,
        IPCamGPIO     = 9,
        etAnalitics   = 10,

        // Names the client's events, lists and editors use for the same codes.
        Alarm = etAlarm, etSequence = etAlarm, ДС_ТИП_ВИПRD7 = etAlarm, Изменение_в_картинке = etAlarm,
        Motion = etMotion, etDetector = etMotion, Детектор = etMotion, ДС_ТИП_ВИП = etMotion,
        ДС_ТИП_ТАЙМЕР = etTimer,
        ET_USR = etUser, etUserEvent = etUser, UserStrict = etUser, ДС_ТИП_ПОЛЬЗ = etUser, EventTypeOfMacros = etUser, LOG_EV_Macros = etUser,
        etVirs = etVers, ДС_ТИП_ШЛЕЙФ = etVers,
        etIOPin = etContact, ДС_ТИП_ТРЕВОГА = etContact,
        etEdamPin = etAdam, ДС_ТИП_Pin = etAdam,
        /// <summary>
        /// Together with the next line, etSignalLost (7) gets five aliases, so
        /// Enum.GetName(typeof(EEventType), 7) may return any of the six names.
        /// </summary>
        SignalLost = etSignalLost, etNetworkFail = etSignalLost, ДС_ТИП_ТАМПЕР = etSignalLost,
        GUARD_ON = etSignalLost, ВКЛ_ВЫКЛ_записи = etSignalLost,
        SignalRestored = etSignalRestore, etPlayFileEnded = etSignalRestore, ДС_ТИП_ТАМПЕРRD7 = etSignalRestore,
        GUARD_OFF = etSignalRestore, ЗВУК_ВКЛ_ВЫКЛ = etSignalRestore,
        etIpCamGPIO = IPCamGPIO, EIPCamGPIO = IPCamGPIO,
        VideoAnalytics = etAnalitics, etAnalytics = etAnalitics, ALARMON_DETECTOR = etAnalitics, ДС_ТИП_АНАЛИТИКА = etAnalitics,
    }
    /// <summary>
    /// The main codes run from 0 to 17; Success is 0, so default(ErrorCodes) reads as success.
    /// </summary>
    public enum ErrorCodes
    {
        Success           = 0,
        InvalidHost       = 1,
        InvalidSource     = 2,
        InvalidArgument   = 3,
        ServerDisconnect  = 4,
        InternalError     = 5,
        InvalidCommand    = 6,
        NotEnoughMemory   = 7,
        NoFreeCells       = 8,
        NotEnoughRight    = 9,
        Pending           = 10,
        InvalidFormat     = 11,
        UnknownCommand    = 12,
        InvalidServerVersion = 13,
        MacrosNotFound    = 14,
        EventNotFound     = 15,
        Timeout           = 16,
        SecurityError     = 17,

        // Names of the SDK and macro-execution replies for the same codes.
        PKTEC_NO_ERRORS = Success, IP_ERROR_OK = Success, NO_ERROR = Success,
        PKTEC_INVALID_VALUE = InvalidArgument,
        PKTEC_CAMERA_NOT_AVAILABLE = InvalidSource,
        PKTEC_CANT_CONTROL = NotEnoughRight,
        PKTEC_PROCESSING = Pending,
        PKTEC_MACROSNOTSUPPORTED = InvalidServerVersion,
        /// <summary>
        /// Unlike the aliases above, 18 to 20 are new values that continue right after
        /// SecurityError (17).
        /// </summary>
        PKTEC_NOT_SUPPORTED = 18,
        PKTEC_OUT_OF_RANGE = 19,
        PKTEC_NOT_PTZ = 20,
        // macro execution by name: the number is the code the reply carries
        IP_ERROR_44 = 44,
        IP_ERROR_46 = 46,
        IP_ERROR_47 = 47,
        IP_ERROR_48 = 48,
    }
    /// <summary>
    /// Codes run without gaps from -1 to 55, and AllSettings to CamStat (52 to 55) are ordinary
    /// values, not aliases. default(EPacketType) is ptCommand (0), not ptNone.
    /// </summary>
    public enum EPacketType
    {
        ptNone               = -1,
        ptCommand            = 0,
        ptReply              = 1,
        ptEvent              = 2,
        ptMotion             = 3,
        ptJpeg               = 4,
        ptPlayerCommand      = 5,
        ptGSM                = 6,
        ptHW                 = 7,
        ptCarno              = 8,
        ptMotionGraph        = 9,
        ptDaysList           = 10,
        ptDayList            = 11,
        ptPlayerPos          = 12,
        ptMSJpeg             = 13,
        ptLog                = 14,
        ptMacros             = 15,
        ptMacrosList         = 16,
        ptEventList          = 17,
        ptDetector           = 18,
        ptSDKCommand         = 19,
        ptPROIFrame          = 20,
        ptPRODeltaFrame      = 21,
        ptPROAudioFrame      = 22,
        ptDiskInfo           = 23,
        ptPTZ3               = 24,
        ptArecaInfo          = 25,
        ptAxisAudio          = 26,
        ptGarnelioIFrame      = 27,
        ptGarnelioDeltaFrame  = 28,
        ptDahuaIFrame        = 29,
        ptDahuaDeltaFrame    = 30,
        ptDahuaAudioFrame    = 31,
        ptDahuaInvertedIFrame = 32,
        ptSubIFrame          = 33,
        ptSubDeltaFrame      = 34,
        ptDahuaIFrameNew     = 35,
        ptDahuaDeltaFrameNew = 36,
        ptDaysList2          = 37,
        ptDayList2           = 38,
        ptAVOneDeltaPacket   = 39,
        ptOnvif              = 40,
        ptVA                 = 41,
        ptClientList         = 42,
        ptAVOneSubDeltaPacket= 43,
        ptH265IFrame         = 44,
        ptH265DeltaFrame     = 45,
        ptH265SubIFrame      = 46,
        ptH265SubDeltaFrame  = 47,
        ptH265OneDeltaPacket = 48,
        ptH265OneSubDeltaPacket = 49,
        ptUplinkInfo         = 50,
        ptUserMsg            = 51,
        AllSettings          = 52,
        DaysList3            = 53,
        DayList3             = 54,
        CamStat              = 55,

        // Names the client uses for the same packets.
        Unknown = ptNone,
        control = ptReply,
        SP_RES = ptReply,
        pkTIMG = ptJpeg,
        mjpg = ptMSJpeg,
        Sound_MP3 = ptGSM,
        HW = ptHW,
        Log = ptLog,
        SSP_COMMUSEREVENTLIST_PACKET = ptEventList,
        // the export panel's names of the PRO boards' (DVRIP) frames and the one-packet audio+video frame
        t_DVRIP_Video = ptPROIFrame, t_DVRIP_IFrame = ptPRODeltaFrame, t_DVRIP_Audio = ptPROAudioFrame,
        t_AudioVideo = ptAVOneDeltaPacket,
    }
    /// <summary>
    /// Because data is an array reference, the struct is not blittable, and dataLegth is a separate
    /// field set independently of data.Length.
    /// </summary>
    public struct PTZ3CommandsPacket
    {
        public byte CamNo;
        public int dataLegth;
        public byte[] data;
    }

    /// <summary>
    /// The masks here are ushort, which holds 16 bits, while the _32 structs widen them to uint
    /// with 32 bits.
    /// </summary>
    internal struct PlayerFilter_16
    {
        public ushort cammask;
        public ushort alarmmask;
        public ushort motionmask;
        public byte audiomask;
        public byte direction;
        public int timepos;
        public int skipframes;
        public int skipsec;
        public ushort ext_audio_mask;
    }
    /// <summary>
    /// Unlike PlayerFilter_16 and StorageFilter_32 it has no motionmask, and its skipframes is
    /// unsigned, so its fields do not line up with StorageFilter_32 despite the same mask width.
    /// </summary>
    internal struct PlayerFilter_32
    {
        public uint cammask;
        public uint alarmmask;
        public byte audiomask;
        public byte direction;
        public int timepos;
        public uint skipframes;
        public int skipsec;
        public uint ext_audio_mask;
    }
    /// <summary>
    /// All eight bits of the byte are taken (0x01 to 0x80), so no further flag fits. Combining
    /// flags works bitwise, for example MainVideoKeyFrames | MainVideoDeltaFrames | Audio gives
    /// 0x01 | 0x02 | 0x40 = 0x43.
    /// </summary>
    [System.Flags]
    public enum RealtimeFilterChannelMode : byte
    {
        // Все по умолчанию выключено
        None = 0x00,
        // Основные ключевые кадры
        MainVideoKeyFrames = 0x01,
        // Основные содержательные кадры
        MainVideoDeltaFrames = 0x02,
        // Основные ключевые кадры только для анализа содержимого
        MainVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 0x04,
        // Вспомогательные ключевые кадры
        SubVideoKeyFrames = 0x08,
        // Вспомогательные содержательные кадры
        SubVideoDeltaFrames = 0x10,
        // Вспомогательные ключевые кадры только для анализа содержимого
        SubVideoKeyFramesOnlyAfterVideoAnalyticsEvent = 0x20,
        // Аудио пакеты
        Audio = 0x40,
        // Пакеты событий
        Events = 0x80,
    }
    /// <summary>
    /// Both fields are 4-byte ints, since EPacketType's underlying type is int, so in the default
    /// sequential layout the header is 8 bytes: the type, then the size.
    /// </summary>
    public struct SPacketHeader
    {
        public EPacketType PacketType;
        public int size;
    }

    /// <summary>
    /// The struct uses the default sequential layout: three uints take bytes 0 to 11, and the two
    /// byte fields are padded to 16 before timepos, for 32 bytes in all. The struct is passed by
    /// ref to StoragePlayerSetFilter, so reordering or retyping a field changes what the callee
    /// reads.
    /// </summary>
    public struct StorageFilter_32
    {
        public uint cammask;
        public uint alarmmask;
        public uint motionmask;
        public byte audiomask;
        public byte direction;
        public int timepos;
        public int skipframes;
        public int skipsec;
        public uint ext_audio_mask;
    }
    /// <summary>
    /// Ext2 to Ext4 carry their ext number as the value; default(FileSystemType) is Ошибка (0).
    /// </summary>
    public enum FileSystemType : byte
    {
        Ошибка = 0,
        Неизвестная = 1,
        Ext2 = 2,
        Ext3 = 3,
        Ext4 = 4
    }
}
