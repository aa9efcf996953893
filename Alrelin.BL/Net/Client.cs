/*
 * Sends one service request over a fresh TCP connection and waits for the matching answer.
 * ExecutePacket connects, writes the request and reads until the answer type arrives.
 * nsesSocket_PacketParsed copies the answer into _s_carDsc, _s_realtimePortNo or _s_linkOK, and
 * the public callers read that field and then reset it. Because _s_carDsc is static, GetImages1
 * holds _bufferLock across the whole round trip, so concurrent callers cannot overwrite each
 * other's answer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Alrelin.AppFramework.Net;
using Alrelin.AppFramework.Core;
using Alrelin.BL.BD;
using Lock = Alrelin.AppFramework.Core.Lock;

namespace Alrelin.BL.Net
{
    public sealed class Client
    {
        private static CarDescription _s_carDsc = null;
        private ushort _s_realtimePortNo = 0;
        private static bool _s_linkOK = false;
        private const string debugStrStaticClientField = "ClientStaticCar";
        /// <summary>
        /// With a null or empty ip, resolves the local host name and takes the first address in its
        /// DNS entry. Otherwise it parses ip, which throws FormatException on text that is not an
        /// address.
        /// </summary>
        public IPEndPoint ConstructEndPoint(string ip, ushort port)
        {
            IPAddress ipAddr;
            if (string.IsNullOrEmpty(ip))
            {
                IPHostEntry ipHost = Dns.GetHostEntry(Dns.GetHostName());
                ipAddr = ipHost.AddressList[0];
            }
            else
            {
                ipAddr = IPAddress.Parse(ip);
            }
            return new IPEndPoint(ipAddr, port);
        }
        private static Lock.NamedObject _bufferLock = new Lock.NamedObject("синхронизация Client.GetImages()");
        /// <summary>
        /// Wait limit passed to ReadPacket for the answer; its unit is defined by
        /// NetServiceEventSocket.
        /// </summary>
        const int ExecutePacketTime = 10;
        /// <summary>
        /// Opens a connection, sends packet and blocks in ReadPacket for an answer of answerType.
        /// The parsed answer reaches the caller only through the fields set by
        /// nsesSocket_PacketParsed. If the connect does not finish within 500 ms, the socket is
        /// closed and ApplicationException is thrown.
        /// </summary>
        private void ExecutePacket(DANetServicePacket packet, NetServicePacketType answerType, IPEndPoint endPoint)
        {
            Socket sock = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            bool connectOK = sock.BeginConnect(endPoint, null, null).AsyncWaitHandle.WaitOne(500, true);
            if (!connectOK)
            {
                sock.Close();
                throw new ApplicationException(string.Format("Failed to connect server {0}", endPoint.Address));
            }
            try
            {
                NetServiceEventSocket nsesSocket = new NetServiceEventSocket(sock);

                nsesSocket.NetSocketConnectBroken += new NetSocketConnectBrokenHandler(nsesSocket_NetSocketConnectBroken);
                nsesSocket.PacketParsed += new NetPacketRecievedHandler(nsesSocket_PacketParsed);
                try
                {
                    nsesSocket.WritePacket(packet);
                    nsesSocket.ReadPacket((uint)answerType, ExecutePacketTime);
                }
                finally
                {
                    // Handlers are detached before Close so the socket object no longer references
                    // this Client.
                    nsesSocket.NetSocketConnectBroken -= nsesSocket_NetSocketConnectBroken;
                    nsesSocket.PacketParsed -= nsesSocket_PacketParsed;
                    nsesSocket.Close();
                    // nsesSocket.Close has taken over closing the socket, so clearing sock stops
                    // the outer finally from closing it a second time. If the
                    // NetServiceEventSocket constructor throws, sock is still set and the outer
                    // finally closes it.
                    sock = null;
                }
            }
            finally
            {
                if (sock != null)
                {
                    sock.Close();
                    sock = null;
                }
            }

        }
        /// <summary>
        /// Returns the description for carId with one reference added for the caller, who must
        /// Release it, or null when the server sent no car. Failures are rethrown when
        /// needException is true and give null otherwise.
        /// </summary>
        public BL.BD.CarDescription GetImages1(ulong carId, bool needException, IPEndPoint serviceEndPoint)
        {
            CarDescription carDsc = null;
            using (Lock.TimedLock lck = Lock.TimedLock.Lock(_bufferLock))
            {
                try
                {
                    DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.CarRequest);
                    packet.CarId = carId;
                    try
                    {
                        ExecutePacket(packet, NetServicePacketType.CarAnswer, serviceEndPoint);
                        // Takes the reference the handler stored and adds one for the caller. The
                        // finally block then releases the handler's reference and clears the
                        // shared field for the next request.
                        carDsc = _s_carDsc;
                        if (carDsc != null)
                            carDsc.AddRef();
                    }
                    finally
                    {
                        if (_s_carDsc != null)
                        {
                            _s_carDsc.Release();
                            _s_carDsc = null;
                        }
                        packet.Release();
                    }
                    return carDsc;
                }
                catch (Exception ex)
                {
                    if (needException)
                        throw;
                    return null;
                }
            }
        }
        /// <summary>
        /// Asks the server at point for its real-time port and returns an endpoint with point's
        /// address and that port; any failure returns null.
        /// </summary>
        public IPEndPoint GetRealtimeConnPoint(IPEndPoint point)
        {
            DANetServicePacket packet = new DANetServicePacket(NetServicePacketType.RTPortRequest);
            try
            {
                ExecutePacket(packet, NetServicePacketType.RTPortAnswer, point);
                try
                {
                    ushort portNo = _s_realtimePortNo;
                    return new IPEndPoint(point.Address, portNo);
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Resetting to 0 keeps a later request from seeing this answer's port.
                    _s_realtimePortNo = 0;
                }
            }
            catch (System.Exception ex)
            {
                return null;
            }
            finally
            {
                packet.Release();
            }
        }
        /// <summary>
        /// Lazily created single holder of one bitmap, loaded from a fixed file when the instance
        /// is first requested.
        /// </summary>
        private class DefaultBitmapCreator
        {
            private static DefaultBitmapCreator _s_instance = null;
            private static object lockObj = new object();
            private System.Drawing.Bitmap _defBitmap;
            private DefaultBitmapCreator()
            {
                this._defBitmap = new System.Drawing.Bitmap("c:\\test.jpg");
            }
            public static DefaultBitmapCreator Instance 
            {
                get
                {
                    // Double-checked locking: the outer test skips the lock once the instance
                    // exists, and the inner test stops two threads that both passed the outer test
                    // from each creating one.
                    if ( _s_instance == null )
                    {
                        lock (lockObj)
                        {
                            if (_s_instance == null)
                            {
                                _s_instance = new DefaultBitmapCreator();
                            }
                        }
                    }
                    return _s_instance;
                }
            }
            public System.Drawing.Bitmap Bmp
            {
                get
                {
                    return _defBitmap;
                }
            }
        }
        /// <summary>
        /// Stores the payload of an answer packet in the field that matches its type; other types
        /// are ignored. The car gets its own AddRef because the packet's Dispose releases the
        /// packet's reference.
        /// </summary>
        private void nsesSocket_PacketParsed(NetSocket socket, NetPacketBase pack)
        {
            DANetServicePacket packet = (DANetServicePacket)pack;
            switch (packet.Type)
            {
                case NetServicePacketType.CarAnswer:
                    _s_carDsc = packet.Car;
                    if (_s_carDsc != null)
                        _s_carDsc.AddRef();
                    break;
                case NetServicePacketType.RTPortAnswer:
                    _s_realtimePortNo = packet.PortNo;
                    break;
                case NetServicePacketType.ServerLinkAck:
                    _s_linkOK = true;
                    break;
            }
        }
        /// <summary>
        /// Turns a reported connection break into an exception raised from inside the handler
        /// instead of letting it pass silently.
        /// </summary>
        private static void nsesSocket_NetSocketConnectBroken(NetSocket sender, Exception ex)
        {
            throw ex;
        }
    }       
}
