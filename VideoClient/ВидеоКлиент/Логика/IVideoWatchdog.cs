/*
 * Takes freeze reports per camera and exposes Resubscribe and Reconnect events for a Видеовход.
 */
using System;
using Clients;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
    public interface IVideoWatchdog
    {
        event Action<Видеовход> Resubscribe;
        event Action<Видеовход> Reconnect;

        void OnFreeze(Видеовход cam, TVideoClient videoClient);
    }
}
