using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Archive playback event: the state of an ADAM module (its pins, or the module lost).
    /// </summary>
    public class СобытиеВводаВыводаВПлеере_Adam : СобытиеВводаВыводаВПлеере
    {
        public СобытиеВводаВыводаВПлеере_Adam(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(stateHash, описание, типСобытия, маркер, сервер, time)
        {
        }
    }
}
