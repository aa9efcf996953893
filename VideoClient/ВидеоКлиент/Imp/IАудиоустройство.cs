/*
 * Declares an audio input in the tree. It re-declares the on and off events with its own handler
 * type and reports codec changes. Its decoding switch can only be set, and it holds buffer, sound
 * and context-menu collaborators.
 */
using Decoders;
using ВидеоКлиент.Imp.Hardware;
using Connections;

namespace ВидеоКлиент.Imp
{
    public interface IАудиоустройство : IИсточникАудиоСигналаВДереве, IИсточникАудиоСигнала, IОбъектВДереве, IОбъектССостоянием
    {
        new event IАудиоустройствоHandler Выкл;
        new event IАудиоустройствоHandler Вкл;
        event ДекодерЗвукаИзменёнHandler ДекодерЗвукаИзменён;

        bool Декодирование { set; }
        bool IsAxisAudio { get; set; }
        IBuffersManager МенеджерБуферов { get; set; }
        ISoundManager SoundManager { get; }
        SoundContextMenuCommander ContextMenuCommander { get; set; }
    }

    public delegate void IАудиоустройствоHandler(IАудиоустройство sender);
}
