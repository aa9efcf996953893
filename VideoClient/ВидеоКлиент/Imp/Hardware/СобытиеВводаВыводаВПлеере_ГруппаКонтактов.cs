using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Archive playback event: the contacts of the server's switch whose state became known.
    /// </summary>
    public class СобытиеВводаВыводаВПлеере_ГруппаКонтактов : СобытиеВводаВыводаВПлеере
    {
        public СобытиеВводаВыводаВПлеере_ГруппаКонтактов(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(stateHash, описание, типСобытия, маркер, сервер, time)
        {
        }
    }
}
