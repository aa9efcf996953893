using Domination.Net;
using ВидеоКлиент.utils;
using vi;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Сервер в диспетчере.
    /// </summary>
    public interface IСерверВДиспетчере : IНайденныйСервер
    {
        /// <summary>
        /// Events for connection state; all pass the server in the dispatcher.
        /// </summary>
        event действиеССерверомВДиспетчереHandler Подключён;
        event действиеССерверомВДиспетчереHandler Отключён;
        event действиеССерверомВДиспетчереHandler ОшибкаПриПопыткеПодключения;
        event действиеССерверомВДиспетчереHandler ПлеерПодключён;
        event действиеССерверомВДиспетчереHandler ПлеерОтключён;
        /// <summary>
        /// The found server this entry was created from.
        /// </summary>
        IНайденныйСервер Инициатор { get; set; }
        void подключиться();
        void отключиться();
        /// <summary>
        /// Инициализация переподключения к другому серверу.
        /// </summary>
        void OnПереподключениеКДругомуСерверу();
        /// <summary>
        /// Повторная попытка подключения к серверу из состояния, когда
        /// произошла ошибка во время подключения.
        /// </summary>
        void повторитьПопыткуПодключения();
    }
}
