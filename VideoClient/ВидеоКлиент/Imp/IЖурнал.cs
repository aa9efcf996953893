/*
 * Declares a disposable journal in the tree that raises each log event together with its adding
 * context.
 */
using System;

namespace ВидеоКлиент.Imp
{
    public interface IЖурнал : IОбъектВДереве, IИсточникСигнала, IОбъектСМаркером, IОбъектСУровнемДоступа, IDisposable
    {
        event Action<СобытиеЖурнала, utils.Log.КонтекстДобавленияСобытия> LogEvent;
        JournalContextMenuCommander ContextMenuCommander { get; set; }
    }
}
