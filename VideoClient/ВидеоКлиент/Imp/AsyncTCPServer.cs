/*
 * Listens on the loopback interface and accepts one TCP client on a background thread. It collects
 * the client's bytes until a received chunk ends with a newline byte (0x0A), then passes the whole
 * message to the GetResponseFromServer handler on a separate task. Any non-empty reply is written
 * back on the same stream. Stop cancels the token and stops the listener; the listening loop then
 * exits and closes the client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp
{
    public class AsyncTCPServer : ITCPListener
    {
        private CancellationTokenSource _cts;
        private TcpListener _server;
        public bool Started { get; set; }

        public void Start(int port)
        {
            _cts = new CancellationTokenSource();
            using (var splashStart = new ManualResetEvent(false))
            {
                if (Started) return;

                Started = true;
                _server = new TcpListener(IPAddress.Parse("127.0.0.1"), port);
                _server.Start();
                // Start waits on the event until this thread is running, so the listening thread
                // has begun by the time Start returns.
                var listeningThread = new Thread(() =>
                                                 {
                                                     splashStart.Set();
                                                     Listening();
                });

                listeningThread.Start();
                splashStart.WaitOne();
            }
        }

        private void Listening()
        {
            TcpClient client;
            try
            {
                // Only one client is ever accepted. If the listener is stopped while waiting, the
                // thrown SocketException or InvalidOperationException just ends the thread.
                client = _server.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
            NetworkStream stream = client.GetStream();
            var data = new List<byte>();

            while (!_cts.IsCancellationRequested)
            {
                // Spins until bytes arrive or cancellation is requested.
                while (!stream.DataAvailable && !_cts.IsCancellationRequested) { }

                if (_cts.IsCancellationRequested) break;
                Int32 length = client.Available;
                var bytes = new Byte[length];
                stream.Read(bytes, 0, length);
                data.AddRange(bytes);

                // A message is complete only when the last byte received so far is 0x0A. For
                // example, "ab" followed by "c\n" is handled as one 4-byte message.
                if (data[data.Count - 1] != 0x0A) continue;

                stream.Flush();
                // The buffer is copied before it is cleared, so the task keeps its own message
                // while new bytes accumulate.
                var copyData = data.ToArray();
                data.Clear();
                Task.Factory.StartNew(() =>
                                      {
                                          // With no handler subscribed, the reply is empty and
                                          // nothing is written.
                                          var sendingBytes = GetResponseFromServer != null ? GetResponseFromServer(copyData) : new byte[] {};
                                          if (sendingBytes.Length <= 0) return;

                                          stream.Write(sendingBytes, 0, sendingBytes.Length);
                                          stream.Flush();
                                      });
            }

            client.Close();
            _server.Stop();
        }

        /// <summary>
        /// Signals cancellation and stops the listener; the listening thread closes the client once
        /// it notices.
        /// </summary>
        public void Stop()
        {
            if (!Started) return;
            _cts.Cancel();
            _server.Stop();
            Started = false;
        }

        public event Func<byte[], byte[]> GetResponseFromServer;
    }
}
