using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Archive playback event: a change of one ADAM pin.
    /// </summary>
    public class СобытиеВводаВыводаВПлеере_Pin : СобытиеВводаВыводаВПлеере
    {
        public СобытиеВводаВыводаВПлеере_Pin(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(stateHash, описание, типСобытия, маркер, сервер, time)
        {
        }
    }
}
