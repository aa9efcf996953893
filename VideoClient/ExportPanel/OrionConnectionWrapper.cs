/*
 * Wraps an OrionConnection behind IOrionConnectionWrapper, so callers can send camera events and
 * dispose the connection through the interface. The constructor opens the connection with the
 * given reply and debug handlers. SendEvent forwards each event and camera id unchanged, and the
 * equality operators compare wrappers by reference.
 */
using System;
using Orion;
using ВидеоКлиент.Логика.Интеграция;

namespace ExportPanel
{
    public class OrionConnectionWrapper : IOrionConnectionWrapper, IDisposable
    {
        private readonly OrionConnection _orionConnection;

        public OrionConnectionWrapper(bool remote, string host, uint selfIP, Delegate replyHandler, Delegate debugMsgHandler)
        {
            _orionConnection = new OrionConnection(remote, host, selfIP, replyHandler, debugMsgHandler);
        }

        public void Dispose()
        {
            _orionConnection?.Dispose();
        }

        public void SendEvent(int @event, int camId)
        {
            _orionConnection.SendEvent(@event, camId);
        }

        /// <summary>
        /// A null left operand, or one holding no connection, equals only null; otherwise equality
        /// is reference identity, so w == null is false for a constructed w.
        /// </summary>
        public static bool operator ==(OrionConnectionWrapper x, OrionConnectionWrapper y)
        {
            if (x is null || x._orionConnection is null)
            {
                return y is null;
            }

            return ReferenceEquals(x, y);
        }

        public static bool operator !=(OrionConnectionWrapper x, OrionConnectionWrapper y)
        {
            return !(x == y);
        }
    }
}
