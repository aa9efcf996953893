/*
 * Declares the public COM-facing contract of the control: event delegate types, enums passed to or
 * returned from COM, and versioned interfaces for cameras, cells, decoders and the main control.
 * Every COM-visible type carries a fixed GUID that COM clients bind to, so changing one breaks
 * existing clients. Interfaces marked dual can be called both through their vtable and through
 * IDispatch. Newer interface versions inherit the older ones and redeclare every inherited member
 * with new, so each version's own COM layout lists the full member set again before its additions.
 */
using System;
using System.Runtime.InteropServices;
using Domination;
using Domination.VideoOutput;

namespace Domination
{
    public delegate void CamAddedHandler(IView view, ICell cell);
    public delegate void ContactsEventHandler(HOST host, int sourceIndex, long timeStamp, bool state);
    public delegate void AdamEventHandler(HOST host, int sourceIndex, int deviceAddr, long timeStamp, bool state, bool isOut);
    public delegate void ClientLogEventHandler(HOST host, int index, ObjectType type, long timeStamp, EventType eventType, string message);
    public delegate void DaysListRecievedHandler(HOST host, long[] daysList);
    public delegate void DayRecordsListRecievedHandler(HOST host, long[] dayRecordsList);

    /// <summary>
    /// Outgoing event interface for camera alarms; CamAlarmHandler below has the same signature as
    /// its single method.
    /// </summary>
    [GuidAttribute("35013434-8E6C-4571-BCF0-AC456A12AD01")]
    [ComVisibleAttribute(true)]
    public interface ICameraEvents
    {
        void CamAlarm(HOST camHost, int camIndex, CameraEvent camEvent);
    }

    public delegate void CamAlarmHandler(HOST camHost, int camIndex, CameraEvent camEvent);

    [GuidAttribute("09445716-EAF6-49af-9C2E-0E0C43678B74")]
    [ComVisibleAttribute(true)]
    public enum CameraEvent
    {
        Alarm,
        SignalLost,
        SignalRestore
    }

    [GuidAttribute("7A585603-685B-45d7-95E3-CF8EB682A8C0")]
    [ComVisibleAttribute(true)]
    public enum EventType
    {
        None = -1,
        Unimportant = 0,
        CamAlarm = 1,
        Information = 2,
        UserError = 3,
        SystemError = 4,
        SystemAlarm = 5,
        FatalError = 6
    }

