/*
 * Managed mirrors of native device-SDK records and numeric codes, shaped so the interop marshaler
 * can copy them to and from unmanaged memory. C# structs are sequential by default, so the
 * declared order of every field, public or private, fixes its native offset, and each MarshalAs
 * SizeConst fixes the inline width of a string or array. With no CharSet given, strings and chars
 * marshal as one-byte ANSI characters, and bool and Boolean fields as four-byte values. Nested
 * structs are embedded by value, so resizing one changes the size of every struct that contains
 * it. The enums carry codes as plain integers.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ВидеоКлиент.Imp.ZenroRixRegistratorWrapper
{
    #region DEMO程序定义的一些结构

    #region 用户结构
    /// <summary>
    /// Size = 4 pins the native size at four bytes, matching the four inline bytes of c; when
    /// copied to native memory c should hold exactly four elements, since an embedded array whose
    /// length differs from SizeConst does not match the declared layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    public struct CONFIG_IPAddress   // IP地址结构
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] c;
    }
    #endregion

    //用来存储设备信息
    public struct DEV_INFO
    {
        /// <summary>
        /// nListNum, lLoginID and lID are plain 32-bit ints, so a value kept in lLoginID stays four
        /// bytes wide even in a 64-bit process, unlike an IntPtr.
        /// </summary>
        public int nListNum;                                        //枚序号
        public int lLoginID;                                        //由登入接口返回的设备登入句柄
        public int lID;                                             //登陆ID或连接ID，用于预览或回放
        /// <summary>
        /// ByValTStr with SizeConst 60 reserves a 60-byte inline buffer; the marshaler
        /// null-terminates it, so at most 59 characters survive and longer names are cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public String szDevName;                                    //设备名称
        /// <summary>
        /// Same scheme with 15 characters: up to 14 characters plus the terminating null fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public String szIpaddress;                                  //IP地址
        /// <summary>
        /// szUserName and szPsw each get 8 characters inline, leaving 7 usable characters apiece
        /// after the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public String szUserName;                                   //用户名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public String szPsw;                                        //用户密码
        public int nPort;                                           //设备服务端口号
        //  设备规格信息
        public int nTotalChannel;                                   //视频输入路数
        /// <summary>
        /// NetComm and NetDeviceInfo are embedded by value, not by pointer, so the whole of each
        /// nested struct sits inside DEV_INFO and any change to them moves bSerialID and every
        /// later field.
        /// </summary>
        public SDK_CONFIG_NET_COMMON NetComm;                       //设备基本配置，详见防火墙配置
        public H264_DVR_DEVICEINFO NetDeviceInfo;                   //设备基本信息，详见通用结构体 H264_DVR_DEVICEINFO
        public Boolean bSerialID;                                   //是否通过序列号进行连接
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szSerIP;                                      //中心服务器IP
        public int nSerPort;                                        //中心服务器端口
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String szSerialInfo;                                 //设备序列号
    }

    public struct H264_DVR_CLIENTINFO
    {
        public Int32 nChannel;                    // Channel has NO BEGIN with 0
        public Int32 nStream;               // Main = 0, Extra1 = 1, Extra2 = 2, Extra3 = 3
        public Int32 nMode;
        public Int32 nComType;                  // 0:TCP 1:UDP
        /// <summary>
        /// hWnd is an IntPtr, so H264_DVR_CLIENTINFO is 20 bytes in a 32-bit process and 24 in a
        /// 64-bit one: four Int32 fields fill 16 bytes and the 8-byte pointer sits at offset 16
        /// without padding.
        /// </summary>
        public IntPtr hWnd;
    }

    /// <summary>
    /// Worked size: two Int32 (8 bytes), two H264_DVR_TIME of 24 bytes each (48), a 32-character
    /// szCard (32) and a UInt32 hWnd (4) give 92 bytes, with no padding since every member is
    /// 4-byte aligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct H264_DVR_FINDINFO
    {
        public Int32 nChannelN0;
        /// <summary>
        /// Holds a MEDIA_FILE_TYPE code as a plain Int32, so callers cast the enum value; for
        /// example (int)MEDIA_FILE_TYPE.MEDIA_FILE_AVI gives 2.
        /// </summary>
        public Int32 nFileType;     //MEDIA_FILE_TYPE
        public H264_DVR_TIME startTime;
        public H264_DVR_TIME endTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String szCard;
        /// <summary>
        /// Unlike H264_DVR_CLIENTINFO.hWnd this is a fixed UInt32, so the struct keeps the same
        /// 92-byte size in 32- and 64-bit processes.
        /// </summary>
        public UInt32 hWnd;
    }

    /// <summary>
    /// Six Int32 fields, 24 bytes in all; nothing here checks that they form a valid date or time,
    /// so a zeroed value passes through as is.
    /// </summary>
    public struct H264_DVR_TIME
    {
        public Int32 dwYear;
        public Int32 dwMonth;
        public Int32 dwDay;
        public Int32 dwHour;
        public Int32 dwMinute;
        public Int32 dwSecond;
    }

    public struct H264_DVR_FILE_DATA
    {
        public Int32 ch;                                    //通道；    
        public Int32 size;                                   //文件大小；        
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 108)]
        public String sFileName;                            //文件名；
        /// <summary>
        /// stBeginTime and stEndTime are embedded SDK_SYSTEM_TIME values, a different time struct
        /// from the H264_DVR_TIME used in H264_DVR_FINDINFO.
        /// </summary>
        public SDK_SYSTEM_TIME stBeginTime;                 //时间类型结构体；        
        public SDK_SYSTEM_TIME stEndTime;                   //时间类型结构体；
        /// <summary>
        /// hWnd is again a fixed four-byte UInt32 rather than a pointer-sized handle.
        /// </summary>
        public UInt32 hWnd;                                 // 操作句柄；        
    }

    //H264_DVR_MatrixGetCameraInfo
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_AllCameraParam
    {
        /// <summary>
        /// Exactly 16 SDK_CameraParam entries sit inline, so the native size is 16 times the size
        /// of SDK_CameraParam and the managed array should have 16 elements before it is copied
        /// out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public SDK_CameraParam[] vCameraParamAll;
    }
    #endregion

    /// <summary>
    /// Field order fixes the native offsets: three 64-character version strings, then tmBuildTime,
    /// then sSerialNumber. tmBuildTime has no access modifier and is private, yet it still takes
    /// its slot between sEncryptVersion and sSerialNumber, so it cannot be removed or moved without
    /// shifting every later field.
    /// </summary>
    public struct H264_DVR_DEVICEINFO
    {
        // 软件版本,16位，高8位是主版本，低八位是次版本
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String sSoftWareVersion;
        // 硬件版本
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String sHardWareVersion;
        //  加密信息暂不公开
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String sEncryptVersion;
        // 编译时间
        SDK_SYSTEM_TIME tmBuildTime;
        // 序列号
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String sSerialNumber;
        // 视频输入路数
        public Int32 byChanNum;
        public Int32 iVideoOutChannel;		// 有的设备的通道数和主界面上能看到的通道数不一致, 如下NVS, 对外的通道数是32,而内部的编码通道, 比如8K的通道数是64个.
        public Int32 byAlarmInPortNum;		///< DVR报警输入路数
        public Int32 byAlarmOutPortNum;		///< DVR报警输出路数
        public Int32 iTalkInChannel;		///< 对讲输入路数
        public Int32 iTalkOutChannel;		///< 对讲输出路数
        public Int32 iExtraChannel;			///< 辅码流个数，如果设备支持辅码流则为1,如果是多辅码流，则为通道数，比如本DVR如果支持多辅码流，则的值与byChanNum一致
        public Int32 iAudioInChannel;		// 音频输入通道数
        public Int32 iCombineSwitch;		///< 音视频合成开关，第1bit位为1的时候表示音视频合成编码输出，为0的时候表示分开编码输出
        public Int32 iDigChannel;	        // 数字通道个数
        /// <summary>
        /// uiDeviceRunTime is two bytes wide; sequential layout adds two bytes of padding after it
        /// so that deviceTye, an int-backed enum, starts on a four-byte boundary.
        /// </summary>
        public UInt16 uiDeviceRunTime;		// 设备运行时间，单位分钟
        /// <summary>
        /// The enum marshals as its underlying int, and a code outside 0 to 6 is still stored,
        /// since C# enums accept any value of their underlying type.
        /// </summary>
        public SDK_DeviceType deviceTye;		// 设备的类型
        // 备用
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String sHardWare;
    }

    // 设备类型
    public enum SDK_DeviceType
    {
        /// <summary>
        /// Values are set explicitly, so reordering members does not change the codes read from
        /// H264_DVR_DEVICEINFO.deviceTye.
        /// </summary>
        SDK_DEVICE_TYPE_DVR = 0,
        SDK_DEVICE_TYPE_NVS = 1,
        SDK_DEVICE_TYPE_IPC = 2,
        SDK_DEVICE_TYPE_HVR = 3,
        SDK_DEVICE_TYPE_IVR = 4,
        SDK_DEVICE_TYPE_MVR = 5,
        SDK_DEVICE_TYPE_NR = 6,
    }

    //存放录像下载、录像回放的结构体
    public enum MEDIA_FILE_TYPE
    {
        MEDIA_FILE_NONE = 0,							// 没有类型过滤
        MEDIA_FILE_H264 = 1,						// H.264节点
        MEDIA_FILE_AVI = 2,						// AVI节点
        MEDIA_FILE_RMVB = 3,						// RMVB节点
        MEDIA_FILE_MPG4 = 4,						// MPG4
        /// <summary>
        /// MEDIA_FILE_NUM is one past the last file type, so the real types run from 0 to 4 and 5
        /// can bound a loop over them.
        /// </summary>
        MEDIA_FILE_NUM = 5                              // 最大值
    }

    // 本地回放控制
    public enum SDK_LoalPlayAction
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order; the enum only names codes and holds no logic.
        /// </summary>
        SDK_Local_PLAY_PAUSE = 0,
        SDK_Local_PLAY_CONTINUE = 1,
        SDK_Local_PLAY_FAST = 2,
        SDK_Local_PLAY_SLOW = 3,
    }

    public struct SDK_MOTIONCONFIG
    {
        /// <summary>
        /// bEnable is a four-byte bool in native memory, so together with iLevel it fills 8 bytes
        /// and mRegion starts at offset 8.
        /// </summary>
        public bool bEnable;							// 移动侦测使能
        public int iLevel;								// 灵敏度级别 At [0,5];6为关闭
        /// <summary>
        /// 22 UInt32 masks of 32 bits each take 88 bytes inline, and the managed array should hold
        /// 22 elements when copied out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public UInt32[] mRegion;						// 移动侦测区域, 用 bit 表示区域的块位置, 从左到右, 从上到下，按22*19的尺寸来划分。
        /// <summary>
        /// hEvent has no access modifier, so it is private; the whole SDK_EventHandler is embedded
        /// after mRegion, at offset 8 + 88 = 96.
        /// </summary>
        SDK_EventHandler hEvent;			            // 报警事件处理
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_MOTIONCONFIG_ALL
    {
        SDK_MOTIONCONFIG[] vMotionDetectAll;
    }

    // 移动侦测区域的行列数
    internal struct SDK_MotionDetectFunction
    {
        /// <summary>
        /// Two Int32 counts, 8 bytes; the struct is internal, so only this assembly can use it.
        /// </summary>
        public int iGridRow;
        public int iGridColumn;
    }

    public enum SDK_CONFIG_TYPE
    {
        /// <summary>
        /// Every member has an explicit value, running without gaps from 0 to 195, so reordering or
        /// inserting names does not change any existing code.
        /// </summary>
        E_SDK_CONFIG_NOTHING = 00,                  //无意义
        E_SDK_CONFIG_USER = 01,                     //用户配置     
        E_SDK_CONFIG_ADD_USER = 02,                 //要增加用户信息
        E_SDK_CONFIG_MODIFY_USER = 03,              //要修改用户的信息
        E_SDK_CONFIG_DELETE_USER = 04,              //要删除的用户信息
        E_SDK_CONFIG_ADD_GROUP = 05,                //要增加的组信息
        E_SDK_CONFIG_MODIFY_GROUP = 06,             //要修改的组信息
        E_SDK_COFIG_DELETE_GROUP = 07,              //要删除组的信息
        /// <summary>
        /// C# has no octal literals, so 08 and 09 are ordinary decimal 8 and 9, like the other
        /// zero-padded values from 00 up.
        /// </summary>
        E_SDK_CONFIG_MODIFY_PSW = 08,               //修改用户密码,作用是先锁定再去修改
        E_SDK_CONFIG_ABILITY_SYSFUNC = 09,          //查询设备支持的系统属性
        E_SDK_CONFIG_ABILTY_ENCODE = 10,            // 查询设备支持的视频编码属性
        E_SDK_CONFIG_ABILITY_PTZPRO = 11,           // 查询设备支持的PTZ功能
        E_SDK_COMFIG_ABILITY_COMMPRO = 12,          ///< 查询设备支持的串口功能 
        E_SDK_CONFIG_ABILITY_MOTION_FUNC = 13,      ///< 查询设备支持的移动侦测属性
        E_SDK_CONFIG_ABILITY_BLIND_FUNC = 14,       ///< 查询设备支持的视频遮挡属性
        E_SDK_CONFIG_ABILITY_DDNS_SERVER = 15,      ///< 查询设备支持的DDNS
        E_SDK_CONFIG_ABILITY_TALK = 16,				///< 查询设备对讲能力
        E_SDK_CONFIG_SYSINFO = 17,                  ///< 设备信息
        E_SDK_CONFIG_SYSNORMAL = 18,                ///< 常规配置
        E_SDK_CONFIG_SYSENCODE = 19,                ///< 视频编码配置
        E_SDK_CONFIG_SYSNET = 20,                   ///< 网络基本配置
        E_SDK_CONFIG_PTZ = 21,                      ///< 云台配置
        E_SDK_CONFIG_COMM = 22,                     ///< 串口配置
        E_SDK_CONFIG_RECORD = 23,                   ///< 录像配置
        E_SDK_CONFIG_MOTION = 24,                   ///< 移动侦测配置
        E_SDK_CONFIG_SHELTER = 25,                  ///< 视频遮挡配置
        E_SDK_CONFIG_VIDEO_LOSS = 26,               ///< 视频丢失配置
        E_SDK_CONFIG_ALARM_IN = 27,                 ///< 本地报警输入配置
        E_SDK_CONFIG_ALARM_OUT = 28,                ///< 本地报警输出配置
        E_SDK_CONFIG_DISK_MANAGER = 29,             ///< 硬盘管理配置
        E_SDK_CONFIG_OUT_MODE = 30,                 ///< 视频输出模式
        E_SDK_CONFIG_CHANNEL_NAME = 31,             ///< 通道名称配置
        E_SDK_CONFIG_AUTO = 32,
        E_SDK_CONFIG_DEFAULT = 33,
        E_SDK_CONFIG_DISK_INFO = 34,
        E_SDK_CONFIG_LOG_INFO = 35,
        E_SDK_CONFIG_NET_IPFILTER = 36,             ///< IP过滤
        E_SDK_CONFIG_NET_DHCP = 37,                 ///< DHCP
        E_SDK_CONFIG_NET_DDNS = 38,                 ///< DDNS
        E_SDK_CONFIG_NET_EMAIL = 39,                ///< E-Mail
        E_SDK_CONFIG_NET_MULTICAST = 40,            ///< 组播
        E_SDK_CONFIG_NET_NTP = 41,                  ///< NTP
        E_SDK_CONFIG_NET_PPPOE = 42,                ///< PPPOE
        E_SDK_CONFIG_NET_DNS = 43,                  ///< DNS
        E_SDK_CONFIG_NET_FTPSERVER = 44,            ///< FTPSERVER
        E_SDK_CONFIG_SYS_TIME = 45,						///< 系统时间
        E_SDK_CONFIG_CLEAR_LOG = 46,					///< 清除日志
        E_SDK_REBOOT_DEV = 47,							///< 重启
        E_SDK_CONFIG_ABILITY_LANG = 48,					///< 支持的语言
        E_SDK_CONFIG_VIDEO_FORMAT = 49,					///< 录像编码模式
        E_SDK_CONFIG_COMBINEENCODE = 50,				///< 录像编码模式
        E_SDK_CONFIG_EXPORT = 51,						///< 导出配置
        E_SDK_CONFIG_IMPORT = 52,						///< 导入配置
        E_SDK_LOG_EXPORT = 53,                  ///< 导出日志，目前只是远程使用了
        E_SDK_CONFIG_COMBINEENCODEMODE = 54,    ///< 组合编码模式
        E_SDK_WORK_STATE = 55,					///< 工作状态
        E_SDK_ABILITY_LANGLIST = 56,            ///< 语言列表
        E_SDK_CONFIG_NET_ARSP = 57,             ///< ARSP配置
        E_SDK_CONFIG_SNAP_STORAGE = 58,         ///< 快照存储器
        E_SDK_CONFIG_NET_3G = 59,               ///< 3G配置
        E_SDK_CONFIG_NET_MOBILE = 60,           ///< 手机接入
        E_SDK_CONFIG_UPGRADEINFO = 61,          ///< 升级信息
        E_SDK_CONFIG_NET_DECODER = 62,          ///< 解码器配置信息
        E_SDK_ABILITY_VSTD = 63,                ///< 当前支持的视频制式
        E_SDK_CONFIG_ABILITY_VSTD = 64,         ///< 当前视频制式
        E_SDK_CONFIG_NET_UPNP = 65,             ///< 设置获取UPNP
        E_SDK_CONFIG_NET_WIFI = 66,             ///< 设置获取WIFI
        E_SDK_CONFIG_NET_WIFI_AP_LIST = 67,     ///< 获取WIFI 热点列表
        E_SDK_CONFIG_SYSENCODE_SIMPLIIFY = 68,  ///< 精简模式下配置视频编码
        E_SDK_CONFIG_ALARM_CENTER = 69,			///< 报警中心服务器配置
        E_SDK_CONFIG_NET_ALARM = 70,            ///< 风火报警
        E_SDK_CONFIG_NET_MEGA = 71,             ///< 手机平台服务器
        E_SDK_CONFIG_NET_XINGWANG = 72,         ///< 星网手机平台服务器
        E_SDK_CONFIG_NET_SHISOU = 73,           ///< 仕首手机平台服务器
        E_SDK_CONFIG_NET_VVEYE = 74,			///< 精视手机
        E_SDK_CONFIG_NET_PHONEMSG = 75,			///< 发送UTF-8编码的短信
        E_SDK_CONFIG_NET_PHONEMEDIAMSG = 76,    ///< 彩信
        E_SDK_VIDEO_PREVIEW = 77,               ///< 设备视频预览的时候使用,另外的每个设备也有自己的配置参数,但是跟具体的设备有关
        E_SDK_CONFIG_NET_DECODER_V2 = 78,       ///< 解码器配置信息
        E_SDK_CONFIG_NET_DECODER_V3 = 79,       ///< 解码器配置信息
        E_SDK_CONFIG_ABILITY_SERIALNO = 80,     ///< 能力集序列号
        E_SDK_CONFIG_NET_RTSP = 81,				///< RTSP服务端口
        E_SDK_GUISET = 82,                      ///< 界面设置，目前主要是日期格式，时间格式等
        E_SDK_CATCHPIC = 83,                    ///< 请求设备抓图上传
        E_SDK_VIDEOCOLOR = 84,					///< 视频亮度，对比度等设置
        E_SDK_CONFIG_COMM485 = 85,              ///< 串口配置
        E_SDK_COMFIG_ABILITY_COMMPRO485 = 86,   ///< 查询设备支持的串口功能
        E_SDK_CONFIG_SYS_TIME_NORTC = 87,       ///< 系统时间不写RTC。 注意写时要与E_SDK_CONFIG_SYS_TIME区分开，切记！
        E_SDK_CONFIG_REMOTECHANNEL = 88,        ///< 远程通道配置，适合于NVS、HVR等系列产品中的车载端设备，用于指定要录像的通道
        E_SDK_CONFIG_OPENTRANSCOMCHANNEL = 89,  ///<打开透明串口通道，用于串口双向透传
        E_SDK_CONFIG_CLOSETRANSCOMCHANNEL = 90,  ///<关闭透明串口通道，用于串口双向透传
        E_SDK_CONFIG_SERIALWIRTE = 91,          ///<串口写入数据，用于串口双向透传
        E_SDK_CONFIG_SERIALREAD = 92,           ///<读串口数据，用于串口双向透传
        E_SDK_CONFIG_CHANNELTILE_DOT = 93,      ///< 通道标题矩阵点阵
        E_SDK_CONFIG_CAMERA = 94,
        E_SDK_CONFIG_ABILITY_CAMERA = 95,
        E_SDK_CONFIG_BUGINFO = 96,               ///< 缺陷信息
        E_SDK_CONFIG_STORAGENOTEXIST = 97,       ///<  存储位置没有找到 
        E_SDK_CONFIG_STORAGELOWSPACE = 98,       ///<  存储位置空间不足
        E_SDK_CONFIG_STORAGEFAILURE = 99,        ///<  存储位置出现故障
        E_SDK_CFG_NETIPCONFLICT = 100,
        E_SDK_CFG_NETABORT = 101,                ///< 网络断开
        E_SDK_CONFIG_CHNSTATUS = 102,            ///< 上报通道状态
        E_SDK_CONFIG_CHNMODE   = 103,			 ///< 车载通道模式
        E_SDK_CONFIG_NET_DAS   = 104,			 ///< 车载数据采集服务配置
        E_SDK_CONFIG_CAR_INPUT_EXCHANGE   = 105, ///< 车载输入口转换
        E_SDK_CONFIG_DELAY_TIME = 106,			 ///< 系统保留时间
        E_SDK_CONFIG_NET_ORDER = 107,		///< 网络字节顺序
        E_SDK_CONFIG_ABILITY_NETORDER = 108,	///< 网络字节顺序能力集
        E_SDK_CONFIG_CARPLATE = 109,			///< 车牌配置
        E_SDK_CONFIG_LOCALSDK_NET_PLATFORM = 110,///< 本地配置获取SDK平台主动上传服务配置
        E_SDK_CONFIG_GPS_TIMING = 111,			///< GPS授时GPS授时配置
		E_SDK_CONFIG_VIDEO_ANALYZE = 112,		///< 视频分析配置
        E_SDK_CONFIG_GODEYE_ALARM = 113,        ///< 金视报警对接配置
        E_SDK_CONFIG_NAT_STATUS_INFO = 114,
        E_SDK_CONFIG_BUGINFOSAVE = 115,
		E_SDK_CONFIG_MEDIA_WATERMARK= 116,		///< 图像叠加水印
		E_SDK_CONFIG_ENCODE_STATICPARAM=117,
		E_SDK_CONFIG_LOSS_SHOW_STR	=	118,	///< 无视频显示配置
        E_SDK_CONFIG_DIGMANAGER_SHOW = 119,
        E_SDK_CONFIG_ABILITY_ANALYZEABILITY = 120,
        E_SDK_CONFIG_VIDEOOUT_PRIORITY = 121,
        E_SDK_CONFIG_NAT = 122,
        E_SDK_CONFIG_CPCINFO = 123,             ///< LED配置
        E_SDK_CONFIG_STORAGE_POSITION = 124,
        E_SDK_CONFIG_ABILITY_CARSTATUSNUM = 125,
        E_SDK_CFG_VPN = 126,
        E_SDK_CFG_VIDEOOUT = 127,
        E_SDK_CFG_ABILITY_VGARESOLUTION = 128,
        E_SDK_CFG_NET_LOCALSEARCH = 129,
        E_SDK_CFG_NETPLAT_KAINENG = 130,
        E_SDK_CFG_ENCODE_STATICPARAM_V2 = 131,
        E_SDK_ABILITY_ENC_STATICPARAM = 132,
        E_SDK_CFG_C7_PLATFORM = 133,
        E_SDK_CFG_MAIL_TEST = 134,
        E_SDK_CFG_NET_KEYBOARD = 135,
        E_SDK_ABILITY_NET_KEYBOARD = 136,
        E_SDK_CFG_SPVMN_PLATFORM = 137,
        E_SDK_CFG_PMS = 138,
        E_SDK_CFG_OSD_INFO = 139,
        E_SDK_CFG_KAICONG = 140,
        E_SDK_CFG_DIGITAL_REAL = 141,
        E_SDK_ABILITY_PTZCONTROL = 142,
        E_SDK_CFG_XMHEARTBEAT = 143,
        E_SDK_CFG_MONITOR_PLATFORM = 144,
        E_SDK_CFG_PARAM_EX = 145,
        E_SDK_CFG_NETPLAT_ANJU_P2P = 146,
        E_SDK_GPS_STATUS = 147,
        E_SDK_WIFI_STATUS = 148,
        E_SDK_3G_STATUS = 149,
        E_SDK_DAS_STATUS = 150,
        E_SDK_ABILITY_DECODE_DELEY = 151,
        E_SDK_CFG_DECODE_PARAM = 152,
        E_SDK_CFG_VIDEOCOLOR_CUSTOM = 153,
        E_SDK_ABILITY_ONVIF_SUB_PROTOCOL = 154,
        E_SDK_CONFIG_EXPORT_V2 = 155,
        E_SDK_CFG_CAR_BOOT_TYPE = 156,
        E_SDK_CFG_IPC_ALARM = 157,
        E_SDK_CFG_NETPLAT_TUTK_IOTC = 158,
        E_SDK_CFG_BAIDU_CLOUD = 159,
        E_SDK_CFG_PMS_MSGNUM = 160,
        E_SDK_CFG_IPC_IP = 161,
        E_SDK_ABILITY_DIMEN_CODE = 162,
        E_SDK_CFG_MOBILE_WATCH = 163,
        E_SDK_CFG_BROWSER_LANGUAGE = 164,
        E_SDK_CFG_TIME_ZONE = 165,
        E_SDK_CFG_NETBJTHY = 166,
        E_SDK_ABILITY_MAX_PRE_RECORD = 167,
        E_SDK_CFG_DIG_TIME_SYN = 168,
        E_SDK_CONFIG_OSDINFO_DOT = 169,
        E_CFG_NET_POS = 170,
        E_SDK_CFG_CUSTOMIZE_OEMINFO = 171,
        E_SDK_CFG_DIGITAL_ENCODE = 172,
        E_SDK_CFG_DIGITAL_ABILITY = 173,
        E_SDK_CFG_ENCODECH_DISPLAY = 174,
        E_SDK_CFG_RESUME_PTZ_STATE = 175,
        E_SDK_CFG_LAST_SPLIT_STATE = 176,
        E_SDK_CFG_SYSTEM_TIMING_WORK = 177,
        E_SDK_CFG_GBEYESENV = 178,
        E_SDK_ABILITY_AHD_ENCODE_L = 179,
        E_SDK_CFG_SPEEDALARM = 180,
        E_SDK_CFG_CORRESPONDENT_INFO = 181,
        E_SDK_SET_OSDINFO = 182,
        E_SDK_SET_OSDINFO_V2 = 183,
        E_SDK_ABILITY_SUPPORT_EXTSTREAM = 184,
        E_SDK_CFG_EXT_RECORD = 185,
        E_SDK_CFG_APP_DOWN_LINK = 186,
        E_SDK_CFG_EX_USER_MAP = 187,
        E_SDK_CFG_TRANS_COMM_DATA = 188,
        E_SDK_EXPORT_LANGUAGE = 189,
        E_SDK_IMPORT_LANGUAGE = 190,
        E_SDK_DELETE_LANGUAGE = 191,
        E_SDK_CFG_UPGRADE_VERSION_LIST = 192,
        E_SDK_CFG_GSENSORALARM = 193,
        E_SDK_CFG_USE_PROGRAM = 194,
        E_SDK_CFG_FTP_TEST = 195,
    }

    [StructLayout(LayoutKind.Sequential)]
    public  struct SDK_ExposureCfg 
    {
	    /// <summary>
	    /// Three four-byte fields, 12 bytes with no padding.
	    /// </summary>
	    public Int32 level;
	    public UInt32 leastTime;
	    public UInt32 mostTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_GainCfg 
    {		
	    /// <summary>
	    /// Two Int32 values, 8 bytes in this order.
	    /// </summary>
	    public Int32 gain;	
	    public Int32 autoGain;
    }

    /// <summary>
    /// Declared without StructLayout and closed with a semicolon, which C# allows after a struct;
    /// it is still two Int32 fields, 8 bytes, in declared order.
    /// </summary>
    public  struct SDK_NetKeyBoardData 
    {
        public Int32 iValue;
        public Int32 iState;
    };

    /// <summary>
    /// Same shape as SDK_NetKeyBoardData, an Int32 pair, but a separate type, so one cannot be
    /// passed where the other is expected.
    /// </summary>
    public struct SDK_NetAlarmInfo
    {
        public Int32 iEvent;
        public Int32 iState;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_NetAlarmCenterConfig
    {
	    /// <summary>
	    /// bEnable takes four bytes and the 64 chars of sAlarmServerKey take one byte each under
	    /// the default ANSI setting, so these first two fields span 68 bytes before Server.
	    /// </summary>
	    public bool	bEnable;
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	    public Char[] sAlarmServerKey;
	    public SDK_RemoteServerConfig	Server;
	    /// <summary>
	    /// bAlarm and bLog follow the nested Server config, each four bytes wide.
	    /// </summary>
	    public bool bAlarm;
	    public bool bLog;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_NetAlarmServerConfigAll
    {
	    /// <summary>
	    /// Five SDK_NetAlarmCenterConfig entries inline; the array should hold five elements when
	    /// copied to native memory.
	    /// </summary>
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
	    public SDK_NetAlarmCenterConfig[] vAlarmServerConfigAll;
    }

    //////////////////////////////////////////////////////////////////////////
    ///样张使用的一系列结构图像编码能力参照JPS  20111222
    /////////////////////////////////////////////////////////////////////
    public struct CONFIG_EncodeAbility 
    {
	    /// <summary>
	    /// Every field is private, so code outside the struct cannot read or set them; values reach
	    /// them only by marshaling or reflection. Worked size: 4 + 4 + three 32-entry uint arrays
	    /// (384) + two arrays of five 20-byte SDK_EncodeInfo (200) + 4 = 596 bytes.
	    /// </summary>
	    uint iMaxEncodePower;					// 此设备的最大编码能力
	    int iChannelMaxSetSync;				// 各个通道的最大编码能力设置是否与第一个通道的一致
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	    uint[] nMaxPowerPerChannel;				    // 每个通道的最大编码能力
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	    uint[] ImageSizePerChannel;				    // 各种图像分辨率组合的掩码，共32个
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	    uint[] ExImageSizePerChannel;			    // 各种视频余量图像尺寸，与图像尺寸一一对应
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
	    SDK_EncodeInfo[] vEncodeInfo;						///主、辅码流编码类型 能力位信息
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
	    SDK_EncodeInfo[] vCombEncInfo;					// 组合编码类型能力信息（目前只支持主码流方式的组合编码）， 分别是NONE／WD1／2HD／D1／2CIF，如果为1，表示支持该种类型
	    int iMaxBps;					// 此设备最大支持的编码码流
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_CONFIG_VIDEOCOLOR 
    {
	    /// <summary>
	    /// Two SDK_VIDEOCOLOR entries inline; the array should have two elements when copied out.
	    /// </summary>
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
	    public SDK_VIDEOCOLOR[] dstVideoColor;
    }

    /// <summary>
    /// The single private tsSchedule array holds 42 SDK_TIMESECTION entries inline, so the struct's
    /// size is 42 times that element's size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public  struct SDK_CONFIG_WORKSHEET
    {
	    // 工作时间表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
	    SDK_TIMESECTION[] tsSchedule;
    }

    // 云台联动
    public struct SDK_PtzLinkConfig
    {
        /// <summary>
        /// Two private Int32 fields, 8 bytes; this type is embedded 32 times in
        /// SDK_EventHandler.PtzLink.
        /// </summary>
        int iType;
        int iValue;
    }

    /// <summary>
    /// All fields are private. Field order sets the native offsets: eight four-byte values (32
    /// bytes), then the 32-entry PtzLink array (256 bytes), then the embedded schedule, then 15
    /// four-byte bools, dwShowInfoMask and 64 one-byte chars.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_EventHandler
    {
	    uint	dwRecord;		//该联动的录像通道号码bit0-0通道，bit1-1通道，…
	    int	iRecordLatch;	//录像联动时间
	    uint	dwTour;			//轮训通道 每个bit表明一个通道
	    uint	dwSnapShot;		//抓拍通道 每个bit表明一个通道
	    uint	dwAlarmOut;		//输出继电器号码报警开关联动
	    uint	dwMatrix;		//captureOnly=0: 实时表示单个视频
				                    //captureOnly>0: 矩阵联动
	    int	iEventLatch;	//延时时间 0~15s
	    int	iAOLatch;		//输出联动延时时间
	    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	    SDK_PtzLinkConfig[]	PtzLink;
	    SDK_CONFIG_WORKSHEET schedule;
	    bool	bRecordEn;		//记录星期选择表
	    bool	bTourEn;		//记录星期选择表
	    bool	bSnapEn;		//记录星期选择表
	    bool	bAlarmOutEn;		//记录星期选择表
	    bool	bPtzEn;			//记录星期选择表
	    bool	bTip;
	    bool	bMail;			// 发邮件
	    bool	bMessage;
	    bool	bBeep;			// Buzzer
	    bool	bVoice;
	    bool	bFTP;
	    bool	bMatrixEn;		//连接到电视墙使能
	    bool	bLog;		    // 报警事件
	    bool	bMessagetoNet;	// 上传至网络
	    bool	bShowInfo; 		// 屏幕显示
	    uint dwShowInfoMask;	
        /// <summary>
        /// pAlarmInfo is 64 chars inline, one byte each under the default ANSI setting; as a char
        /// array rather than a string it gets no added null terminator when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	    char[]		pAlarmInfo;				// 报警信息
    }

    /// <summary>
    /// Five four-byte members give 20 bytes per entry; CONFIG_EncodeAbility embeds ten of these
    /// across vEncodeInfo and vCombEncInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_EncodeInfo
    {
	    bool bEnable;			    // 是否启用该种编码	
	    /// <summary>
	    /// iStreamType is Int32 and uiCompression UInt32, so stream and compression codes are
	    /// stored as raw numbers rather than enum values.
	    /// </summary>
	    Int32 iStreamType;              // 码流类型，可以参考SDK_StreamType
	    bool bHaveAudio;		        // 是否带音频	
	    UInt32 uiCompression;            // 编码压缩类型，可以参考SDK_CompressionType;    
	    UInt32 uiResolution;		        // 编码分辨率：按位表示的方式，1表示支持该分辨率，0表示不支持该分辨率，可以参考SDK_Resolution
    }

    
}
