using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Archive playback event: a change of one contact of the server's switch.
    /// </summary>
    public class СобытиеВводаВыводаВПлеере_Контакт : СобытиеВводаВыводаВПлеере
    {
        public СобытиеВводаВыводаВПлеере_Контакт(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(stateHash, описание, типСобытия, маркер, сервер, time)
        {
        }
    }
}
