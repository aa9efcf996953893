// Stand-in for the Bolid Orion alarm panel link (a device): it keeps the events the client sends;
// there is no panel here, so nothing answers.
using System;
using System.Collections.Generic;

namespace Orion
{
    public class OrionConnection : IDisposable
    {
        public readonly List<KeyValuePair<int, int>> SentEvents = new List<KeyValuePair<int, int>>();

        public OrionConnection(bool remote, string host, uint selfIP, Delegate replyHandler, Delegate debugMsgHandler)
        {
        }

        public void SendEvent(int @event, int camId)
        {
            SentEvents.Add(new KeyValuePair<int, int>(@event, camId));
        }

        public void Dispose() { }
    }
}
