/*
 * Declares the server that feeds the player with live and recorded streams. Streams are subscribed
 * per video input or audio device, and the unsubscribe calls take a reconnect flag. A separate
 * call reconnects all clients of the server. Playback is switched on and off, and image listeners
 * are attached and detached. Events report day lists, position, connection state, record files
 * added or removed, and login, access and player-connection errors.
 */
using Clients;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>Сервер плеера - источник сигнала плеера.
    /// Сервер плеера может передавать сигнал как в реальном времени, так и по запросу воспроизведения записи.
    /// Наследуемые свойства:
    /// УправлениеОтображением (фабрика отображений)
    /// Маркер (для Хелперного класса)
    /// </summary>
    public interface IСерверПлеера : IИсточникСигналаСПравами, IОбъектСПутёмЭкспортаИКвотой, IОбъектСКвотамиПамяти
    {
        bool РежимNVR { get; set; } 

        /// <summary>
        /// Режим автоэкспорта в реальном размере
        /// </summary>
        bool РежимАвтоэкспорта { get; set; }

        ВерсияСервера Версия { get; }

        bool Готов { get; }
        /// <summary>
        /// Video subscription is checked by stream number, while subscribe and unsubscribe take the
        /// video input object itself.
        /// </summary>
        bool подписаныНаВидеопоток(int номерПотока);
        void подписатьсяНаВидеоПоток(IВидеовход камера);
        void отписатьсяСВидеопотока(IВидеовход камера, bool reconnect);
        bool подписаныНаАудиопоток(IАудиоустройство звук);
        void подписатьсяНаАудиоПоток(IАудиоустройство звук);
        void отписатьсяСАудиоПотока(IАудиоустройство звук, bool reconnect);
        void ReconnectClients();
        string INN { get; }
        IПлеер Плеер { get; }
        void выключитьПросмотрЗаписи();
        void включитьПросмотрЗаписи(bool personalThread);
        bool ПлеерСоздан { get; }
        void removeOnImageListener(OnImageListener listener);
        void setOnImageListener(OnImageListener listener);
        event OnDayListCallback ПолучениеСпискаЗаписейДня;
        event OnDaysListCallback ПолучениеСпискаДнейСЗаписями;
        event OnPosCallback OnPlayerPosCallback;
        event IСерверПлеераHandler СерверОтключён;
        event IСерверПлеераHandler СерверПодключён;
        event IСерверПлеераHandler ПлеерПодключен;
        event OnChangeRecordsCallback ДобавилиФайлЗаписи;
        event OnChangeRecordsCallback УдалилиФайлЗаписи;
        event IСерверПлеераHandler ОшибкаВхода;
        /// <summary>
        /// Unlike the other connection events here, this handler gets the concrete Сервер plus the
        /// resource and its marker.
        /// </summary>
        event ОшибкаДоступаHandler ОшибкаДоступа;
        event IСерверПлеераHandler PlayerConnectionFailed;
    }

    public delegate void IСерверПлеераHandler(IСерверПлеера sender);
}
