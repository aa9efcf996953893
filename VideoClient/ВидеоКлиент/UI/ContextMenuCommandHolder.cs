using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.UI
{
	/// <summary>
	/// Класс, используемый для создания списка объектов, объединенных одной командой контекстного меню.
	/// У списка будет доступна команда для всех объектов списка
	/// </summary>
	internal class ContextMenuCommandHolder
	{
		/// <summary>
		/// All objects added share one list and are passed together to every handler, not just the
		/// object that brought the handler.
		/// </summary>
		readonly List<IОбъектВДереве> объектыВДереве = new List<IОбъектВДереве>();
		readonly List<Action<ReadOnlyCollection<IОбъектВДереве>, CancelEventArgs>> handlers = new List<Action<ReadOnlyCollection<IОбъектВДереве>, CancelEventArgs>>();

		public КоммандаКонтекстногоМеню Command { get; private set; }

		public ContextMenuCommandHolder(IОбъектВДереве obj, КоммандаКонтекстногоМеню command)
		{
			Command = command;

			// The first object is added like any later one, so its command's handler is also
			// invoked.
			Add(obj, command);
		}

		public void Add(IОбъектВДереве obj, КоммандаКонтекстногоМеню command)
		{
			handlers.Add(command.handler);

			объектыВДереве.Add(obj);
		}

		/// <summary>
		/// Обработчик пункта меню.
		/// </summary>
		public void MenuItemHandler(object sender, EventArgs e)
		{
			if (handlers == null)
			{
				return;
			}

			var cancelEventArgs = new CancelEventArgs();
			foreach (var handler in handlers)
			{
				// The same CancelEventArgs is passed to every handler, so setting Cancel in one
				// skips all handlers after it.
				handler.Invoke(объектыВДереве.AsReadOnly(), cancelEventArgs);
				if (cancelEventArgs.Cancel)
				{
					return;
				}
			}
		}
	}
}
