/*
 * Sends and receives length-framed packets over a connected Socket in two modes. While its thread
 * runs, ThatThreadMustDo polls for incoming bytes and builds one packet at a time in a growable
 * receive buffer. It answers ping requests, passes other packets to ProcessRead and the
 * PacketParsed event, pings the peer when it falls silent, and drains the outgoing queue that
 * AddMessage fills. When the thread is not running, WritePacket and ReadPacket send and receive
 * synchronously on the caller's thread. Socket, stream and protocol exceptions close the socket
 * and raise NetSocketConnectBroken. _syncRoot guards the queue, Close and the synchronous writes.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Collections;

using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.AppFramework.Core.Exeptions;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework.Net
{
    public class NetSocket : ThreadingClass, IDisposable
    {
        #region PRIVATES fields

        /// <summary>
        /// Pairs a queued packet with the options value that is later passed to its Write call.
        /// </summary>
        private struct QueueElem
        {
            private NetPacketDisposable _packet;
            private int _flags;

            public QueueElem(NetPacketDisposable packet, int flags)
            {
                _flags = flags;
                _packet = packet;
            }

            public NetPacketDisposable Packet
            {
                get { return _packet; }
            }

            public int Flags
            {
                get { return _flags; }
            }
        }

        private Socket _sock;
        /// <summary>
        /// Outgoing packets are written into _to through _writer, and _sendingBuffer is the
        /// stream's underlying array. _sendOffset and _sendLenght track the unsent tail of the last
        /// packet; _sendLenght 0 means nothing is pending.
        /// </summary>
        private MemoryStream _to;
        private BinaryWriter _writer;
        private byte[] _sendingBuffer;
        private int _sendOffset;
        private int _sendLenght;
        private Queue _queueTo;

        /// <summary>
        /// _receivedBuffer is the underlying array of _in and holds the packet being built;
        /// _bytesLenghtInRecievedBuffer counts its valid bytes from index 0.
        /// </summary>
        private MemoryStream _in;
        private byte[] _receivedBuffer;
        private int _bytesLenghtInRecievedBuffer;

        /// <summary>
        /// The thread refreshes _lastAckAccept on every complete packet it receives.
        /// _lastAckRequest records when the thread last sent a ping; it starts at MinValue, so the
        /// first ping is not held back.
        /// </summary>
        private DateTime _lastAckAccept;
        private DateTime _lastAckRequest;

        private NamedObject _syncRoot;

        private const int MaxRandomTimeSec = 20;

        /// <summary>
        /// Shortest gap between two ping requests sent by the thread.
        /// </summary>
        private static readonly TimeSpan AckRequestTimeSpan = new TimeSpan(0, 0,
            15);
        /// <summary>
        /// Silence longer than this plus a random 0 to 19 seconds triggers a ping, since
        /// Random.Next(20) returns 0 through 19.
        /// </summary>
        private static readonly TimeSpan CriticalTimeSpan = new TimeSpan(0, 0,
            MaxRandomTimeSec);

        private static readonly Random _s_rnd = new Random();

        /// <summary>
        /// Poll timeout in microseconds, used by the thread and by SendAll; a value of 1 makes each
        /// Poll return almost at once.
        /// </summary>
        public const int SelectReadTimeDefault = 1;
        /// <summary>
        /// More than three minutes without a complete incoming packet makes the thread fail with
        /// LostConnect.
        /// </summary>
        private static readonly TimeSpan TimeSpanLost = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Largest chunk handed to a single Socket.Send call in SendAll.
        /// </summary>
        private const int SendMaxSize = 800;

        #endregion

        #region PUBLICs DECLARES

        public event NetSocketConnectBrokenHandler NetSocketConnectBroken;
        public event NetPacketRecievedHandler PacketParsed;

        #endregion

        #region M-NetSocket

        /// <summary>
        /// Virtual, so a subclass can override queuing; the base version queues with options 0.
        /// </summary>
        public virtual void AddMessage(NetPacketDisposable packet)
        {
            AddMessage(packet, 0);
        }

        public void AddMessage(NetPacketDisposable packet, int options)
        {
            // AddRef takes a reference for the time the packet waits in the queue, and the thread
            // or Close releases it after dequeuing. After Close the queue is null, and the packet
            // is silently not queued.
            using (TimedLock.Lock(_syncRoot))
                if (_queueTo != null)
                {
                    packet.AddRef();
                    _queueTo.Enqueue(new QueueElem(packet, options));
                }
        }

        public NetSocket(Socket sock, string name)
            : this(sock, name, false)
        {
        }

        /// <summary>
        /// With doNotStart true, the thread is set up but not started, so the synchronous
        /// WritePacket and ReadPacket stay usable; StartThread can be called later.
        /// </summary>
        protected NetSocket(Socket sock, string name, bool doNotStart)
        {
            if (sock == null)
                throw new ArgumentNullException("Socket");
            _sock = sock;
            // 12 bytes is also the size of the first read, made before a packet's size is known;
            // ReserveReceiveBuffer grows _in once the size has been read.
            _to = new MemoryStream(12);
            _in = new MemoryStream(12);
            _writer = new BinaryWriter(_to);

            _queueTo = new Queue();

            // These cached arrays have to be fetched again whenever a stream grows, which
            // ReserveReceiveBuffer and SendPacket do.
            _receivedBuffer = _in.GetBuffer();
            _sendingBuffer = _to.GetBuffer();
            _bytesLenghtInRecievedBuffer = 0;
            _sendOffset = _sendLenght = 0;

            // Starting the silence clock now gives a new connection the full timeout before any
            // ping or LostConnect.
            _lastAckAccept = DateTime.Now;
            _lastAckRequest = DateTime.MinValue;

            _syncRoot = new NamedObject("Синхронизация " + name);
            // Sleep time 0 makes the thread loop call ThatThreadMustDo again straight away, with
            // no sleep between passes.
            Initialization(name, System.Threading.ThreadPriority.Normal, 0);
            if (!doNotStart)
                StartThread();
        }

        #region Dispose & Close

        /// <summary>
        /// Only the first call does any work: the null check on _sock under the lock turns later
        /// calls into no-ops.
        /// </summary>
        public void Close()
        {
            using (TimedLock.Lock(_syncRoot))
            {
                if (_sock != null)
                {
                    // Releases the reference AddMessage took for each packet still in the queue.
                    for (int i = _queueTo.Count, j = 0; j < i; j++)
                        ((QueueElem) _queueTo.Dequeue()).Packet.Release();
                    // Stop aborts the thread unless Close is running on that thread, as it does
                    // when the thread's own exception handling calls Close.
                    Stop();
                    try
                    {
                        _sock.Close();
                    }
                    catch
                    {
                    }
                    _writer.Close();
                    _to.Close();
                    _in.Close();
                    _sock = null;
                    _to = null;
                    _in = null;
                    _writer = null;
                    _queueTo = null;
                    _receivedBuffer = null;
                    _sendingBuffer = null;
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        #endregion

        /// <summary>
        /// Subclasses override this to turn a complete packet into an object. The reader covers
        /// exactly the packet's bytes from the start of the buffer, and type is the packet type
        /// already read from it. A null result drops the packet; a non-null result is released
        /// after the PacketParsed handlers run.
        /// </summary>
        protected virtual NetPacketDisposable ProcessRead(BinaryReader reader, uint type)
        {
            return null;
        }

        #region WritePacket

        /// <summary>
        /// Synchronous send for use while the thread is not running. It blocks until every byte is
        /// written, retrying every 20 ms.
        /// </summary>
        public void WritePacket(NetPacketDisposable packet)
        {
            if (IsAlive)
                throw new NetSocketException(NetSocketExceptionErrorCode.AliveSocketUse);
            WritePacket(packet, true);
        }

        private void WritePacket(NetPacketDisposable packet, bool wait)
            // ожидание отправки пакета
        {
            WritePacket(packet, wait, 0);
        }

        private void WritePacket(NetPacketDisposable packet, bool wait, int options)
        {
            // An extra reference is held for the length of the send and released in the finally
            // block, so the caller keeps its own reference.
            packet.AddRef();
            try
            {
                using (TimedLock.Lock(_syncRoot))
                {
                    SendPacket(packet, options);
                    // The non-short-circuit & on two bools acts like && here. With wait false,
                    // only one SendPacket attempt is made and any remainder is left to the thread.
                    while ((_sendLenght != 0) & wait)
                    {
                        Thread.Sleep(20);
                        SendReminderBuffer();
                    }
                }
            }
            catch (SocketException sex)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, sex);
            }
            catch (NetSocketException ex)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, ex);
            }
            catch (ObjectDisposedException odEx)
            {
                Log.AddLog(odEx);
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, odEx);
            }
            finally
            {
                packet.Release();
            }
        }

        /// <summary>
        /// Writes pb into _to from position 0, so the packet bytes start at index 0 of the stream's
        /// array, and then tries to send them all. It returns true when everything went out;
        /// otherwise it records the unsent tail and returns false. The length comes from
        /// pb.BytesCount, not from the stream position.
        /// </summary>
        private bool SendPacket(NetPacketDisposable pb, int options)
        {
            _to.Position = 0;
            pb.Write(_writer, options);
            _sendLenght = (int) pb.BytesCount;
            // Fetched again after writing, because the MemoryStream may have replaced its array
            // while growing.
            _sendingBuffer = _to.GetBuffer();
            int sended = SendAll(_sendingBuffer, 0, _sendLenght);
            if (sended == _sendLenght)
                _sendLenght = 0;
            else
            {
                // For example, a 2000-byte packet with 800 bytes sent leaves _sendOffset 800 and
                // _sendLenght 1200 for SendReminderBuffer.
                _sendOffset = sended;
                _sendLenght -= sended;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Continues from _sendOffset. With offset 800 and length 1200, sending all 1200 resets
        /// both to 0, while sending 500 moves them to offset 1300 and length 700.
        /// </summary>
        private void SendReminderBuffer() // достаем недоотправленные байты
        {
            int sended = SendAll(_sendingBuffer, _sendOffset, _sendLenght);
            if (sended == _sendLenght)
                _sendOffset = _sendLenght = 0;
            else
            {
                _sendOffset += sended;
                _sendLenght -= sended;
            }
        }

        #endregion

        #region Reading

        /// <summary>
        /// Synchronous receive for use while the thread is not running. It waits for a packet of
        /// packetType, or for any packet with ALL_PACKETS_NEED_READ, answers ping requests along
        /// the way and discards other types. It returns after the first matching packet, when Poll
        /// sees no data within waitSec, or after closing the socket on a deadline.
        /// </summary>
        public void ReadPacket(uint packetType, int waitSec)
        {
            if (IsAlive)
                throw new NetSocketException(NetSocketExceptionErrorCode.AliveSocketUse);
            long expectedPacketSize;
            // Poll takes microseconds, so waitSec is multiplied by one million; 5 seconds becomes
            // 5000000.
            int selectReadTime = waitSec*1000000;
            DateTime maxTimeWaitDT = DateTime.Now.AddSeconds(waitSec);
            // A second, hard deadline at three times waitSec closes the socket even while a wanted
            // packet is still arriving.
            DateTime timeToCriticalWaitDT = DateTime.Now.AddSeconds(waitSec*3);

            // Bytes left from an earlier partial read are kept; if at least 12 are present, the
            // packet size is already known.
            if (_bytesLenghtInRecievedBuffer >= 12)
                expectedPacketSize = NetPacketBase.GetPacketSize(_receivedBuffer);
            else
                expectedPacketSize = 0;
            try
            {
                while (_sock.Poll(selectReadTime, SelectMode.SelectRead))
                {
                    // Reads only up to the end of the current packet: 12 bytes until the size is
                    // known, then the rest of the packet, so no bytes of the next packet are
                    // taken.
                    int haveToRead = (int) Math.Max(12, expectedPacketSize);
                    int readed = _sock.Receive(_receivedBuffer, _bytesLenghtInRecievedBuffer,
                        haveToRead - _bytesLenghtInRecievedBuffer, SocketFlags.None);
                    // Poll reported the socket readable but Receive returned 0, which on a stream
                    // socket means the peer closed the connection.
                    if (readed == 0)
                        throw new NetSocketException(NetSocketExceptionErrorCode.ReadNull);
                    _bytesLenghtInRecievedBuffer += readed;
                    // Once 12 bytes have arrived, the packet size is read from the buffer and the
                    // buffer is grown to hold the whole packet.
                    if ((expectedPacketSize == 0) && (_bytesLenghtInRecievedBuffer >= 12))
                    {
                        expectedPacketSize = NetPacketBase.GetPacketSize(_receivedBuffer);
                        ReserveReceiveBuffer(expectedPacketSize);
                    }
                    // For example, if the size reads as 40 after 12 bytes, the next Receive asks
                    // for 28 more, and the packet is complete when the count reaches 40.
                    if (_bytesLenghtInRecievedBuffer == expectedPacketSize)
                    {
                        uint packetTypeReaded = NetPacketBase.GetType(_receivedBuffer);
                        if (packetTypeReaded == 0u) // запрос Ping
                        {
                            // Type 1 is the reply; it is sent straight away through SendPacket,
                            // and the wait for the wanted packet goes on.
                            var packet = new NetPacketDisposable(1u); // ответ на Ping
                            try
                            {
                                SendPacket(packet, 0);
                            }
                            finally
                            {
                                packet.Release();
                            }
                        }
                        else if (packetTypeReaded == packetType || packetType == ALL_PACKETS_NEED_READ)
                        {
                            using (var mStream = new MemoryStream(_receivedBuffer, 0, (int) expectedPacketSize, false))
                            {
                                using (var bReader = new BinaryReader(mStream))
                                {
                                    var packet = ProcessRead(bReader, packetTypeReaded);
                                    try
                                    {
                                        if (packet != null && PacketParsed != null)
                                            PacketParsed(this, packet);
                                    }
                                    finally
                                    {
                                        packet?.Release();
                                    }
                                }
                            }
                            // Resetting the counters makes the next read start a new packet at
                            // index 0.
                            _bytesLenghtInRecievedBuffer = 0;
                            expectedPacketSize = 0;
                            return;
                        }
                        // Ping requests and packets of other types end here: their bytes are
                        // discarded and the wait goes on.
                        _bytesLenghtInRecievedBuffer = 0;
                        expectedPacketSize = 0;
                    }
                    // Past the soft deadline, waiting continues only while the buffer holds a
                    // partial packet that may be of the wanted type.
                    if ((DateTime.Now > maxTimeWaitDT) && !IsRightPacketUnreadInBuffer(packetType))
                    {
                        Close();
                        return;
                    }
                    if (DateTime.Now > timeToCriticalWaitDT)
                    {
                        Close();
                        return;
                    }
                }
            }
            catch (SocketException se) //Типа неожиданный разрыв
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, se);
            }
            catch (ObjectDisposedException ode)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, ode);
            }
            catch (NetSocketException ex)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, ex);
            }
        }

        /// <summary>
        /// Decides whether to keep waiting after the soft deadline. It returns false for the
        /// wildcard type or an empty buffer, and true with fewer than 12 bytes because the type is
        /// still unknown; otherwise it compares the buffered packet's type.
        /// </summary>
        private bool IsRightPacketUnreadInBuffer(uint needType)
            // проверка на то что в буфере уже запустился, и имеет нужный тип нужный нам пакет, но не весь
        {
            if (needType == ALL_PACKETS_NEED_READ)
                return false;
            if (_bytesLenghtInRecievedBuffer == 0)
                return false;
            if (_bytesLenghtInRecievedBuffer < 12)
                return true;
            uint packetReadedType = NetPacketBase.GetType(_receivedBuffer);
            return (needType == packetReadedType);
        }

        /// <summary>
        /// A size below 12 or above int.MaxValue fails with a MessageSize SocketException, which
        /// the callers handle by closing the socket and raising NetSocketConnectBroken.
        /// </summary>
        private void ReserveReceiveBuffer(long packetSize)
        {
            if (packetSize < 12 || packetSize > int.MaxValue)
                throw new SocketException((int) SocketError.MessageSize);
            if (_in.Capacity < packetSize)
            {
                // Grows to one and a half times the packet, so a 1000-byte packet sets the
                // capacity to 1500. Setting Capacity replaces the array but copies only the
                // stream's written length, which stays 0 because the bytes arrive through Receive;
                // so the valid bytes are copied by hand.
                _in.Capacity = (int) Math.Min((packetSize*3)/2, int.MaxValue);
                byte[] newInBuf = _in.GetBuffer();
                Buffer.BlockCopy(_receivedBuffer, 0, newInBuf, 0, _bytesLenghtInRecievedBuffer);
                _receivedBuffer = newInBuf;
            }
        }

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// Wildcard packetType for ReadPacket that accepts any type; IsRightPacketUnreadInBuffer
        /// never extends the wait for it.
        /// </summary>
        public const uint ALL_PACKETS_NEED_READ = 99999;

        /// <summary>
        /// Sends at once only when no earlier packet is partly sent, so the bytes of two packets
        /// never interleave; otherwise the packet is queued.
        /// </summary>
        private void SendSmallPacket(NetPacketDisposable packet)
        {
            if (_sendLenght == 0)
                WritePacket(packet, false);
            else
                AddMessage(packet);
        }

        /// <summary>
        /// One pass of the thread: read all data now available, packet by packet, check that the
        /// connection is alive and ping if needed, finish any partly sent packet, then drain the
        /// queue. Each exception type caught here except a thread abort closes the socket and
        /// raises NetSocketConnectBroken; Close calls Stop, which sets the exit flag, so the thread
        /// loop ends.
        /// </summary>
        protected override void ThatThreadMustDo() // тело прослушивающего потока
        {
            long expectedPacketSize;
            if (_bytesLenghtInRecievedBuffer >= 12)
                expectedPacketSize = NetPacketBase.GetPacketSize(_receivedBuffer);
            else
                expectedPacketSize = 0;
            try
            {
                // Keeps reading while data is waiting; the 1-microsecond Poll ends the loop almost
                // at once when the socket is idle.
                while (_sock.Poll(SelectReadTimeDefault, SelectMode.SelectRead))
                {
                    int haveToRead = (int) Math.Max(12, expectedPacketSize);
                    int readed = _sock.Receive(_receivedBuffer, _bytesLenghtInRecievedBuffer,
                        haveToRead - _bytesLenghtInRecievedBuffer, SocketFlags.None);
                    if (readed == 0)
                        throw new NetSocketException(NetSocketExceptionErrorCode.ReadNull);
                    _bytesLenghtInRecievedBuffer += readed;
                    if ((expectedPacketSize == 0) && (_bytesLenghtInRecievedBuffer >= 12))
                    {
                        expectedPacketSize = NetPacketBase.GetPacketSize(_receivedBuffer);
                        ReserveReceiveBuffer(expectedPacketSize);
                    }
                    if (_bytesLenghtInRecievedBuffer == expectedPacketSize)
                    {
                        // Every complete packet, ping replies included, counts as a sign that the
                        // peer is alive.
                        _lastAckAccept = DateTime.Now;
                        uint packetTypeReaded = NetPacketBase.GetType(_receivedBuffer);
                        if (packetTypeReaded == 0u)
                        {
                            // Обработка запроса Ping от сервера.
                            var packet = new NetPacketDisposable(1u);
                            try
                            {
                                SendSmallPacket(packet);
                            }
                            finally
                            {
                                packet.Release();
                            }
                        }
                        else if (packetTypeReaded != 1u) // ответ на Ping дальше не передаётся
                        {
                            using (var mStream = new MemoryStream(_receivedBuffer, 0, (int) expectedPacketSize, false))
                            {
                                using (var bReader = new BinaryReader(mStream))
                                {
                                    var packet = ProcessRead(bReader, packetTypeReaded);
                                    try
                                    {
                                        if (packet != null)
                                            PacketParsed?.Invoke(this, packet);
                                    }
                                    finally
                                    {
                                        packet?.Release();
                                    }
                                }
                            }
                        }
                        _bytesLenghtInRecievedBuffer = 0;
                        expectedPacketSize = 0;
                    }
                }
                // Checked after each read pass: with no complete packet for more than 3 minutes,
                // the connection counts as lost.
                if ((DateTime.Now - _lastAckAccept) > TimeSpanLost)
                    throw new NetSocketException(NetSocketExceptionErrorCode.LostConnect);
                else
                {
                    // A ping goes out after 20 seconds plus a random 0 to 19 seconds of silence,
                    // and no sooner than 15 seconds after the last one. For example, with a jitter
                    // of 7 it is sent after 27 seconds of silence, and again 15 seconds later if
                    // the peer is still silent.
                    TimeSpan randomDiv = new TimeSpan(0, 0, _s_rnd.Next(MaxRandomTimeSec));
                    if (((DateTime.Now - _lastAckAccept) > (CriticalTimeSpan + randomDiv)) && ((DateTime.Now - _lastAckRequest) > AckRequestTimeSpan))
                    {
                        var packet = new NetPacketDisposable(0u);
                        // Запрос Ping от сервера.
                        try
                        {
                            SendSmallPacket(packet);
                            _lastAckRequest = DateTime.Now;
                        }
                        finally
                        {
                            packet.Release();
                        }
                    }
                }
                // The unsent tail of an earlier packet is finished before anything new is taken
                // from the queue, so packet bytes stay in order.
                if (_sendLenght != 0)
                    SendReminderBuffer();
                if (_sendLenght == 0)
                {
                    using (TimedLock.Lock(_syncRoot))
                    {
                        while (_queueTo.Count > 0)
                        {
                            _to.Position = 0;
                            bool send;
                            QueueElem qElem = (QueueElem) _queueTo.Dequeue();
                            NetPacketDisposable packet = qElem.Packet;
                            try
                            {
                                send = SendPacket(packet, qElem.Flags);
                            }
                            finally
                            {
                                // The queue's reference is released right after the attempt; the
                                // bytes of a partly sent packet already sit in _sendingBuffer.
                                packet.Release();
                            }
                            // Draining stops when the socket did not take the whole packet; the
                            // rest is finished on later passes.
                            if (!send)
                                break;
                        }
                    }
                }
            }
            catch (SocketException se) //Типа неожиданный разрыв
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, se);
            }
            catch (NetSocketException se)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, se);
            }
            catch (ObjectDisposedException ode)
            {
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, ode);
            }
            catch (ThreadAbortException)
            {
                // Resetting the abort ends this pass without an error; the ThreadingClass loop
                // then exits because Stop had set the exit flag.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                Log.AddLog(ex, "Неожидаемая ошибка обработки NetSocket");
                Close();
                if (NetSocketConnectBroken != null)
                    NetSocketConnectBroken(this, ex);
            }
        }

        /// <summary>
        /// метод оправляет все байты в сокет, возвращает колличество оправленных
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private int SendAll(byte[] buf, int offset, int len)
        {
            // Sends in chunks of at most SendMaxSize while Poll reports the socket writable. It
            // stops early on a short send or when Poll times out, and the caller keeps the
            // remainder. For example, len 2000 with every send complete goes out as 800, 800 and
            // 400 bytes and returns 2000.
            int total = 0;
            while (total < len && _sock.Poll(SelectReadTimeDefault, SelectMode.SelectWrite))
            {
                // необходимо из за того что такой чудесный класс как Socket вешает на тяжёлых условиях более ~870 байт в буфере
                int lenToSend = Math.Min(SendMaxSize, len - total);
                int datasend = _sock.Send(buf, total + offset, lenToSend, SocketFlags.None);
                if (datasend < 0)
                    throw new NetSocketException(NetSocketExceptionErrorCode.WriteError);
                total += datasend;
                if (datasend != lenToSend) 
                    return total; // если оправили не всё
            }
            return total;
        }

        #endregion
    }
}
