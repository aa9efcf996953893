/*
 * Declares contracts that let the client's parts work through interfaces rather than concrete
 * classes. They cover services such as logging, time, e-mail and XML storage; access rights for a
 * server's cameras, sound and other objects; and helpers for packets and protection checks. No
 * behaviour is implemented here. The security interfaces nest: a server model hands out an
 * ISecurity for a login, and that ISecurity exposes per-object and per-group rights.
 */
using System;
using System.Collections.Generic;
using Domination.Net;

using System.Xml;
using Action=System.Action;
using Task=System.Threading.Tasks.Task;
using System.Threading.Tasks;


namespace vi{
    /// <summary>
    /// default(NetworkAdapterConfig) leaves ip and subnet null and connected false, so readers must
    /// handle null arrays.
    /// </summary>
    public struct NetworkAdapterConfig 
    { 
        public string[] ip; 
        public string[] subnet;
        public bool     connected;
    }

    public interface ICamSubscribeManager
    {
        void Clear();
        void AddControl(Clients.TVideoClient videoClient);
        void RemoveControl(Clients.TVideoClient videoClient);
        void Subscribe(Clients.TVideoClient videoClient);
    }

    public interface IDiagnosticObject 
    {
        string ToDiagnosticString();
        IEnumerable<DiagnosticAction> GetDiagnosticActions();
    }

    public delegate string DiagnosticActionHandler(IDiagnosticObject sender, string args);

    public interface IBuffersOverflowWatcher
    {
        bool WasIFrameLimitReached { get; }
        bool WasDeltaFrameLimitReached { get; }
        void Reset();
    }

    public interface ILogSystem
    {
        void log_добавитьСобытие(Событие событие);
        void logException(Exception e, string actionDescription);
    }

    public interface ITimeService
    {
        DateTime Now { get; }
    }

    public interface IXmlStorage
    {
        XmlDocument Document { get;}
        XmlNode GetNode(string caption);
    	event Action<IXmlStorage> AfterLoad;
        event Action<IXmlStorage> BeforeSave;
	    event Action<IXmlStorage, Host> OnRemoveServer;
        event Action<IXmlStorage, Host, Host> OnReplaceServer;
    }

    public interface INamedActionDispatcher : IServiceProvider
    {
        void Clear();
    }

    public interface IObjectSecurity
    {
        bool Read{get;}
        bool Play{get;}
    }
    /// <summary>
    /// Rights come both per index, as an IObjectSecurity with Read and Play, and as whole int
    /// masks; ISecurity gathers these for cameras, sound and the misc objects.
    /// </summary>
    public interface IObjectsSecurity
    {
        IObjectSecurity this[int index] { get; }
        int ReadMask { get; }
        int PlayMask { get; }
    }
    public interface IMiscSecurity
    {
        IObjectSecurity Log { get; } 
        IObjectSecurity Devices { get; }
        IObjectSecurity MBSound1 { get; }
        IObjectSecurity MBSound2 { get; }
        int ReadMask { get; }
        int PlayMask { get; }
    }
    public interface ISecurity
    {
        IObjectSecurity NVR {get;}
        bool MultiView{get;}
        IObjectsSecurity Cameras { get; }
        IObjectsSecurity Sound { get; }
        IMiscSecurity Misc { get; }
    }

    public interface IServerModel
    {
        /// <summary>
        /// Returns the rights for one login and password pair, exposed through the nested security
        /// interfaces above.
        /// </summary>
        ISecurity getSecurity(string login, string password);
        string IP { get; }
        int Port { get; }
        string INN { get; }
        Version Version { get; }
        bool video_input_0_enabled { get; }
        string Caption { get; }
    }
    
    public interface IHaspProtection
    {
        bool NVRBuffersFeaturesEnabled { get; }
    }

    /// <summary>
    /// Being internal, unlike IHaspProtection, it is visible only inside its assembly and any
    /// friend assemblies.
    /// </summary>
    internal interface IHaspProtectionImp
    {
        bool DemoMode { get; }
        void CheckHaspIsConnected();
        void CheckFeatureIsAccessible(HaspProtection.NVRFeatures feature);
        bool[] CheckFeaturesAccessible(HaspProtection.NVRFeatures[] features);
        void DecodeProtectedConst();
        int СледующийДеньВСпискеДней(packetParser.StorageItemRecordCollection списокДней, int день);
        bool DaysList_Contains(packetParser.StorageItemRecordCollection DaysList, int день);
        TimeSpan Max(bool[] записываемыеКамеры, TimeSpan[] предзапись);
    }

    public interface IEmailSystem
    {
        void BufferMessage(string to, string message);
    }

    public interface IOnvifCommandsPacketWorker
    {
        packetParser.OnvifCommandsPacket Deserialize(byte[] buffer);
        byte[] Serialize(packetParser.OnvifCommandsPacket packet);
        packetParser.OnvifCommandsPacket PrepareOnvifCommandToServer(Uri uri, int id, int camNo, byte[] dataString, int tcp_hold_sock = 0);
    }
}
