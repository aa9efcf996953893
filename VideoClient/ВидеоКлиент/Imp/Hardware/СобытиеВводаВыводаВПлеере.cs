using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// An I/O event played back from the archive. Besides the text and the source it carries the
    /// hash of the device state it was read from, so the same state played again is the same event.
    /// </summary>
    public abstract class СобытиеВводаВыводаВПлеере : СобытиеВводаВывода
    {
        private readonly int stateHash;

        protected СобытиеВводаВыводаВПлеере(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(описание, типСобытия, маркер, сервер, time)
        {
            this.stateHash = stateHash;
        }

        public int StateHash { get { return stateHash; } }

        public override bool Equals(object obj)
        {
            var другое = obj as СобытиеВводаВыводаВПлеере;
            return другое != null && другое.stateHash == stateHash && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ stateHash;
        }
    }
}
