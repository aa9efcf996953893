using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;

namespace Domination
{
    #region Delegates

    public delegate void ViewChangedHandler();

    /// <summary>
    /// The enumerator is non-generic, so a handler must cast each element it reads, and it sees the
    /// items only once unless the enumerator supports Reset.
    /// </summary>
    public delegate void UserEventsRecievedHandler(HOST server, IEnumerator enumerator);

    public delegate void UserActionHandler(string description);

    public delegate void PlayModeChagedHandler(PlayMode playMode); //played mode has changed
    public delegate void PlayTimeChagedHandler(long time);//time of playing has changed
    public delegate void ReadyToPlayHandler(bool ready);//depend on it player is ready for player or not
    public delegate void PlayerStoppedHandler();//user has stoped player

    public delegate void VersEventHandler(HOST host, int sourceIndex, int deviceAddr, long timeStamp,
           int state, bool isDuty, bool isFire);
    public delegate void ServerLogEventHandler(HOST host, string login, string userIP, long timeStamp,
                EventType eventType, string message);

    #endregion

    #region Structs

    /// <summary>
    /// This carries the same fields as ImageInfo plus recieveTime and pitch. The fixed Guid and
    /// ComVisible attribute expose the layout to COM clients, so reordering fields or changing the
    /// Guid changes what those clients see.
    /// </summary>
    [Guid("E982E3D4-BED7-4ec7-8D0C-153A6648E631")]
    [ComVisible(true)]
    public struct ImageInfo2
    {
        public HOST camHost;
        public int camIndex;

        /// <summary>
        /// The array crosses to COM as a SAFEARRAY rather than a raw pointer, so its length travels
        /// with the data.
        /// </summary>
        [MarshalAs(UnmanagedType.SafeArray)]
        public Byte[] data;
        public Int32 width;
        public Int32 height;
        public ColorModel colorModel;

        public Int64 time;
        public Int64 decoderTime;
        public Int64 recieveTime;
        public int pitch;
    }

    /// <summary>
    /// This is the smaller image record. Because ImageRecievedHandler and ImageRecievedHandler2 use
    /// different structs, a subscriber picks its record by picking its delegate.
    /// </summary>
    [Guid("D078E6A0-8684-4fd2-81F1-FB7D2B4C03CD")]
    [ComVisible(true)]
    public struct ImageInfo
    {
        public HOST camHost;
        public int camIndex;

        [MarshalAs(UnmanagedType.SafeArray)]
        public Byte[] data;
        public Int32 width;
        public Int32 height;
        public ColorModel colorModel;

        public Int64 time;
        public Int64 decoderTime;
    }

    [Guid("D09280B4-219D-44ac-9C03-B86052475EC6")]
    [ComVisible(true)]
    public struct VideoDataInfo
    {
        public HOST camHost;
        public int camIndex;

        /// <summary>
        /// The array's own Length and dataSize are separate fields, so code reading the payload
        /// must choose which one bounds it.
        /// </summary>
        [MarshalAs(UnmanagedType.SafeArray)]
        public Byte[] data;
        public int dataSize;

        public Int64 time;
        public VideoDataType dataTypeCode;
    }

    [Guid("AFCA0AE1-25E6-4ae2-8DB2-9C6EA5700B4B")]
    [ComVisible(true)]
    public enum PanelClass
    {
        /// <summary>
        /// A C# identifier cannot begin with a digit, so members such as _15 and _1C carry a
        /// leading underscore.
        /// </summary>
        _table, _15, _17, _34, _28, _1C
    }

    [Guid("2552B196-2FB3-4769-A341-CBFCD942A443")]
    [ComVisible(true)]
    public struct VideoPanelType
    {
        public PanelClass Class;
        public int Rows;
        public int Columns;
    }

    [Guid("437B58AE-E696-477a-B10B-076D697B9EAA")]
    [ComVisible(true)]
    public struct ViewType
    {
        public String Name;
        public VideoPanelType VideoPanelConfiguration;
        public Boolean RealTime;
        public int MaxLoad;
    }

    [Guid("D1E5333C-5FA8-4f8e-A62F-5720732143C4")]
    [ComVisible(true)]
    public struct UserEvent
    {
        public int ID;
        /// <summary>
        /// The string is marshaled as a BSTR, the length-prefixed COM string type.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string MacrosTitle;
    }
    #endregion

    #region Enums

    [Guid("C3D25936-041F-49d4-9BAD-AEE82438CF9F")]
    [ComVisible(true)]
    public enum ObjectType
    {
        /// <summary>
        /// Unkown is -1, the only negative value. No member has the value 3, so casting 3 gives an
        /// unnamed value instead of an error.
        /// </summary>
        Unkown = -1,

        Server = 0,

        Video = 1,

