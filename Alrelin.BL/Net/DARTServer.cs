/*
 * Single real-time server that broadcasts car events to every connected client and answers their
 * car requests. The AddMessage overloads build an event packet and send it to all sockets. For
 * full car events and renames, they also pass the data to an optional SDKServer. The SDK server is
 * created, checked, used and stopped only under _lockSDKServer, so start, stop and forwarding do
 * not overlap. Clients connecting for the first time are sent the recent messages held by
 * LastCarsHelper, which Stop clears.
 */
using System;
using Alrelin.AppFramework.Net;
using System.Net.Sockets;
using System.Net;
using Alrelin.Extentions.Loging;
using Alrelin.BL.BD;
using Alrelin.BL.Net.SDK;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.BD.Requests;

namespace Alrelin.BL.Net
{
    public class DARTServer : NetServer
    {
        private SDKServer _sdkServer;
        private NamedObject _lockSDKServer = new NamedObject("SDKServer lock");
        private static DARTServer instance;
        private static object lockObj = new Object();
        /// <summary>
        /// Only the first call creates the server; later calls return it and ignore endPoint.
        /// Double-checked locking keeps two simultaneous first calls from creating two servers.
        /// </summary>
        public static DARTServer Instance(IPEndPoint endPoint)
        {
            if (instance == null)
            {
                lock (lockObj)
                {
                    if (instance == null)
                    {
                        instance = new DARTServer(endPoint);
                    }
                }
            }

            return instance;
        }
        private DARTServer(IPEndPoint endPoint)
            : base(endPoint)
        {
            _sdkServer = null;
        }

        /// <summary>
        /// Any failure while creating the socket or sending the recent messages returns null
        /// instead of a socket.
        /// </summary>
        protected override NetSocket CreateSocket(Socket sock)
        {
            ServerSocketDA ssda;
            try
            {
                ssda = new ServerSocketDA(sock);
                if (ssda.FirstConnect)
                {
                    LastCarsHelper.Instance.SendLastMessages(ssda);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ssda;
        }
        public void AddMessage(ulong carId)
        {
            DANetEventPacket packet = new DANetEventPacket(NetEventPacketType.NewCar);
            packet.CarId = carId;
            SendToAll(packet);
            packet.Release();
        }
        /// <summary>
        /// packet.Car adds a reference that packet.Release drops. The SDK server gets a field copy
        /// with cloned bitmaps, so it shares no image objects with the description that the caller
        /// and the broadcast still use.
        /// </summary>
        public void AddMessage(ref CarDescription description)
        {
            DANetEventPacket packet = new DANetEventPacket(NetEventPacketType.Car);
            packet.Car = description;
            SendToAll(packet);
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                if (_sdkServer != null)
                {
                    var copy = description.FieldsCopy();
                    if(description.carImage != null)
                        copy.carImage =  (System.Drawing.Bitmap)description.carImage.Clone();
                    if(description.carNoImage != null)
                        copy.carNoImage =  (System.Drawing.Bitmap)description.carNoImage.Clone();
                    _sdkServer.AddMessage(copy, description.IsAddedToDatabase);
                    copy.ReleaseOrigin();
               }
            }
            packet.Release();
        }
        public void AddMessage(ulong id, string carNo, int direction)
        {
            DANetEventPacket packet = new DANetEventPacket(NetEventPacketType.RenameCar);
            packet.CarId = id;
            packet.CarNo = carNo;
            packet.CarDirection = direction;
            SendToAll(packet);
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                // The null-conditional call skips forwarding while no SDK server is running.
                _sdkServer?.AddMessage(id, carNo, direction);
            }
            packet.Release();
        }
        /// <summary>
        /// Stops the network server first, then the SDK server, then clears the cached messages
        /// that CreateSocket replays to new clients.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            StopSDKServer();
            LastCarsHelper.Instance.ClearLastDescriptions();
        }
        /// <summary>
        /// Only remote registration, remote edit and car requests are handled; other types are
        /// ignored.
        /// </summary>
        protected override void OnPacketReceived(NetSocket socket, NetPacketBase pack)
        {
            uint type = (uint)pack.TypeInt;
            switch (type)
            {
                case (uint)NetServicePacketType.RemoteCarRegistry:
                    RemoteRequestHelper.ProcessRemoteCarReg(pack);
                    break;
                case (uint)NetServicePacketType.RemoteCarEdit:
                    RemoteRequestHelper.ProcessRemoteCarEdit(pack);
                    break;
                // Answers on the asking socket only. Images are loaded into the car before it is
                // attached, and packet.Car adds the packet's own reference, so car.Release drops
                // only this method's lookup reference. packet.Release then drops the method's
                // packet reference after the answer is queued.
                case (uint)NetServicePacketType.CarRequest:
                    DANetServicePacket inPacket = pack as DANetServicePacket;
                    DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.CarAnswer);
                    CarDescription car = CarsRequester.GetOneCar(inPacket.CarId);
                    StoreImagesDispatcher.GetImages(car.carId, ref car.carImage, ref car.carNoImage);
                    packet.Car = car;
                    socket.AddMessage(packet);
                    car.Release();
                    packet.Release();
                    packet = null;
                    break;
            }
        }
        #region SDKHelper
        /// <summary>
        /// Each failure maps to its own code: a server already running, an unparsable IP, a failing
        /// port lookup, or an SDKServer constructor exception. That exception is swallowed and
        /// leaves _sdkServer null.
        /// </summary>
        public SDKServerStartErrorCode StartSDKServer()
        {
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                if (_sdkServer != null)
                    return SDKServerStartErrorCode.StartedAlready;
                IPAddress ip;
                try
                {
                    ip = IPAddress.Parse(DCRServerOptions.SDK.GetIP());
                }
                catch
                {
                    return SDKServerStartErrorCode.WrongIp;
                }
                ushort port;
                try
                {
                    port = DCRServerOptions.SDK.GetPort();
                }
                catch
                {
                    return SDKServerStartErrorCode.WrongPort;
                }
                IPEndPoint sdkServerIpEndPoint = new IPEndPoint(ip, port);
                try
                {
                    _sdkServer = new SDKServer(sdkServerIpEndPoint);
                }
                catch
                {
                }
                // _sdkServer is still null here only when the SDKServer constructor threw.
                if (_sdkServer == null)
                    return SDKServerStartErrorCode.CannotStart;
                return SDKServerStartErrorCode.Success;
            }
        }
        public bool IsSDKServerStarted()
        {
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                return _sdkServer != null;
            }
        }
        /// <summary>
        /// Does nothing when no SDK server is running. Otherwise it stops the server and clears the
        /// field so StartSDKServer can create a new one.
        /// </summary>
        public void StopSDKServer()
        {
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                if (_sdkServer != null)
                {
                    _sdkServer.Stop();
                    _sdkServer = null;
                }
            }
        }
        /// <summary>
        /// The test message is dropped when no SDK server is running.
        /// </summary>
        public void SendSDKTestMessage(EventArgIfaceSDK ev)
        {
            using (TimedLock lck = TimedLock.Lock(_lockSDKServer))
            {
                SDKServer server = _sdkServer;
                if (server == null)
                    return;
                server.SendSDKTestMessage(ev);
            }
        }
        #endregion
    }
}
