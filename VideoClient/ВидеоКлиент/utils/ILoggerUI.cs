/*
 * Manages tab pages in the logger UI: add, select, remove and check presence, where adding returns
 * an IDisposable.
 */
using System;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	public interface ILoggerUI
	{
		IDisposable AddTabPage(TabPage tabPage);

		void SelectTabPage(TabPage tabPage);

		void RemoveTabPage(TabPage tabPage);

		bool ContainsPage(TabPage tabPage);
	}
}
