/*
 * Adapts a TControlClient to IBridge. Outgoing ONVIF command packets go out as player command 18,
 * and answers from the client come back through RecieveAnswer. The bridge listens to the client's
 * event only while RecieveAnswer has at least one handler. ServerBridgeSession sends data to one
 * host and port over an IBridge. It picks out its reply by seqno and keeps the socket id from the
 * first successful reply, which it puts into every later packet. CloseConnection sends a final
 * packet with that id.
 */
using Clients;
namespace ВидеоКлиент.Imp
{
    using packetParser;
    using System;
    using System.Threading.Tasks;

    public class ServerBridge : IBridge
    {
        private readonly TControlClient server;
        /// <summary>
        /// True while ServerOnRecieveOnvifAnswer is attached to the client's event, so the handler
        /// is attached at most once however many handlers RecieveAnswer has.
        /// </summary>
        private bool subscribed;

        public ServerBridge(TControlClient server)
        {
            this.server = server;
        }

        private void ServerOnRecieveOnvifAnswer(TControlClient sender, OnvifCommandsPacket packet)
        {
            RecieveAnswerInternal?.Invoke(this, packet);
        }

        private event Action<IBridge, OnvifCommandsPacket> RecieveAnswerInternal;

        public event Action<IBridge, OnvifCommandsPacket> RecieveAnswer
        {
            add
            {
                RecieveAnswerInternal += value;
                // The client is subscribed only on the first non-null handler. Adding null leaves
                // the internal event null, so nothing is attached.
                if (RecieveAnswerInternal != null && !subscribed)
                {
                    subscribed = true;
                    server.RecieveOnvifAnswer += ServerOnRecieveOnvifAnswer;
                }
            }
            remove
            {
                RecieveAnswerInternal -= value;
                if (RecieveAnswerInternal == null && subscribed)
                {
                    subscribed = false;
                    // Removing the last handler also detaches the bridge from the client.
                    server.RecieveOnvifAnswer -= ServerOnRecieveOnvifAnswer;
                }
            }
        }

        public void SendPacket(OnvifCommandsPacket packet)
        {
            // An unsupported server version throws before the packet is serialised, so nothing is
            // sent.
            if (!server.Version.IsBridgeServiceSupported)
                throw new Exception(string.Format("Данная версия сервера {0} не поддерживает передачу данных на другие устройства.",
                                                  server.Version));

            var result = packet.Serialize(2);

            server.SendPlayerCommand(18, result);
        }
    }

    public class ServerBridgeSession
    {
        private readonly IBridge bridge;
        private readonly string host;
        private readonly int port;
        /// <summary>
        /// Zero until a reply with a socket id arrives. After that, CreatePacket copies it into
        /// tcp_hold_sock of each later packet.
        /// </summary>
        private int socketId;
        /// <summary>
        /// Once set, every SendAsync throws at once and CloseConnection does nothing.
        /// </summary>
        private bool isConnectionBroken;

        public ServerBridgeSession(IBridge bridge, string host, int port)
        {
            this.bridge = bridge;
            this.host = host;
            this.port = port;
        }

        public async Task<OnvifCommandsPacket> SendAsync(byte[] data, int camNo, short timeout, System.Threading.CancellationToken cancellationToken)
        {
            if (isConnectionBroken)
                throw new InvalidOperationException("Connection has been broken.");

            var tcs = new TaskCompletionSource<OnvifCommandsPacket>();
            var packet = CreatePacket(data, camNo, timeout);

            Action<IBridge, OnvifCommandsPacket> packetReceived = (b, answer) =>
            {
                // The bridge event carries every answer, so replies whose seqno differs from this
                // request's packet are ignored.
                if (answer.seqno != packet.seqno)
                    return;

                // A tcp_hold_sock of -1 fails this call and marks the session broken for good.
                if (answer.tcp_hold_sock == -1)
                {
                    isConnectionBroken = true;
                    tcs.TrySetException(new Exception("Connection refused."));
                    return;
                }

                socketId = answer.tcp_hold_sock;
                tcs.TrySetResult(answer);
            };

            // Cancelling the token ends the await as canceled. The registration is disposed in the
            // finally block.
            var registration = cancellationToken.Register(() => tcs.TrySetCanceled());

            try
            {
                // The handler is attached before sending so that a reply raised during SendPacket
                // is not missed.
                bridge.RecieveAnswer += packetReceived;

                try
                {
                    bridge.SendPacket(packet);
                }
                catch (Exception e)
                {
                    // A send failure comes out through the awaited task, and the finally block
                    // still detaches the handler.
                    tcs.TrySetException(e);
                }

                // The timeout argument is only copied into the packet. Without a matching reply or
                // a cancelled token, this await does not finish.
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                bridge.RecieveAnswer -= packetReceived;
                registration.Dispose();
            }
        }

        public void CloseConnection()
        {
            if (socketId == 0 || isConnectionBroken)
                return;

            // The packet takes the current socketId before it is zeroed. Zeroing it before sending
            // makes a second call return early.
            var packet = CreatePacket(null, 1);
            socketId = 0;
            bridge.SendPacket(packet);
        }

        /// <summary>
        /// Every packet gets a new seqno from SeqNumberManager. datasize is 0 for null data, and
        /// port is cast to ushort, so 70000 becomes 4464.
        /// </summary>
        private OnvifCommandsPacket CreatePacket(byte[] data, int camNo, short timeout = 0)
        {
            return new OnvifCommandsPacket
            {
                data = data,
                datasize = data != null ? data.Length : 0,
                ip = commonUtils.DominationEncoding.EncodeString(host, 0),
                port = (ushort)port,
                timeout = timeout,
                version = 2,
                camno = camNo,
                seqno = Onvif.SeqNumberManager.GetNextValue(),
                tcp_hold_sock = socketId
            };
        }
    }
}
