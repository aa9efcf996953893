/*
 * Declares an enumerable I/O hardware group that exposes its contact and controller groups and a
 * lock object for callers.
 */
using System.Collections;
using vi;

namespace ВидеоКлиент.Imp.Hardware
{
    public interface IIODevices : IИсточникСигнала, IОбъектСУровнемДоступа, IОбъектВДереве, IОбъектСПравамиНаАрхив, IEnumerable
    {
        IГруппаКонтактов Контакты { get; }
        IГруппаКонтроллёров Контроллёры { get; }
        NamedObject SyncRoot { get; }
    }
}
