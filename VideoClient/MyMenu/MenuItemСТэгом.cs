using System;
using System.Windows.Forms;

namespace MyMenu
{
	/// <summary>
	/// A context-menu item that carries the command it runs in Tag (the handler reads it back from
	/// the sender).
	/// </summary>
	public class MenuItemСТэгом : MenuItem
	{
		public MenuItemСТэгом(string text, EventHandler onClick) : base(text, onClick)
		{
		}
	}
}
