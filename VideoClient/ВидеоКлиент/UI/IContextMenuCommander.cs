/*
 * An extender supplies context menu commands for a given tree object and is registered through
 * SubscribeForContextMenuRequest, which returns an IDisposable handle.
 */
using System;
using System.Collections.Generic;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.UI
{
    public interface IContextMenuCommander
    {
        IDisposable SubscribeForContextMenuRequest(IContextMenuExtender contextMenuExtender);
    }

    public interface IContextMenuExtender
    {
        IEnumerable<КоммандаКонтекстногоМеню> GetCommands(IОбъектВДереве obj);
    }
}
