/*
 * Defines the data types and the WCF service contract for reporting user actions. The structs are
 * DataContract types, so DataContractSerializer carries their DataMember fields over WCF. They are
 * also COM-visible, with strings marshalled as BSTR. IUsersActionsObserver itself is hidden from
 * COM. Every operation on it is one-way, so callers send a message and continue without waiting
 * for a reply.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace UsersActionsObserver
{
    [DataContract]
    [ComVisible(true)]
    public struct ServerInfo
    {
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Host;
    }

    [DataContract]
    [ComVisible(true)]
    public struct CamInfo
    {
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [DataMember]
        public int Index;
        /// <summary>
        /// Server is nested by value, so each CamInfo holds its own copy of the server's name and
        /// host.
        /// </summary>
        [DataMember]
        public ServerInfo Server;
    }

    [DataContract]
    [ComVisible(true)]
    public struct SoundInfo
    {
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [DataMember]
        public int Index;
        [DataMember]
        public ServerInfo Server;
    }

    [DataContract]
    [ComVisible(true)]
    public struct UserInfo
    {
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Host;
    }

    [DataContract]
    [ComVisible(true)]
    public struct ViewInfo
    {
        [DataMember]
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [DataMember]
        public Boolean Realtime;
        /// <summary>
        /// Cams is an array inside a struct, so copying a ViewInfo copies only the array reference
        /// and both copies share the same array. Cams is null unless it has been set.
        /// </summary>
        [DataMember]
        public CamInfo[] Cams;
    }

    /// <summary>
    /// The sign gives the direction, with negative values going backward, positive values going
    /// forward and Stop at zero. Each backward value is the negation of its forward twin, for
    /// example BackSec = -2 and ForwardSec = 2.
    /// </summary>
    [ComVisible(true)]
    public enum PlayerDirection
    {
        Backward = -3,
        BackSec = -2,
        BackFrame = -1,
        Stop = 0,
        ForwardFrame = 1,
        ForwardSec = 2,
        Forward = 3
    };

    [ServiceContract]
    [ComVisible(false)]
    public interface IUsersActionsObserver
    {
        /// <summary>
        /// IsOneWay means the client gets no reply message, so exceptions thrown while the service
        /// handles the call are not returned to the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void KeepAliveSignal(UserInfo user);

        [OperationContract(IsOneWay = true)]
        void Login(UserInfo user, UInt32 keepAliveSignalIntervalSeconds);

        [OperationContract(IsOneWay = true)]
        void Logout(UserInfo user);

        [OperationContract(IsOneWay = true)]
        void AddCam(UserInfo user, CamInfo cam);

        [OperationContract(IsOneWay = true)]
        void RemoveCam(UserInfo user, CamInfo cam);

        [OperationContract(IsOneWay = true)]
        void AddSound(UserInfo user, SoundInfo sound);

        [OperationContract(IsOneWay = true)]
        void RemoveSound(UserInfo user, SoundInfo sound);

        [OperationContract(IsOneWay = true)]
        void OpenView(UserInfo user, ViewInfo view);

        [OperationContract(IsOneWay = true)]
        void CloseView(UserInfo user, ViewInfo view);

        [OperationContract(IsOneWay = true)]
        void PlayerStart(UserInfo user, ViewInfo view, DateTime startTime, PlayerDirection direction);

        [OperationContract(IsOneWay = true)]
        void PlayerStop(UserInfo user, ViewInfo view, DateTime stopTime);

        [OperationContract(IsOneWay = true)]
        void PlayerExport(UserInfo user, CamInfo[] cams, SoundInfo[] sounds, DateTime begin, DateTime end, string[] destinations);
    }
}
