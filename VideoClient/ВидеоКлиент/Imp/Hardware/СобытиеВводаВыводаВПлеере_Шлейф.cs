using System;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    /// <summary>
    /// Archive playback event: a change of one alarm loop of a ВЭРС controller.
    /// </summary>
    public class СобытиеВводаВыводаВПлеере_Шлейф : СобытиеВводаВыводаВПлеере
    {
        public СобытиеВводаВыводаВПлеере_Шлейф(int stateHash, string описание, ТипСобытияEnum типСобытия, МаркерИсточника маркер, IСервер сервер, DateTime time)
            : base(stateHash, описание, типСобытия, маркер, сервер, time)
        {
        }
    }
}
