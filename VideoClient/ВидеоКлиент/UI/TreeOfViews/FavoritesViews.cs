/*
 * Keeps the user's list of favorite views, taken from a ViewsTree, in step with that tree. When
 * tree nodes are removed, the views under them leave the list, and when a node's data is replaced,
 * the old view is swapped for the new one in place. Add, Remove and the tree handlers raise events
 * so listeners can mirror the list. The list is saved as view names in the project's FavoriteViews
 * block, together with a timer button index from the project settings. Deserialize or SetViewList
 * must run before the list is used, because it starts out null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using commonUtils;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public class FavoritesViews
    {
        private readonly ViewsTree viewsTree;
        private readonly ILogSystem logSystem;
        private List<ВидType> views;

        public event Action<ВидType> AddItem;
        public event Action<ВидType> RemoveItem;
        public event Action<ВидType, ВидType> RefreshItem;

        public ReadOnlyCollection<ВидType> Views
        {
            // Returns a read-only wrapper over the live list, so later changes show through it.
            get { return views.AsReadOnly(); }
        }

        public int ChangeViewOnTimerButtonIndex { get; set; }


        public FavoritesViews(ViewsTree viewsTree, ILogSystem logSystem)
        {
            this.viewsTree = viewsTree;
            this.logSystem = logSystem;

            viewsTree.Root.NodeRemoved += ViewsTreeOnNodeRemoved;
            viewsTree.Root.DataChanged += OnDataChanged;
        }


        private void OnDataChanged(TreeNode<ViewsTree.TreeObject> treeNode, ViewsTree.TreeObject oldData, ViewsTree.TreeObject newData)
        {
            var oldViewObject = oldData as ViewsTree.ViewObject;
            var newViewObject = newData as ViewsTree.ViewObject;

            if (newViewObject == null || oldViewObject == null)
                return;

            ВидType oldView = oldViewObject.View;
            ВидType newView = newViewObject.View;

            int oldViewIndex = views.IndexOf(oldView);
            // IndexOf gives -1 when the old view is not a favorite, and the range check then skips
            // the swap; RefreshItem is still raised either way.
            if (commonUtils.Utils.InRange(oldViewIndex, views))
                views[oldViewIndex] = newView;

            if (RefreshItem != null)
                RefreshItem(oldView, newView);
        }

        private void ViewsTreeOnNodeRemoved(TreeNode<ViewsTree.TreeObject> treeNode)
        {
            treeNode.WalkthroughChildren((node, parent) => TryRemove(node, parent));
            TryRemove(treeNode, null);
        }

        private void TryRemove(TreeNode<ViewsTree.TreeObject> treeNode, TreeNode<ViewsTree.TreeObject> parent)
        {
            var folder = treeNode.Data as ViewsTree.FolderObject;
            if (folder != null)
            {
                treeNode.WalkthroughChildren((node, nodeParent) => TryRemove(node, nodeParent));
                return;
            }
            var view = treeNode.Data as ViewsTree.ViewObject;
            // The Contains check keeps a view that is reached more than once during the walk from
            // being removed and announced twice.
            if (view != null && views.Contains(view.View))
                Remove(view.View);
        }

        public void Deserialize(XMLProject project)
        {
            var deserializer = new XmlDeserializeHelper(project.GetNode(@"FavoriteViews"));
            ICollection<string> savedViews = deserializer.deserializeCollection<string>(@"list", LogHandler);
            IEnumerable<ВидType> allViews = viewsTree.Root.AsEnumerable<ViewsTree.ViewObject>().Select(view => view.View);
            // Each saved name is matched to the first view in the tree with that name; names with
            // no such view are dropped, and the saved order is kept.
            views = savedViews.Select(viewName => allViews.FirstOrDefault(view => (string) view.имя == viewName))
                .Where(view => view != null)
                .ToList();
            // All views become favorites only when the list element is missing altogether; a list
            // that is present but empty, or has no matching names, leaves no favorites.
            if (!views.Any() && !deserializer.Exist(@"list"))
                views = allViews.ToList();
            ChangeViewOnTimerButtonIndex = project.Settings.ChangeViewOnTimerButtonIndex;
        }

        public void Serialize(XMLProject project)
        {
            var viewsNames = views.Select(view => view.имя).ToList();
            XmlNode favoriteViews = project.GetNode(@"FavoriteViews");
            favoriteViews.RemoveAll();
            var serializer = new XmlSerializeHelper(favoriteViews, project.Document);
            serializer.serializeCollection(@"list", viewsNames, LogHandler);
            project.Settings.ChangeViewOnTimerButtonIndex = ChangeViewOnTimerButtonIndex;
        }

        private void LogHandler(string attributeName, Exception ex)
        {
            string message = @"Ошибка чтения/записи аттрибута """ + attributeName + @""" в блоке дерева видов: " + ex;
            logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.ОшибкаВСистеме));
        }

        public void SetViewList(List<ВидType> viewsList, int changeViewOnTimerButtonIndex)
        {
            // The given list is kept as it is, not copied, so later changes by the caller affect
            // the favorites.
            views = viewsList;
            ChangeViewOnTimerButtonIndex = changeViewOnTimerButtonIndex;
        }

        public void Remove(ВидType view)
        {
            views.Remove(view);

            if (RemoveItem != null)
                RemoveItem(view);
        }

        public void Add(ВидType view)
        {
            views.Add(view);

            if (AddItem != null)
                AddItem(view);
        }
    }
}
