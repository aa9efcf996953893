using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ВидеоКлиент.Imp.PassThroughTheServer
{
    /// <summary>
    /// Sends raw requests to a device behind the server: the server relays the bytes to the
    /// device's address and returns its answer (ServerBridge). Each device address keeps one relayed
    /// TCP connection (ServerBridgeSession) until CloseConnection; an HTTP request goes over a
    /// connection of its own that is closed after the answer.
    /// </summary>
    public class PassThroughTheServerInteractionManager : IPassThroughTheServerInteractionManager
    {
        /// <summary>
        /// Seconds the server waits for the device.
        /// </summary>
        private const short Timeout = 12;

        private readonly IBridge bridge;
        private readonly Dictionary<string, ServerBridgeSession> sessions = new Dictionary<string, ServerBridgeSession>();

        public PassThroughTheServerInteractionManager(IBridge bridge)
        {
            this.bridge = bridge;
        }

        private static string Key(Uri uri)
        {
            return uri.Host + ":" + uri.Port;
        }

        public async Task<byte[]> RequestThroughTheServerAsync(Uri uri, byte[] data, int camNo)
        {
            ServerBridgeSession session;
            lock (sessions)
            {
                if (!sessions.TryGetValue(Key(uri), out session))
                    sessions[Key(uri)] = session = new ServerBridgeSession(bridge, uri.Host, uri.Port);
            }
            try
            {
                var answer = await session.SendAsync(data, camNo, Timeout, CancellationToken.None).ConfigureAwait(false);
                return answer.data ?? new byte[0];
            }
            catch (Exception)
            {
                // A refused or broken connection is dropped so the next request opens a new one.
                lock (sessions)
                    sessions.Remove(Key(uri));
                return new byte[0];
            }
        }

        /// <summary>
        /// One HTTP exchange; an empty answer means the device could not be reached.
        /// </summary>
        public async Task<byte[]> HttpRequestThroughTheServerAsync(Uri uri, byte[] data, int camNo)
        {
            var session = new ServerBridgeSession(bridge, uri.Host, uri.Port);
            try
            {
                var answer = await session.SendAsync(data, camNo, Timeout, CancellationToken.None).ConfigureAwait(false);
                return answer.data ?? new byte[0];
            }
            catch (Exception)
            {
                return new byte[0];
            }
            finally
            {
                try
                {
                    session.CloseConnection();
                }
                catch (Exception)
                {
                }
            }
        }

        public void CloseConnection(Uri uri)
        {
            ServerBridgeSession session;
            lock (sessions)
            {
                if (!sessions.TryGetValue(Key(uri), out session))
                    return;
                sessions.Remove(Key(uri));
            }
            session.CloseConnection();
        }
    }
}
