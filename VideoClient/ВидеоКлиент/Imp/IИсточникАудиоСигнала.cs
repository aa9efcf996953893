/*
 * Declares an audio signal source with an audio channel and connect and disconnect calls.
 */
using vi;

namespace ВидеоКлиент.Imp
{
    public interface IИсточникАудиоСигнала : IИсточникСигналаСПравами
    {
        AudioChannel AudioChannel { get; }
        void подключиться();
        void отключиться();
    }
}
