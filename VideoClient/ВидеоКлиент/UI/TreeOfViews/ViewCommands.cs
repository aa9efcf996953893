using System;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
	/// <summary>
	/// The view commands of the main form the views tree calls: open a view, edit it, create one
	/// (the created view is handed to the continuation).
	/// </summary>
	public class ViewCommands
	{
		public ViewCommands(Action<ВидType> open, Action<ВидType> edit, Action<Action<ВидType>> @new)
		{
			Open = open;
			Edit = edit;
			New = @new;
		}

		public Action<ВидType> Open { get; }
		public Action<ВидType> Edit { get; }
		public Action<Action<ВидType>> New { get; }
	}
}
