/*
 * Mirrors the views tree into a context menu. The constructor clears the menu, builds one item per
 * node by walking the tree, and then keeps the menu in sync by handling the root's add, remove,
 * insert, move and data-change events. Each node's menu item is stored on its data object, which
 * is how later events find the item to update or remove. Clicking an item tagged with a view opens
 * that view through the supplied callback, and SetViewChecked ticks a given view's item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using commonUtils;
using TALVORIA.Windows.Forms;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public class ViewsTreeMenuLogic
    {
        /// <summary>
        /// Image-list index used for every folder item.
        /// </summary>
        private const int FolderImageIndex = 19;

        private readonly ContextMenu menu;
        private readonly ViewsTree tree;
        private readonly ImageList imageList;
        private readonly Func<ВидType, int> getImageIndex;
        private readonly Action<ВидType> openView;
        private Func<ВидType, Color> choiseColorForView;
        private Func<ВидType, int> choiseImageIndexForView;

        public ViewsTreeMenuLogic(ContextMenu menu, ViewsTree tree, ImageList imageList, Func<ВидType, int> getImageIndex, Action<ВидType> openView, Func<ВидType, Color> choiseColorForView, Func<ВидType, int> choiseImageIndexForView)
        {
            this.menu = menu;
            this.tree = tree;
            this.imageList = imageList;
            this.getImageIndex = getImageIndex;
            this.openView = openView;
            this.choiseColorForView = choiseColorForView;
            this.choiseImageIndexForView = choiseImageIndexForView;
            menu.MenuItems.Clear();
            // FillMenu returns each new item's sub-item collection, which serves as the parent
            // collection for that node's children, so menu items nest the same way tree nodes do.
            tree.Root.WalkthroughChildren<Menu.MenuItemCollection>(FillMenu, menu.MenuItems);
            tree.Root.NodeAdded += OnNodeAdded;
            tree.Root.NodeRemoved += OnNodeRemoved;
            tree.Root.NodeInserted += OnNodeInserted;
            tree.Root.NodeMoved += OnNodeMoved;
            tree.Root.DataChanged += OnDataChanged;
        }

        private Menu.MenuItemCollection GetParentItems(TreeNode<ViewsTree.TreeObject> treeNode)
        {
            // If the parent has no menu item, as with the root, the node's item goes directly into
            // the context menu.
            return treeNode.Parent.Data.MenuItem != null ? treeNode.Parent.Data.MenuItem.MenuItems : menu.MenuItems;
        }

        private void OnDataChanged(TreeNode<ViewsTree.TreeObject> treeNode, ViewsTree.TreeObject oldData, ViewsTree.TreeObject newData)
        {
            // Updates the existing item in place from the node's current data. This requires the
            // new data object to carry the old MenuItem, which ViewsTreeProject copies across when
            // it replaces data.
            this.UpdateItem(treeNode.Data, treeNode.Data.MenuItem);
        }

        private void OnNodeMoved(TreeNode<ViewsTree.TreeObject> movedNode, TreeNode<ViewsTree.TreeObject> oldParent, TreeNode<ViewsTree.TreeObject> newParent, int newIndex)
        {
            // The same menu item is reused: it is removed, then re-inserted at newIndex.
            this.OnNodeRemoved(movedNode);
            this.OnNodeInserted(movedNode, newIndex);
        }

        private void OnNodeInserted(TreeNode<ViewsTree.TreeObject> treeNode, int index)
        {
            var parentItems = GetParentItems(treeNode);
            parentItems.Add(index, treeNode.Data.MenuItem);
        }

        private void OnNodeRemoved(TreeNode<ViewsTree.TreeObject> treeNode)
        {
            var parentItems = GetParentItems(treeNode);
            parentItems.Remove(treeNode.Data.MenuItem);
        }

        private void OnNodeAdded(TreeNode<ViewsTree.TreeObject> treeNode)
        {

            var parentItems = GetParentItems(treeNode);
            // Creates the node's own item first, then builds items for the node's existing
            // descendants beneath it.
            FillMenu(treeNode, parentItems);
            treeNode.WalkthroughChildren<Menu.MenuItemCollection>(FillMenu, treeNode.Data.MenuItem.MenuItems);
        }

        private Menu.MenuItemCollection FillMenu(TreeNode<ViewsTree.TreeObject> node, Menu.MenuItemCollection parentItems)
        {
            var treeObject = node.Data;
            var item = new MenuItemEx(imageList);
            UpdateItem(treeObject, item);
            item.Click += OnClick;
            // With no parent collection, the item is built and its click handler attached, but it
            // is not stored on the node or added anywhere. Returning null stops further nesting.
            if (parentItems == null) return null;
            var viewObject = treeObject as ViewsTree.ViewObject;
            if (viewObject != null)
                item.Tag = viewObject.View;
            node.Data.MenuItem = item;
            parentItems.Add(item);
            return item.MenuItems;
        }

        private bool UpdateItem(ViewsTree.TreeObject treeObject, MenuItemEx item)
        {
            var folderObject = treeObject as ViewsTree.FolderObject;
            if (folderObject != null)
            {
                item.Text = folderObject.Title;
                item.ImageIndex = FolderImageIndex;
                return true;
            }

            var viewObject = treeObject as ViewsTree.ViewObject;
            if (viewObject != null)
            {
                item.Text = viewObject.View.имя;
                item.ImageIndex = getImageIndex(viewObject.View);
                item.Symbol = viewObject.View.Символ;
                item.SymbolColor = choiseColorForView(viewObject.View);
                // ImageIndex is set twice; the value from choiseImageIndexForView replaces the one
                // from getImageIndex.
                item.ImageIndex = choiseImageIndexForView(viewObject.View);
                item.Tag = viewObject.View;
                return true;
            }

            // Any other TreeObject type returns false and leaves the item unchanged.
            return false;
        }

        private void OnClick(object sender, EventArgs e)
        {
            var item = sender as MenuItemEx;
            // Folder items carry no view in Tag, so clicking them does nothing.
            var view = item.Tag as ВидType;
            if (view != null)
                openView(view);
        }

        public void SetViewChecked(ВидType current, bool itemChecked)
        {
            // Finds the view by reference, and only the first match is checked or unchecked.
            var item = tree.Root.AsEnumerable<ViewsTree.ViewObject>().FirstOrDefault(view => view.View == current);
            if (item != null)
                item.MenuItem.Checked = itemChecked;
        }
    }
}
