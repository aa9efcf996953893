using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using commonUtils;
using MyMenu;
using vi;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент.UI.TreeOfViews
{
	/// <summary>
	/// The views of the logged-in profile: the tree of views read from the project, its favourites
	/// on the views toolbar (live views, the separator, archive views, the timer button), the views
	/// context menu, and the tree window of the toolbar's views-tree button.
	/// </summary>
	public static class TreeOfViewsLogic
	{
		/// <summary>
		/// Raised with the tree read from the profile before it is shown, so a caller may change it
		/// (the configurator puts a view into an empty tree).
		/// </summary>
		public static event Action<TreeNode<object>> DeserializeTree;

		private static XMLProject project;
		private static ViewsTree tree;
		private static FavoritesViews favorites;
		private static ViewsTreeMenuLogic menuLogic;
		private static ScrollableToolBox toolBox;
		private static ToolBarButton timerButton;
		private static ToolBarButton separator;
		private static Action onViewsChanged;
		private static TreeOfViewsPresenter presenter;
		private static TreeOfViewsUI treeUI;

		/// <summary>The command the views of the menu, toolbar and tree call.</summary>
		public static ViewCommands Commands { get; set; }

		public static ILogSystem LogSystem { get; set; }

				/// <summary>
		/// Builds the views of the profile just loaded.
		/// </summary>
		/// <param name="изменениеРазрешено">the tree may be edited (the local security policy lets the profile change)</param>
		public static void OnLogin(XMLProject project,
		                           ViewsTreeProject viewsTreeProject,
		                           bool вошлиАнонимно,
		                           bool изменениеРазрешено,
		                           ContextMenu contextMenu_Виды,
		                           ScrollableToolBox тулБарВидов,
		                           Action скорректироватьМенюРедактированиеИУдаление,
		                           Action кнопкаПереключенияВидовПоТаймеру_Обновить,
		                           ToolBarButton кнопкаПереключенияВидовПоТаймеру,
		                           МеханизмПереключенияВидовПоТаймеру механизмПереключенияВидовПоТаймеру,
		                           ToolBarButton разделительРеальныхИАрхивныхВидов)
		{
			if (TreeOfViewsLogic.project != null)
				TreeOfViewsLogic.project.BeforeSave -= Сохранить;
			TreeOfViewsLogic.project = project;
			project.BeforeSave += Сохранить;
			анонимно = вошлиАнонимно;
			if (toolBox != null)
				toolBox.КнопкаПереставлена -= КнопкаПереставлена;
			toolBox = тулБарВидов;
			toolBox.КнопкаПереставлена += КнопкаПереставлена;
			timerButton = кнопкаПереключенияВидовПоТаймеру;
			separator = разделительРеальныхИАрхивныхВидов;
			onViewsChanged = () =>
			{
				скорректироватьМенюРедактированиеИУдаление();
				кнопкаПереключенияВидовПоТаймеру_Обновить();
			};

			var treeRead = new TreeOfViewsSerializer(project, LogSystem, вошлиАнонимно).Deserialize();
			DeserializeTree?.Invoke(treeRead);
			tree = new ViewsTree(BuildTree(treeRead));

			favorites = new FavoritesViews(tree, LogSystem);
			favorites.Deserialize(project);
			favorites.AddItem += view => FillToolBox();
			favorites.RemoveItem += view => FillToolBox();
			favorites.RefreshItem += (oldView, newView) => FillToolBox();
			viewsTreeProject.Init(tree, favorites);

			menuLogic = new ViewsTreeMenuLogic(contextMenu_Виды, tree, null, ImageIndex, view => Commands?.Open(view), ColorOf, ImageIndex);

			treeUI = null;
			presenter = null;
			изменение = изменениеРазрешено;
			relogin = () => OnLogin(project, viewsTreeProject, вошлиАнонимно, изменениеРазрешено, contextMenu_Виды,
				тулБарВидов, скорректироватьМенюРедактированиеИУдаление, кнопкаПереключенияВидовПоТаймеру_Обновить,
				кнопкаПереключенияВидовПоТаймеру, механизмПереключенияВидовПоТаймеру, разделительРеальныхИАрхивныхВидов);

			FillToolBox();
			onViewsChanged();
		}

		private static bool изменение;
		private static bool анонимно;
		private static Action relogin;

		/// <summary>The tree and the favourites go into the profile when it is saved.</summary>
		private static void Сохранить(IXmlStorage storage)
		{
			// An anonymous login reads the archive views only; saving that would drop the others.
			if (tree == null || project == null || анонимно)
				return;
			new TreeOfViewsSerializer(project, LogSystem, false).Serialize(ВДанные(tree.Root));
			favorites.Serialize(project);
		}

		/// <summary>Folders as their titles, views as themselves (what the serializer keeps).</summary>
		private static TreeNode<object> ВДанные(TreeNode<ViewsTree.TreeObject> node)
		{
			object data = node.Data is ViewsTree.ViewObject view ? (object)view.View : (node.Data as ViewsTree.FolderObject)?.Title ?? string.Empty;
			var result = new TreeNode<object>(data);
			foreach (var child in node.Children)
				result.AddDirect(ВДанные(child));
			return result;
		}

		/// <summary>The views changed in the project: the toolbar and menus follow.</summary>
		public static void Refresh()
		{
			if (tree == null)
				return;
			FillToolBox();
			onViewsChanged?.Invoke();
		}

		/// <summary>A view dropped on the views toolbar becomes a favourite.</summary>
		public static void AddFavorite(ВидType view)
		{
			if (favorites != null && !favorites.Views.Contains(view))
				favorites.Add(view);
		}

		/// <summary>Shows or hides the tree of views at the side of the main form.</summary>
		public static void ShowTree(CommonControls.Dialogs.IДиалогManager dialogManager, bool show)
		{
			if (!show)
			{
				// the tree's own close: its continuation saves it
				диалогДерева?.Закрыть();
				return;
			}
			treeUI = new TreeOfViewsUI();
			treeUI.SetLocalSecurityPolitics(изменение);
			presenter = new TreeOfViewsPresenter(treeUI, null, ImageIndex, Commands, () => null, LogSystem, dialogManager);
			Сохранить(project); // the window reads the views from the profile: the views made or changed since it was read go there first
			presenter.Init(new TreeOfViewsSerializer(project, LogSystem, false), null);
			dialogManager.показатьДиалогСбоку(диалогДерева = new ДиалогДерева(treeUI), (d, m) =>
			{
				// The tree window edits its own copy; saved to the profile, it is read back here,
				// with the favourites added or moved meanwhile (saved first, as on exit).
				Сохранить(project);
				presenter.Save();
				relogin?.Invoke();
			});
		}

		/// <summary>Favourites on the toolbar: live views, then the separator and the archive ones, then the timer button.</summary>
		private static void FillToolBox()
		{
			var buttons = new System.Collections.Generic.List<ToolBarButton>();
			var views = favorites.Views;
			foreach (var view in views.Where(v => v.вРеальномВремени))
				buttons.Add(CreateButton(view));
			if (views.Any(v => !v.вРеальномВремени))
			{
				buttons.Add(separator);
				foreach (var view in views.Where(v => !v.вРеальномВремени))
					buttons.Add(CreateButton(view));
			}
			var index = Math.Min(Math.Max(favorites.ChangeViewOnTimerButtonIndex, 0), buttons.Count);
			buttons.Insert(index, timerButton);
			toolBox.Buttons.Clear();
			toolBox.Buttons.AddRange(buttons.ToArray()); // added, not inserted: Mono's toolbar lays out no button given to it by Insert
		}

		/// <summary>A button moved on the toolbar: the favourites take the buttons' order and the timer button's place.</summary>
		private static void КнопкаПереставлена(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			var buttons = toolBox.Buttons.Cast<ToolBarButton>().ToList();
			favorites.SetViewList(buttons.Select(b => b.Tag).OfType<ВидType>().ToList(), buttons.IndexOf(timerButton));
		}

		private static ToolBarButton CreateButton(ВидType view)
		{
			var button = new ToolBarButton((string)view.имя) { Tag = view, ImageIndex = ImageIndex(view) };
			return button;
		}

		/// <summary>The toolbar button of a view opens it.</summary>
		public static void OnButtonClick(ToolBarButton button)
		{
			if (button.Tag is ВидType view)
				Commands?.Open(view);
		}

		private static int ImageIndex(ВидType view) => view.вРеальномВремени ? 0 : 1;

		private static Color ColorOf(ВидType view) => view.вРеальномВремени ? SystemColors.ControlText : Color.DarkBlue;

		/// <summary>Folders (their titles) and views of the tree read from the profile.</summary>
		private static TreeNode<ViewsTree.TreeObject> BuildTree(TreeNode<object> node)
		{
			ViewsTree.TreeObject data;
			if (node.Data is ВидType view)
				data = new ViewsTree.ViewObject(view);
			else
				data = new ViewsTree.FolderObject(node.Data as string ?? string.Empty);
			var result = new TreeNode<ViewsTree.TreeObject>(data);
			foreach (var child in node.Children)
				result.AddDirect(BuildTree(child));
			return result;
		}
	
		/// <summary>The tree window shown now (the toolbar button hides it).</summary>
		private static ДиалогДерева диалогДерева;

		/// <summary>The tree window is on the form (the toolbar button shows or hides it).</summary>
		public static bool TreeShown => диалогДерева?.Parent != null;

		/// <summary>The tree window as a side dialog of the main form.</summary>
		private class ДиалогДерева : UserControl, CommonControls.Dialogs.IДиалог
		{
			private Action<CommonControls.Dialogs.IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение;
			private CommonControls.Dialogs.IДиалогManager manager;

			public ДиалогДерева(TreeOfViewsUI ui)
			{
				ui.Dock = DockStyle.Fill;
				Controls.Add(ui);
			}

			public bool Закрыть()
			{
				Parent?.Controls.Remove(this);
				var p = продолжение;
				продолжение = null;
				p?.Invoke(this, manager);
				return true;
			}

			public void ShowDialog(Control parent, CommonControls.Dialogs.IДиалогManager dialogManager, Action<CommonControls.Dialogs.IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение)
			{
				this.продолжение = продолжение;
				manager = dialogManager;
				parent.Controls.Add(this);
				BringToFront();
			}
		}
	}
}
