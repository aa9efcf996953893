/*
 * Opens a property grid over one НастройкиProxy object per given server, with a title naming all
 * the servers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.RightClickMenus.Menus;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The proxy settings (address, port, account) of one or several servers in a property grid;
	/// each change goes to the servers at once.
	/// </summary>
	public class ProxyDialog : ДиалогBase
	{
		private readonly PropertyGrid grid;

		public ProxyDialog(Сервер[] серверы, ILogSystem logSystem, IДиалогManager диалогManager)
		{
			Size = new Size(260, 220);
			var заголовок = new Label
			{
				Location = new Point(4, 2),
				Size = new Size(230, 28),
				Text = "Proxy-сервер: " + string.Join(", ", серверы.Select(s => s.ToString())),
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
			};
			var закрыть = new Button { Location = new Point(238, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			закрыть.Click += (s, e) => Закрыть();
			grid = new PropertyGrid
			{
				Location = new Point(4, 32),
				Size = new Size(252, 184),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				ToolbarVisible = false,
				HelpVisible = true,
				PropertySort = PropertySort.NoSort,
			};
			// Several selected objects are edited together: the grid shows the properties they
			// share, and a value entered is set on every one of them.
			grid.SelectedObjects = серверы.Select(s => (object)new НастройкиProxy(s)).ToArray();
			Controls.AddRange(new Control[] { заголовок, закрыть, grid });
		}
	}
}
