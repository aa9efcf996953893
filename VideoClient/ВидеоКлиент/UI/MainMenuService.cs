/*
 * Adds nested items to a WinForms main menu from a backslash-separated path, reusing an item at
 * each level if its caption already matches.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Domination.Utils;

namespace ВидеоКлиент.UI
{
	public class MainMenuService : IMainMenu
	{
		private readonly MainMenu mainMenu;

		public MainMenuService(MainMenu mainMenu)
		{
			this.mainMenu = mainMenu;
		}

		public MenuItem Add(string path)
		{
			var tokenizer = new StringTokenizer(path);

			var parentsItems = mainMenu.MenuItems;
			MenuItem menu = null;
			while (true)
			{
				var caption = tokenizer.GetTokenOrReminder('\\');
				// The walk stops at the first empty caption and returns the last item reached, or
				// null if no item was reached.
				if (string.IsNullOrEmpty(caption))
					break;
				menu = FindOrCreateNew(parentsItems, caption);
				parentsItems = menu.MenuItems;
			}

			return menu;
		}

		private MenuItem FindOrCreateNew(Menu.MenuItemCollection parentsItems, string caption)
		{
			var item = parentsItems.Cast<MenuItem>().FirstOrDefault(item1 => item1.Text == caption);
			if (item != null) return item;

			item = new MenuItem(caption);
			// A new item goes before the first bar break or "-" separator, or at the end if there
			// is none.
			var after = parentsItems.Cast<MenuItem>().FirstOrDefault(item1 => item1.BarBreak || item1.Text == "-");
			parentsItems.Add(after?.Index ?? parentsItems.Count, item);
			return item;
		}
	}
}
