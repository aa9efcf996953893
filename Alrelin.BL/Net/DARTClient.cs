/*
 * Keeps a long-lived connection to the server and turns incoming packets into events. The
 * constructor connects and sends a UserConnect packet with FirstConnect true. Start then launches
 * the socket's reading thread, and OnPacketReceived raises NewCarRecognized, CarRename,
 * CarDetected or CarRequestReaded according to packet type. When the connection drops, one
 * reconnect is tried with FirstConnect false. ServerConnectionLost is raised only if that
 * reconnect fails or the drop happened during a connect. The Send and Remote methods queue a
 * service packet on the current socket and release their own packet reference.
 */
using System;
using System.IO;
using Alrelin.AppFramework.Net;
using System.Net.Sockets;
using System.Net;
using Alrelin.AppFramework;
using Alrelin.Extentions.Loging;
using Alrelin.AppFramework.Core;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.BL.Net
{
    public class DARTClient : NetClient
    {
        private ClientType _clientType;
        private readonly IPEndPoint _serverEndPoint;
        private readonly User _user;
        private bool _connectFlag;
        private ClientSocketDA _socket;
        public ClientType ClientType
        {
            get { return _clientType; }
            set { _clientType = value; }
        }
        public override NetSocket CreateSocket(Socket sock)
        {
            return new ClientSocketDA(sock);
        }
        /// <summary>
        /// _connectFlag is true only while Connect runs. A loss during a connect, including one
        /// inside TryToReconnect, therefore goes straight to ServerConnectionLost instead of
        /// starting another reconnect.
        /// </summary>
        public override void OnConnectionLost(NetSocket sock, Exception ex)
        {
            Stop();
            _socket = null;
            if (_connectFlag || !TryToReconnect())
            {
                if (ServerConnectionLost != null)
                    ServerConnectionLost();
            }
        }
        /// <summary>
        /// The old reading thread was stopped, so a successful reconnect starts the new socket's
        /// thread. Any failure is logged and gives false.
        /// </summary>
        private bool TryToReconnect()
        {
            bool rv = false;
            try
            {
                Connect(_user, _serverEndPoint, false);
                _socket.StartThread();
                rv = true;
            }
            catch(Exception ex)
            {
                Log.AddLog(ex);
            }
            return rv;
        }
        protected override void OnPacketReceived(NetSocket socket, NetPacketBase pack)
        {
            // Event and service packets arrive on the same socket, so the raw uint type is matched
            // against both enums.
            switch (pack.TypeInt)
            {
                case (uint)NetEventPacketType.Car:
                    DANetEventPacket packet = (DANetEventPacket)pack;
                    if (CarDetected != null)
                    {
                        CarDescription car = packet.Car;
                        CarDetected(ref car);
                    }
                    break;
                case (uint)NetEventPacketType.NewCar:
                    DANetEventPacket packet1 = (DANetEventPacket)pack;
                    if (NewCarRecognized != null)
                        NewCarRecognized(packet1.CarId);
                    break;
                case (uint)NetEventPacketType.RenameCar:
                    DANetEventPacket packet2 = (DANetEventPacket)pack;
                    if (CarRename != null)
                        CarRename(packet2.CarId, packet2.CarNo, packet2.CarDirection);
                    break;
                case (uint)NetEventPacketType.DeleteCar:
                    DANetEventPacket packet3 = (DANetEventPacket)pack;
                    // A deletion is reported through CarRename with a null number and direction
                    // 100.
                    if (CarRename != null)
                        CarRename(packet3.CarId, null, 100);
                    break;
                case (uint)NetServicePacketType.CarAnswer:
                    DANetServicePacket packet4 = (DANetServicePacket)pack;
                    CarDescription car1 = packet4.Car;
                    if (CarRequestReaded != null)
                        CarRequestReaded(ref car1);
                    break;
            }
        }
        public event NewCarRecognizedHandler NewCarRecognized;
        public event CarRenameHandler CarRename;
        public event CarDescription.CarDescriptionHandler CarDetected;
        public event MyEventHandler ServerConnectionLost;
        public event CarDescription.CarDescriptionHandler CarRequestReaded;
        public override void Stop()
        {
            base.Stop();
        }
        public void Start()
        {
            _socket.StartThread();
        }
        /// <summary>
        /// Sockets[0] is taken as the one connection base.Connect opened. The packet reference is
        /// released whether or not the write succeeds.
        /// </summary>
        private void Connect(User user, IPEndPoint endPoint, bool firstConnect)
        {
            DANetEventPacket packet = new DANetEventPacket(NetEventPacketType.UserConnect);
            packet.UserNP1 = user;
            packet.FirstConnect = firstConnect;
            // Set before connecting so OnConnectionLost can tell a loss during connect from one
            // that comes later.
            _connectFlag = true;
            try
            {
                base.Connect(endPoint);
                _socket = (ClientSocketDA)Sockets[0];
                _socket.WritePacket(packet);
            }
            finally
            {
                _connectFlag = false;
                packet.Release();
            }
        }
        /// <summary>
        /// Because the constructor connects, a failed connect makes construction throw. Start must
        /// be called afterwards to receive packets.
        /// </summary>
        public DARTClient(User user, IPEndPoint endPoint)
        {
            _clientType = ClientType.notConnected;
            _socket = null;
            _serverEndPoint = endPoint;
            _connectFlag = false;
            _user = user;
            Connect(user, endPoint, true);
        }
        public void RemoteAddAutoOwner(AutoOwner owner)
        {
            DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.RemoteCarRegistry);
            packet.Owner = owner;
            try
            {
                _socket.AddMessage(packet);
            }
            finally
            {
                packet.Release();
            }
        }

        public void RemoteEditEvent(CarRemoteEditInfo info)
        {
            DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.RemoteCarEdit);
            packet.EditInfo = info;
            try
            {
                _socket.AddMessage(packet);
            }
            finally
            {
                packet.Release();
            }
        }

        public void SendCarRequest(ulong id)
        {
            DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.CarRequest);
            packet.CarId = id;
            try
            {
                _socket.AddMessage(packet);
            }
            catch (NullReferenceException nullEx)
            {
                Log.AddLog(nullEx);
            }
            finally
            {
                packet.Release();
            }
        }
    }
    /// <summary>
    /// Socket that uses the raw type to decide which packet class parses the body.
    /// </summary>
    class ClientSocketDA : NetSocket
    {
        public ClientSocketDA(Socket sock)
            : base(sock, "ClientSocket", true)
        {
        }
        protected override NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
        {
            // Service types are numbered above NetEventPacketType.MaxVal, so any larger value
            // parses as a service packet and the rest parse as event packets.
            if (type > (uint)NetEventPacketType.MaxVal)
            {
                return new DANetServicePacket(reader);
            }
            return new DANetEventPacket(reader);
        }
    }
}
