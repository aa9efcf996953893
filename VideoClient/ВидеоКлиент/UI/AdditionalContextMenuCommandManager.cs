/*
 * Collects extra context-menu commands for a tree object from any number of subscribed extenders,
 * each kept as an event handler that the returned IDisposable's callback removes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ВидеоКлиент.Imp;
using commonUtils;

namespace ВидеоКлиент.UI
{
	public class AdditionalContextMenuCommandManager : IContextMenuCommander
	{
		private event Func<IОбъектВДереве, IEnumerable<КоммандаКонтекстногоМеню>> AcquireAdditionalCommands;

		public IDisposable SubscribeForContextMenuRequest(IContextMenuExtender extender)
		{
			AcquireAdditionalCommands += extender.GetCommands;
			return new DisposableWrapper<IContextMenuExtender>(extender, e =>
			{
				AcquireAdditionalCommands -= e.GetCommands;
			});
		}

		public IEnumerable<КоммандаКонтекстногоМеню> GetCommands(IОбъектВДереве obj)
		{
			// With no subscribers the event is null, so an empty array is returned.
			return AcquireAdditionalCommands?.GetInvocationList()
				.SelectMany(item => (IEnumerable<КоммандаКонтекстногоМеню>) item.DynamicInvoke(obj)) ??
				new КоммандаКонтекстногоМеню[0];
		}
	}
}
