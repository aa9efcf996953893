/*
 * A ToolBar acting as a command bar: each command gets a toolbar button, a menu item and an image
 * slot, and both controls point through their Tag to one CommandUI. Clicking either control runs
 * the same action, which receives that CommandUI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.UI
{
	public class CommandsToolbar : ToolBar, ICommandBar
	{
		#region Nested type: CommandUI

		private class CommandUI : ICommandUI
		{
			public readonly ToolBarButton Button;
			public readonly MenuItem MenuItem;
			private readonly Action<ICommandUI> action;

			public string Text { get { return MenuItem.Text; } set { MenuItem.Text = value;  } }
			/// <summary>
			/// Enabled and Visible write to both controls but read only the button, while Text
			/// reads and writes only the menu item.
			/// </summary>
			public bool Enabled { get { return Button.Enabled; } set { Button.Enabled = MenuItem.Enabled = value; } }
			public bool Visible { get { return Button.Visible; } set { Button.Visible = MenuItem.Visible = value; } }
			public object Tag { get; private set; }

			public CommandUI(ToolBarButton button, MenuItem menuItem, object tag, Action<ICommandUI> action)
			{
				Button = button;
				MenuItem = menuItem;
				Tag = tag;
				this.action = action;
			}

			public void DoAction()
			{
				action.Invoke(this);
			}
		}

		#endregion

		public CommandsToolbar()
		{
			ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
		}

		public ICommandUI AddCommand(string text, Image icon, string toolTip, object tag, Action<ICommandUI> action)
		{
			var button = new ToolBarButton
							 {
								 ToolTipText = toolTip ?? text,
							 };
			var menuItem = new MenuItem(text);
			var command = new CommandUI(button, menuItem, tag, action);
			button.Tag = command;
			menuItem.Tag = command;
			menuItem.Click += (sender, args) => ((CommandUI)((MenuItem)sender).Tag).DoAction();

			// The button's image index is the list count taken before the Add, which is the slot
			// the icon is about to fill.
			button.ImageIndex = ImageList.Images.Count;
			ImageList.Images.Add(icon, Color.FromArgb(255, 255, 255, 255));
			Buttons.Add(button);
			// The menu item is added only if a ContextMenu is already set at this point.
			ContextMenu?.MenuItems.Add(menuItem);
			return command;
		}

		public void RemoveCommand(ICommandUI command)
		{
			var commandUi = command as CommandUI;
			// Only commands created by this toolbar's AddCommand are accepted.
			if (commandUi == null)
				throw new ArgumentException("Parameter command is invalid.");
			Buttons.Remove(commandUi.Button);
			ContextMenu?.MenuItems.Remove(commandUi.MenuItem);
		}

		protected override void OnButtonClick(ToolBarButtonClickEventArgs e)
		{
			base.OnButtonClick(e);

			((CommandUI)e.Button.Tag).DoAction();
		}
	}
}
