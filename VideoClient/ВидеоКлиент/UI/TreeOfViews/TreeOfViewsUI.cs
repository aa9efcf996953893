/*
 * Shows folders and views as nodes of a multi-select tree and turns user actions on them (create,
 * edit, remove, rename, drag, select) into events, leaving the real data changes to subscribers.
 * Nodes built by CreateUIforFolder and CreateUIforView share one node context menu, while the
 * designer's strip menu on the tree raises NewFolder and NewView with a null node. Drags are
 * treated as moves only between nodes of this same tree and are reported through DragAndDrop.
 * SetLocalSecurityPolitics switches both menus and dropping on or off together.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using prinoVia;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public partial class TreeOfViewsUI : UserControl
    {
        /// <summary>
        /// In CollapseMode, SetSelection collapses the whole tree before revealing the chosen node,
        /// so only its path stays expanded.
        /// </summary>
        public enum TreeViewBehavior
        {
            Normal, CollapseMode,
        }

        public event Action<TreeNode> NewFolder;
        public event Action<TreeNode> NewView;
        public event Action<TreeNode> RemoveItem;
        public event Action<TreeNode> EditItem;
        public event Action<NodeLabelEditEventArgs> TitleChanged;
        public event Action<TreeNode, TreeNode> DragAndDrop;
        public event Action<TreeNode> SelectionChanged;

        public TreeViewBehavior BehaviorMode { get; set; }
        public ImageList ImageList { set { treeView.ImageList = value; } }

        /// <summary>
        /// Used for both the normal and selected image of every folder node, so the list given
        /// through ImageList needs an image at this index.
        /// </summary>
        public const int FolderImageIndex = 19;

        /// <summary>
        /// One instance is attached to every node created here, so enabling or disabling its items
        /// affects all nodes at once.
        /// </summary>
        private readonly ContextMenu treeNodeMenu;

        public TreeOfViewsUI()
        {
            InitializeComponent();

            treeView.TabStop = false;
            // WinForms drag and drop needs a single-threaded apartment, and setting AllowDrop to
            // true on an MTA thread throws, so dropping stays off there.
            treeView.AllowDrop = Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA;

            treeView.DragEnter += TreeViewOnDragEnter;
            treeView.DragDrop += TreeViewOnDragDrop;
            treeView.AfterSelect += TreeViewOnAfterSelect;
            treeView.AfterLabelEdit += TreeViewOnAfterLabelEdit;

            // Each handler acts on treeView.SelectedNode rather than receiving a node from the
            // menu.
            treeNodeMenu = new ContextMenu(
                new[]
                {
                    new MenuItem("Создать папку", NewFolderOnClick),
                    new MenuItem("Создать вид", NewViewOnClick),
                    new MenuItem("Редактировать", EditTreeNodeOnClick),
                    new MenuItem("Удалить", RemoveTreeNodeOnClick),
                });
        }

        private void TreeViewOnAfterLabelEdit(object sender, NodeLabelEditEventArgs args)
        {
            if (TitleChanged != null)
                TitleChanged(args);
        }

        private void NewViewOnClick(object sender, EventArgs e)
        {
            // Unlike remove and edit, this still raises the event when nothing is selected,
            // passing null.
            if (NewView != null) NewView(treeView.SelectedNode);
        }

        private void TreeViewOnAfterSelect(object sender, TreeViewEventArgs args)
        {
            if (SelectionChanged != null)
                SelectionChanged(args.Node);
        }

        private void RemoveTreeNodeOnClick(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null)
                return;
            if (RemoveItem != null)
                RemoveItem(treeView.SelectedNode);
        }

        private void EditTreeNodeOnClick(object sender, EventArgs e)
        {
            if (treeView.SelectedNode == null)
                return;
            if (EditItem != null)
                EditItem(treeView.SelectedNode);
        }

        public void AddNode(TreeNode node)
        {
            treeView.Nodes.Add(node);
        }

        public void InsertNode(int index, TreeNode node)
        {
            treeView.Nodes.Insert(index, node);
        }

        private void NewFolderOnClick(object sender, EventArgs e)
        {
            if (NewFolder != null) NewFolder(treeView.SelectedNode);
        }

        private void создатьПапкуToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raised from the tree-wide strip menu, so subscribers get null instead of the
            // selected node.
            if (NewFolder != null) NewFolder(null);
        }

        public TreeNode CreateUIforFolder(string folder)
        {
            var newNode = new TreeNode { ContextMenu = treeNodeMenu, ImageIndex = FolderImageIndex, SelectedImageIndex = FolderImageIndex };
            UpdateUI(newNode, folder);
            return newNode;
        }

        public TreeNode CreateUIforView(ВидType view, Func<ВидType, int> getImageIndex)
        {
            var newNode = new TreeNode { ContextMenu = treeNodeMenu };
            UpdateUI(newNode, view, getImageIndex);
            return newNode;
        }

        public void UpdateUI(TreeNode treeNode, string folder)
        {
            treeNode.Text = folder;
        }

        /// <summary>
        /// The node text comes from view.ToString(), and getImageIndex picks one icon used for both
        /// the normal and selected state.
        /// </summary>
        public void UpdateUI(TreeNode treeNode, ВидType view, Func<ВидType, int> getImageIndex)
        {
            treeNode.Text = view.ToString();
            int index = getImageIndex(view);
            treeNode.ImageIndex = index;
            treeNode.SelectedImageIndex = index;
        }

        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // While dropping is disabled, dragging cannot start either, so turning policy off
            // blocks moves from both ends.
            if (treeView.AllowDrop)
            // Set the drag node and initiate the DragDrop 
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void TreeViewOnDragEnter(object sender, DragEventArgs args)
        {
            // Nodes from this tree get a Move effect; any other data is left to the control's own
            // DragEnter handling.
            var draggedNode = (TreeNode)args.Data.GetData(typeof (TreeNode));
            if (draggedNode != null && draggedNode.TreeView == treeView)
                args.Effect = DragDropEffects.Move;
            else
                OnDragEnter(args);
        }

        private void TreeViewOnDragDrop(object sender, DragEventArgs args)
        {
            var node = (TreeNode)args.Data.GetData(typeof(TreeNode));
            if (node != null && node.TreeView == treeView)
            {
                // Drop coordinates arrive in screen space; converting them finds the node under
                // the cursor, which is null over empty space and is then passed on as null.
                var client = treeView.PointToClient(new System.Drawing.Point(args.X, args.Y));
                TreeNode hoverTreeNode = treeView.GetNodeAt(client.X, client.Y);

                // не то место
                if (node == hoverTreeNode)
                    return; 
                // Dropping a node onto itself is ignored above; any other target, including null,
                // goes to subscribers, who decide the new place.
                if(DragAndDrop!=null)
                    DragAndDrop(node, hoverTreeNode);
            }
            else
            {
                OnDragDrop(args);
            }
        }

        /// <summary>
        /// Adds at top level only, the same as InsertNode.
        /// </summary>
        public void Insert(TreeNode node, int newIndex)
        {
            treeView.Nodes.Insert(newIndex, node);
        }

        private void создатьВидToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (NewView != null) NewView(null);
        }

        public void SetSelection(TreeNode treeNode)
        {
            // The handler is detached so that choosing a node from code does not raise
            // SelectionChanged, and reattached after the selection is set.
            treeView.AfterSelect -= TreeViewOnAfterSelect;

            if (BehaviorMode == TreeViewBehavior.CollapseMode)
                treeView.CollapseAll();

            // EnsureVisible expands the parents and scrolls, so the node shows even right after
            // CollapseAll.
            if (treeNode != null)
                treeNode.EnsureVisible();

            treeView.SelectedNode = treeNode;
            treeView.AfterSelect += TreeViewOnAfterSelect;
        }

        public void Clear()
        {
            treeView.Nodes.Clear();
        }

        public void SetLocalSecurityPolitics(bool enabled)
        {
            // With enabled false, every item of both menus is disabled, and clearing AllowDrop
            // also stops treeView_ItemDrag from starting drags.
            foreach (MenuItem item in treeNodeMenu.MenuItems)
            {
                item.Enabled = enabled;
            }

            foreach (ToolStripItem item in contextMenuStrip.Items)
            {
                item.Enabled = enabled;
            }

            treeView.AllowDrop = enabled;
        }
    }
}
