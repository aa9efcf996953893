/*
 * Declares an export target with an unsigned 64-bit quota and its change event. It also states the
 * action when the quota is exceeded: continue, stop or overwrite, numbered 0 to 2.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public delegate void IОбъектСПутёмЭкспортаИКвотойHandler(IОбъектСПутёмЭкспортаИКвотой sender);

    public interface IОбъектСПутёмЭкспортаИКвотой : IОбъектСПутёмЭкспорта
    {
        UInt64 Квота { get; }
        event IОбъектСПутёмЭкспортаИКвотойHandler КвотаИзменёна;
        ПоведениеПриПревышенииКвотыEnum ПоведениеПриПревышенииКвоты { get; }
    }

    public enum ПоведениеПриПревышенииКвотыEnum
    {
        Продолжать_запись = 0,
        Остановить_запись = 1,
        Перезаписывать = 2
    }
}
