using System.Collections.Generic;
using System.Windows.Forms;
using Domination.Net;

namespace ВидеоКлиент
{
    /// <summary>
    /// Hot keys that raise a server's user events: one key for an event (server address and event
    /// id); a key is bound to one event at most.
    /// </summary>
    public interface IHotKeysManager
    {
        /// <summary>
        /// Keys.None when the event has no key.
        /// </summary>
        Keys GetHotKey(NetAddress host, int id);

        /// <summary>
        /// Replaces the event's old key by the new one (Keys.None drops it).
        /// </summary>
        void SetHotKey(NetAddress host, int id, Keys oldKey, Keys newKey);

        void RemoveHotKey(NetAddress host, int id, Keys key);

        /// <summary>
        /// The keys already bound, so the key editor can tell a taken one.
        /// </summary>
        ICollection<Keys> СписокГорячихКлавиш { get; }
    }
}