    [GuidAttribute("A215D7F1-B8C1-4e3f-87A7-144990A41FE3")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDecoder
    {
        void Decode(VideoDataInfo videoDataInfo);
    }

    /// <summary>
    /// IDecoder only takes frames, IDecoder2 adds teardown by host string, and IDecoder3 tears down
    /// by HOST and adds Dispose; each is a separate interface rather than an extension of the
    /// previous one.
    /// </summary>
    [GuidAttribute("A0329E89-972B-4969-A2A2-386B810A0BCB")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDecoder2
    {
        void Decode(VideoDataInfo videoDataInfo);
        void DestroyDecoders(String host);
        void DestroyDecoder(String host, int camIndex);
    }

    [GuidAttribute("9481B6D9-AAA4-406C-BA19-47062D683021")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDecoder3
    {
        void Decode(VideoDataInfo videoDataInfo);
        void DestroyDecoders(HOST host);
        void DestroyDecoder(HOST host, int camIndex);
        /// <summary>
        /// Dispose is declared on the interface itself rather than inherited from IDisposable.
        /// </summary>
        void Dispose();
    }

    /// <summary>
    /// Коды ошибок возвращаемые методами контрола.
    /// </summary>
    [GuidAttribute("137D6443-302D-49e4-9EC3-B80B5A996B49")]
    [ComVisibleAttribute(true)]
    public enum ErrorCodes
    {
        /// <summary>
        /// запрос успешно выполнен.
        /// </summary>
        Success,
        /// <summary>
        /// недставелен верный хост.
        /// </summary>
        InvalidHost,
        /// <summary>
        /// Members without an initializer count on from the one before: Success 0, InvalidHost 1,
        /// InvalidSourceNo 2, InvalidValue 3 and ServerDisconnect 4, while InvalidServerVersion,
        /// InvalidCommand and SecurityError are fixed at 13, 6 and 17. OneSHelper casts an integer
        /// result straight to this enum, so these numbers must match the codes that such methods
        /// return.
        /// </summary>
        InvalidSourceNo,
        InvalidValue,
        /// <summary>
        /// Попытка выполнения запроса серверу, который не в состоянии его выполнить т.к. его подключение
        /// неготово к этому. Можно подождать генерации события ServerConnected.
        /// </summary>
        ServerDisconnect,
        /// <summary>
        /// Некорректная версия сервера захватывания.
        /// </summary>
        InvalidServerVersion = 13,
        /// <summary>
        /// Недопустипая комманда для сервера.
        /// </summary>
        InvalidCommand = 6,
        /// <summary>
        /// Нет прав для выполнения операции.
        /// </summary>
        SecurityError = 17,
    }

    /// <summary>
    /// Implemented by CameraWrapper, which fills each member from the wrapped camera on every read.
    /// </summary>
    [GuidAttribute("E55A45B4-750A-4d16-8617-DFB641F46E1A")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface ICamera
    {
        string Name { get; }
        int Index { get; }
        bool Enabled { get; }
        bool CanConnect { get; }
        bool CanModify { get; }
        bool CanPlay { get; }
        bool CanTurn { get; }
    }

    /// <summary>
    /// Implicit values run from 0 to 4 in declaration order.
    /// </summary>
    [GuidAttribute("D612E2F0-FC00-40a7-8B4D-3EB6286FC36B")]
    [ComVisibleAttribute(true)]
    public enum ColorModel
    {
        RGB,
        YUV_H2V2,
        YUV_H2V1,
        GRAYSCALE,
        IYUV
    }

    /// <summary>
    /// состояния подключения контрола к серверу.
    /// </summary>
    [GuidAttribute("DC7A9697-078F-4f98-8379-58D9D1339D26")]
    [ComVisibleAttribute(true)]
    public enum ConnectionState
    {
        /// <summary>
        /// выполняется подключение к серверу.
        /// </summary>
        Connecting,
        /// <summary>
        /// подключение к серверу успешно осуществлено.
        /// </summary>
        Connected,
        /// <summary>
        /// подключение к серверу разорвано.
        /// </summary>
        Disconnected
    }

    [GuidAttribute("DC3F3BEE-9FDA-4ac3-9C68-0ADA6976CA18")]
    [ComVisibleAttribute(true)]
    public interface IDecoder2Events
    {
        /// <summary>
        /// The image info is passed by ref, so a handler works on the caller's struct rather than
        /// on a copy.
        /// </summary>
        void ImageDecoded2(ref ImageInfo2 imageInfo);
    }

    [GuidAttribute("7D735186-7E9A-42ad-8A91-0C7DB1EAC43B")]
    [ComVisibleAttribute(true)]
    public interface IDecoderEvents
    {
        void ImageDecoded(ref ImageInfo imageInfo);
    }

    [GuidAttribute("4ECEFC48-AEE1-48e8-9E2E-4272A64FAB3C")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface ICell
    {        
        /// <summary>
        /// In CellWraper, a VideoSource below zero is what makes IsEmpty true.
        /// </summary>
        HOST Host { get; }
        int VideoSource { get; }
        int AudioSource { get; }
        bool IsEmpty { get; }

        void clear();

        /// <summary>
        /// ToolBar is hidden from COM, so only .NET callers can reach it.
        /// </summary>
        [ComVisible(false)]
        ICellToolBar ToolBar { get; }
    }

    [GuidAttribute("AB076709-87C4-4D2C-B5E5-DE7A64CA2841")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface ICell2 : ICell
    {
        /// <summary>
        /// The members are redeclared with new so that ICell2's own COM layout carries them ahead
        /// of the added Zoomed, Selected and Alarmed properties.
        /// </summary>
        new HOST Host { get; }
        new int VideoSource { get; }
        new int AudioSource { get; }
        new bool IsEmpty { get; }

        new void clear();

        [ComVisible(false)]
        new ICellToolBar ToolBar { get; }

        bool Zoomed { get; set; }
        bool Selected { get; set; }
        /// <summary>
        /// CellWraper applies Alarmed as a red border override and Zoomed through the current view
        /// manager.
        /// </summary>
        bool Alarmed { get; set; }
    }

    [GuidAttribute("1F946D07-7AC3-44d8-863C-FAE4FFAEF506")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface ICellToolBar
    {
        /// <summary>
        /// Window and region handles are passed as IntPtr, which marshals as a pointer-sized
        /// integer.
        /// </summary>
        IntPtr Handle { get; }
        Boolean Transparent { get; set; }
        void addClippingForControl(IntPtr hControl);
        void addClippingRegion(IntPtr region);
        void removeClippingForControl(IntPtr hControl);
        void removeClippingRegion(IntPtr region);
    }

    [GuidAttribute("2E13D8F0-7C95-4e9c-9F91-E01DE2876762")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDominationControl
    {
        void start(string login, string password);
        void stop();
        void setOEMmode();
        void onMove();        
        /// <summary>
        /// IViewManager here is the one in this namespace, not the ВидеоКлиент.IViewManager used
        /// inside OneSHelper.
        /// </summary>
        IViewManager ViewManager { get; }
        ILogControl LogControl { get; }        
        IServersManager ServersManager { get; }        
        IPlayController PlayController { get; }        
        IObjectInspector ObjectInspector { get; }        
        IToolBar ToolBar { get; }        
        IMiscUtils MiscUtils { get; }        
        IProject Project { get; }        
        void relogin(string login, string password);        
        IImageDispatcher ImageDispatcher { get; }        
        IPTZCommandDispatcher PTZCommandDispatcher { get; }        
    }

    /// <summary>
    /// Расширенный интерфейс к IDominationControl
    /// </summary>
    /// <remarks>Для дополнительных методов.</remarks>
    [GuidAttribute("72A8F1D6-B5F6-41be-962C-157E8D104C21")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDominationControl2 : IDominationControl
    {
        /// <summary>
        /// Repeats every IDominationControl member with new before adding LocalSecurityManager,
        /// impersonateSettings and AutoLogin.
        /// </summary>
        new void start(string login, string password);
        new void stop();
        new void setOEMmode();
        new void onMove();
        new IViewManager ViewManager { get; }
        new ILogControl LogControl { get; }
        new IServersManager ServersManager { get; }
        new IPlayController PlayController { get; }
        new IObjectInspector ObjectInspector { get; }
        new IToolBar ToolBar { get; }
        new IMiscUtils MiscUtils { get; }
        new IProject Project { get; }
        new void relogin(string login, string password);
        new IImageDispatcher ImageDispatcher { get; }
        new IPTZCommandDispatcher PTZCommandDispatcher { get; }
        ILocalSecurityManager LocalSecurityManager { get; }        
        void impersonateSettings(string programName);
        bool AutoLogin { get; set; }
    }

    [GuidAttribute("2C3A9B8B-6222-4394-AE8A-ABAE99E408B4")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDominationControl3 : IDominationControl2
    {
        new void start(string login, string password);
        new void stop();
        new void setOEMmode();
        new void onMove();
        new IViewManager ViewManager { get; }
        new ILogControl LogControl { get; }
        new IServersManager ServersManager { get; }
        new IPlayController PlayController { get; }
        new IObjectInspector ObjectInspector { get; }
        new IToolBar ToolBar { get; }
        new IMiscUtils MiscUtils { get; }
        new IProject Project { get; }
        new void relogin(string login, string password);
        new IImageDispatcher ImageDispatcher { get; }
        new IPTZCommandDispatcher PTZCommandDispatcher { get; }
        new ILocalSecurityManager LocalSecurityManager { get; }
        new void impersonateSettings(string programName);
        new bool AutoLogin { get; set; }
        /// <summary>
        /// The event's add and remove methods are hidden from COM, so StartServiceThreads can only
        /// be subscribed to from .NET.
        /// </summary>
        [method: ComVisible(false)]
        event StartServiceThreadsHandler StartServiceThreads;
    }

    [GuidAttribute("DA3B0EA2-1FEB-4f87-B113-B0059BA325A4")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
    [ComVisibleAttribute(true)]
    public interface IDominationControl4 : IDominationControl3
    {
        /// <summary>
        /// Repeats the IDominationControl3 members, including the COM-hidden event, and adds
        /// LoginManager.
        /// </summary>
        new void start(string login, string password);
        new void stop();
        new void setOEMmode();
        new void onMove();
        new IViewManager ViewManager { get; }
        new ILogControl LogControl { get; }
        new IServersManager ServersManager { get; }
        new IPlayController PlayController { get; }
        new IObjectInspector ObjectInspector { get; }
        new IToolBar ToolBar { get; }
        new IMiscUtils MiscUtils { get; }
        new IProject Project { get; }
        new void relogin(string login, string password);
        new IImageDispatcher ImageDispatcher { get; }
        new IPTZCommandDispatcher PTZCommandDispatcher { get; }
        new ILocalSecurityManager LocalSecurityManager { get; }
        new void impersonateSettings(string programName);
        new bool AutoLogin { get; set; }
        [method: ComVisible(false)]
        new event StartServiceThreadsHandler StartServiceThreads;
        ILoginManager LoginManager { get; }
    }
}