        Audio = 2,

        Storage = 4,

        NVR = 5,

        //I/O devices
        ioDevices = 6,
        Contact = 7,
        Adam = 8,
        Vers = 9,
        ShlafesGroup = 10,
        Shlafe = 11,
        AdamInPins = 12,
        AdamOutPins = 13,
        InPin = 14,
        OutPin = 15,
        Log = 16
    };

    /// <summary>
    /// The values are explicit and not contiguous. An integer code maps to a named member only when
    /// it matches exactly; an unlisted code casts without error to an unnamed value.
    /// </summary>
    [Guid("223FE0C0-68EE-4e3a-B1B9-ED1816D9C8D1")]
    [ComVisible(true)]
    public enum VideoDataType
    {
        modJpeg = 4,
        stdJpeg = 13,

        IFrame = 20,
        DeltaFrame = 21,

        GarnelioIFrame = 27,
        GarnelioDeltaFrame = 28,

        DahuaIFrame = 29,
        DahuaDeltaFrame = 30,

        DahuaInvertedIFrame = 32,

        DahuaIFrameNew = 35,
        DahuaDeltaFrameNew = 36
    };

    [Guid("F77F10BA-623E-4666-B978-45930D3703EA")]
    [ComVisible(true)]
    public enum PTZProtocolMenuCommands : int
    {
        STOP = 0,
        ON = 1,
        OFF = 2,
        ON_OFF = 3,
        UP = 4,
        RIGHT = 5,
        DOWN = 6,
        LEFT = 7,
        SET = 8,
        RET = 9,
        SUBMENU2 = 10
    };

    [Guid("0A38BE2D-A3EC-427b-B69E-C54A0721ED67")]
    [ComVisible(true)]
    public enum ServerAction
    {
        Create,
        Remove,
        SettingChanged,
        Found,
        ConnectionStart,
        ConnectionComplete,
        ConnectionLost,
        Disconnect,
        PlayerConnected
    }

    /// <summary>
    /// The values are implicit and run from Back = 0 through Stop = 3 to Forward = 6, mirrored
    /// around Stop. Inserting or reordering members renumbers them for every COM caller.
    /// </summary>
    [Guid("EFFD5091-27D1-4bdf-AC87-5622D2AF7BA2")]
    [ComVisible(true)]
    public enum PlayMode
    {
        Back,
        BackSkipTime,
        BackOneFrame,
        Stop,
        ForwardOneFrame,
        ForwardSkipTime,
        Forward
    };

    /// <summary>
    /// The values follow a numeric keypad layout: 8 is up, 2 down, 4 left and 6 right, and the
    /// corners 7, 9, 1 and 3 are the diagonals, so a keypad digit casts straight to a direction.
    /// </summary>
    [Guid("2EDCD8F1-D6E6-4526-BE2E-1CBA37310E29")]
    [ComVisible(true)]
    public enum PtzDirection
    {
        Up = 0x08,
        UpRight = 0x09,
        Right = 0x06,
        DownRight = 0x03,
        Down = 0x02,
        DownLeft = 0x01,
        Left = 0x04,
        UpLeft = 0x07
    };


    #endregion

    #region Events Handlers


    /// <summary>
    /// Passing by ref avoids copying the struct for each subscriber. Any change a handler makes to
    /// the struct is visible to the invoker and to later subscribers.
    /// </summary>
    public delegate void ImageRecievedHandler(ref ImageInfo imageInfo);

    public delegate void ImageRecievedHandler2(ref ImageInfo2 imageInfo);

    public delegate void StartServiceThreadsHandler();

    public delegate void VideoDataRecievedHandler(ref VideoDataInfo videoDataInfo);


    #endregion

    [Guid("2FDF3CC9-BF62-45a3-A55C-4EDEB225730E")]
    [ComVisible(true)]
    public struct ServerState
    {
        public HOST Server;
        public ConnectionState State;

        [MarshalAs(UnmanagedType.BStr)]
        public string ID;
    }

    [Guid("3284086C-ABBA-4268-BE8A-EFA03720CE05")]
    [ComVisible(true)]
    [FlagsAttribute]
    public enum TitlesType
    {
        /// <summary>
        /// Because of the Flags attribute, values combine bitwise. All is 0x7, which equals Name |
        /// Time | Date (1 | 2 | 4), so testing (value &amp; TitlesType.Time) != 0 also holds for
        /// All.
        /// </summary>
        None = 0x0,     // Nothing
        Name = 0x1,
        Time = 0x2,
        Date = 0x4,
        All = 0x7
    }

    /// <summary>
    /// ServerState is a struct passed by value, so changes a handler makes to it do not reach the
    /// caller.
    /// </summary>
    public delegate void ServerStateChangedHandler(ServerState server, ServerAction action);

}
