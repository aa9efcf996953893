/// <summary>
/// Выносим сюда функционал по обработке состояния выводимых на панели камер.
/// </summary>

using System;
using ВидеоКлиент.Imp;
using NLog;
using vi;

namespace ВидеоКлиент.Логика
{
    public class VideoWatchdog : IVideoWatchdog
    {
        private readonly ILogSystem logSystem;

        public event Action<Видеовход> Resubscribe;

        /// <summary>
        /// The interface's Reconnect event has empty accessors: subscriptions are accepted but
        /// never raised, and recovery is announced only through Resubscribe.
        /// </summary>
        event Action<Видеовход> IVideoWatchdog.Reconnect { add { } remove { } }

        public VideoWatchdog(ILogSystem logSystem)
        {
            this.logSystem = logSystem;
        }

        /// <summary>
        /// Recovers a frozen stream in a fixed order: logs a warning, frees the client's output
        /// buffer, unsubscribes, passes NeedDecode through false and back, subscribes again, then
        /// raises Resubscribe with the camera.
        /// </summary>
        public void OnFreeze(Видеовход cam, Clients.TVideoClient videoClient)
        {
            var message = $"Повисла камера {cam} на сервере {cam.Сервер}. Переподписка.";
            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Предупреждение));

            videoClient.OutBuffer.Free("ПереподписатьсяЕслиЗависли");
            videoClient.Unsubscribe();
            var needDecode = videoClient.NeedDecode;
            // Writing false and then the saved value makes the flag go through a change even when
            // it already held that value.
            videoClient.NeedDecode = false;
            videoClient.NeedDecode = needDecode;
            videoClient.Subscribe();

            if (Resubscribe != null)
                Resubscribe(cam);
        }

        protected static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
