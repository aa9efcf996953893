/*
 * Declares control actions: subscribe a tree object to filter changes, open the new-device dialog
 * for I/O devices, set up an alarm signal with or without a condition, and report whether changes
 * are allowed.
 */
using Domination.Net;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.utils;
using vi;

namespace ВидеоКлиент.Imp
{
    public interface IУправление
    {
        void подписатьсяНаИзменениеФильтров(IОбъектВДереве obj);
        void вызватьДиалогНовогоУстройства(IODevices ioDevices);
        void настроитьСигналTревогиБезусловно(IОбъектСОповещением оповещатель);
        void настроитьСигналTревоги(IОбъектСОповещением оповещатель);
        bool ИзмененияРазрешены { get; }
    }
}
