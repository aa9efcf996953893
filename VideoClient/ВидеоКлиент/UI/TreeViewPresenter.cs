/*
 * Shows a WinForms tree of folders and objects that mirrors a saved UIObjectsTree model, which
 * Init loads through the serializer. Deletes, renames, new folders and drag-drop moves change both
 * the nodes and the model, and most of these paths write the model back through SaveTree. Init
 * must run before any other member because it sets the UI, the model and the callbacks and hooks
 * the tree events; ShowFolders then builds the folder nodes. Objects are placed later by
 * добавитьОбъектВДерево, and only if the model already holds a position for their marker.
 * IPresenter calls made off the GUI thread are re-posted to it with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using MyMenu;
using vi;

namespace ВидеоКлиент.UI
{
    /// <summary>
    /// ISynchronizeInvoke идентификует объект ответственный за запуск кода в GUI потоке (в этом потоке было создано окно дерева)
    /// </summary>
    public class TreeViewPresenter : IPresenter
    {
        /// <summary>
        /// Raised only for drops whose sender is a Cells.TVideoPanel; the tree does not handle
        /// those drops itself.
        /// </summary>
        public event Action<DragEventArgs> DragDrop;

        private readonly ISynchronizeInvoke synchronizeInvoke;
        /// <summary>
        /// Holds at most one object: AfterSelect clears it, then adds the selected object unless
        /// the node is a folder. ИзменениеСвойствОбъекта refreshes only the objects found in it.
        /// </summary>
        private readonly List<IОбъектВДереве> selectedObjects = new List<IОбъектВДереве>();

        private TreeViewPresenterUI ui;
        private Action<IОбъектВДереве> refreshObject;
        /// <summary>
        /// Decides whether decorators and node properties come from ОбъектВПлеере or from
        /// ОбъектВРеале.
        /// </summary>
        private Func<bool> включенАрхивныйВид;

        private DecoratorsDrawHelper decoratorsDrawHelper;
        private UIObjectsTree objectsTree;
        private ContextMenu treeNodeMenu;
        private ISerializer<UIObjectsTree> serializer;

        public TreeViewPresenter(ISynchronizeInvoke synchronizeInvoke)
        {
            // Checked here because the IPresenter callbacks read InvokeRequired on this field
            // without a null check.
            if (synchronizeInvoke == null)
                throw new ArgumentNullException(nameof(synchronizeInvoke));

            this.synchronizeInvoke = synchronizeInvoke;
        }

        public void Init(
            ISerializer<UIObjectsTree> serializer,
            TreeViewPresenterUI ui,
            ImageList imageList,
            Func<bool> включенАрхивныйВид,
            Action<IОбъектВДереве> refreshObject)
        {
            this.serializer = serializer;
            this.ui = ui;
            this.включенАрхивныйВид = включенАрхивныйВид;
            this.refreshObject = refreshObject;

            // The model must be loaded before ShowFolders runs at the end of Init.
            this.objectsTree = serializer.Deserialize();

            this.decoratorsDrawHelper = new DecoratorsDrawHelper(imageList, ui.treeView.ItemHeight);

            this.ui.treeView.ImageList = imageList;

            // подписываемся на отрисовку декораторов
            this.ui.treeView.DecorateNode += this.TreeViewOnDecorateNode;

            this.ui.treeView.BeforeLabelEdit += this.TreeViewOnBeforeLabelEdit;
            this.ui.treeView.AfterLabelEdit += this.TreeViewOnAfterLabelEdit;
            this.ui.treeView.AfterSelect += this.TreeViewOnAfterSelect;
            this.ui.treeView.ItemDrag += this.TreeViewOnItemDrag;

            this.ui.NewFolder += this.UIOnNewFolder;

            this.ui.treeView.DragEnter += this.TreeViewOnDragEnter;
            this.ui.treeView.DragDrop += this.TreeViewOnDragDrop;

            // All object and folder nodes share this one menu. Its handler acts on the tree's
            // selected node, not on the node that was right-clicked.
            this.treeNodeMenu = new ContextMenu(new[] {
                new MenuItem("Удалить", this.RemoveTreeNodeOnClick)
            });

            // Only folders are built here; object nodes come later from добавитьОбъектВДерево.
            this.ShowFolders();
        }

        public void SelectObjects(IEnumerable<IОбъектВДереве> objects)
        {
            // FindNode searches depth-first. Objects with no node give null, and LastOrDefault
            // picks the last node that was found; if none is found, the selection is set to null.
            var nodes = objects.Select(obj => this.FindNode(obj, ui.treeView.Nodes));
            this.ui.treeView.SelectedNode = nodes.LastOrDefault(node => node != null);
        }

        private void ShowFolders()
        {
            // FindOrCreateBranch reuses existing folder nodes along each path, so paths that share
            // a prefix share nodes.
            this.objectsTree.WalkthroughFolders(path => this.FindOrCreateBranch(path));
        }

        private void RemoveTreeNodeOnClick(object sender, EventArgs eventArgs)
        {
            var node = ui.treeView.SelectedNode;
            if (node == null) return;

            var tag = (TagInfo)node.Tag;

            if (tag.IsFolder)
            {
                // удаляем папку и все её содержимое
                var position = GetPosition(node);
                this.objectsTree.RemoveFolder(position);
            }
            else // удаляем отдельный объект
            {
                // An object without a marker is removed only from the view; the model is not
                // changed.
                var obj = tag.Obj as IОбъектСМаркером;

                if (obj != null)
                    objectsTree.Remove(obj.Маркер);
            }

            node.Remove();
            this.SaveTree();
        }


        private void TreeViewOnItemDrag(object sender, ItemDragEventArgs args)
        {
            var node = (TreeNode)args.Item;
            var objTag = (TagInfo)node.Tag;

            // The TagInfo travels as UserData, so the drop handler can tell folder drags from
            // object drags and move the same node.
            this.ui.DoDragDrop(new DragNDropData(objTag.Obj, this.ui) { UserData = objTag }, DragDropEffects.Move);
        }

        private void SaveTree()
        {
            this.serializer.Serialize(this.objectsTree);
        }

        private void TreeViewOnBeforeLabelEdit(object sender, NodeLabelEditEventArgs nodeLabelEditEventArgs)
        {
            // Only folders can be renamed; object labels always come from the object's ToString.
            if (!((TagInfo)nodeLabelEditEventArgs.Node.Tag).IsFolder)
                nodeLabelEditEventArgs.CancelEdit = true;
        }


        private void TreeViewOnAfterSelect(object sender, TreeViewEventArgs treeViewEventArgs)
        {
            var node = treeViewEventArgs.Node;

            if (node == null) return;

            var tag = (TagInfo)node.Tag;

            // Cleared before the folder check, so selecting a folder leaves the selection empty
            // and triggers no refresh.
            this.selectedObjects.Clear();

            if (tag.IsFolder) return;

            this.selectedObjects.Add(tag.Obj);
            this.refreshObject(tag.Obj);
        }

        private void TreeViewOnAfterLabelEdit(object sender, NodeLabelEditEventArgs nodeLabelEditEventArgs)
        {
            // WinForms passes a null Label when the edit is cancelled, so nothing is renamed or
            // saved.
            if (nodeLabelEditEventArgs.Label == null)
                return;

            var position = GetPosition(nodeLabelEditEventArgs.Node);

            objectsTree.RenameFolder(position, nodeLabelEditEventArgs.Label);

            this.SaveTree();
        }

        /// <summary>
        /// Collects the texts of the node's ancestors from the root down, without the node's own
        /// text, plus the node's index among its siblings. Example: a node at index 2 under folder
        /// B, which sits under root-level A, gives Parents [A, B] and Index 2. A root-level node
        /// gives empty Parents.
        /// </summary>
        private static ObjectPosition GetPosition(TreeNode node)
        {
            var parents = new List<string>();
            int index = node.Index;

            while (node != null)
            {
                var parent = node.Parent;
                if (parent != null)
                {
                    parents.Insert(0, parent.Text);
                    node = parent;
                }
                else
                {
                    // это root node - возвращаем результат
                    return new ObjectPosition { Parents = parents, Index = index };
                }
            }
            return null;
        }

        private void UIOnNewFolder()
        {
            // New folders are always appended at root level with a placeholder name. They go into
            // the model right away, but saving waits for AfterLabelEdit, which skips the save if
            // the user cancels the edit.
            var node = this.NewFolderNode("Имя папки");
            this.ui.treeView.Nodes.Add(node);
            this.ui.treeView.SelectedNode = node;

            var position = GetPosition(node);

            this.objectsTree.InsertFolder(position, node.Text);

            node.BeginEdit();
        }

        private void TreeViewOnDragDrop(object sender, DragEventArgs dragEventArgs)
        {
            // Only DragNDropData payloads are handled; any other data is ignored.
            var dnd = (DragNDropData)dragEventArgs.Data.GetData(typeof(DragNDropData));

            if (dnd == null) return;

            if (dnd.sender is Cells.TVideoPanel)
            {
                this.DragDrop(dragEventArgs);
                return;
            }

            // Drop coordinates are in screen space and must be converted before hit-testing.
            Point p = ui.treeView.PointToClient(new Point(dragEventArgs.X, dragEventArgs.Y));
            var selectedNode = ui.treeView.GetNodeAt(p.X, p.Y);

            if (selectedNode != null)
            {
                var tagInfo = (TagInfo)selectedNode.Tag;

                // Ignores a folder dropped onto itself, or an object dropped onto its own node.
                if (tagInfo.IsFolder ? dnd.UserData == tagInfo : tagInfo.Obj == dnd.obj)
                    return;
            }

            TreeNode parentNode = selectedNode; // Node на который произошло перетаскивание
            // Climbs to the nearest folder, so dropping onto an object node targets the folder
            // that holds it.
            while (parentNode != null && !((TagInfo)parentNode.Tag).IsFolder)
                parentNode = parentNode.Parent;


            // When nothing under the cursor has a folder ancestor, the target falls back to the
            // deepest last folder. If the tree has no folders, parentNode stays null and object
            // drops are ignored.
            if (parentNode == null)
                parentNode = this.FindLastFolderTreeNode(this.ui.treeView.Nodes);

            var obj = dnd.obj as IОбъектВДереве;
            var tag = dnd.UserData as TagInfo;

            // Folder drags carry a null obj (their TagInfo has no Obj), so they reach the second
            // branch through UserData.
            if (obj != null && parentNode != null)
            {
                DragDropObject(obj, selectedNode, parentNode);
                this.SaveTree();
            }
            else if (tag != null && tag.IsFolder)
            {
                DragDropFolder(tag, parentNode);
                this.SaveTree();
            }
        }

        private void DragDropFolder(TagInfo tagInfo, TreeNode parentNode)
        {
            // Both positions are taken before the node moves.
            var oldPosition = GetPosition(tagInfo.Node);
            var newPosition = GetPosition(parentNode);

            // GetPosition returns the parent's own ancestors, so the parent's text is appended to
            // make the path of the moved folder. Index 0 matches the insertion at the front below.
            newPosition.Parents.Add(parentNode.Text);
            newPosition.Index = 0;

            tagInfo.Node.Remove();
            parentNode.Nodes.Insert(0, tagInfo.Node);

            // удаляем старую позицию
            this.objectsTree.RemoveFolder(oldPosition);
            // добавляем новую
            this.objectsTree.InsertFolder(newPosition, tagInfo.Node.Text);
        }

        private void DragDropObject(IОбъектВДереве obj, TreeNode selectedNode, TreeNode parentNode)
        {
            var objWithMarker = obj as IОбъектСМаркером;
            if (objWithMarker == null)
                return;

            var marker = objWithMarker.Маркер;

            // An object that is already placed is taken out of the model and its old node is
            // removed, so it appears only once.
            if (objectsTree.FindPosition(marker) != null)
            {
                // удаляем старое объект из objectsTree
                objectsTree.Remove(marker);

                // узнаем старые позиции этого объекта
                var node = FindNode(obj, ui.treeView.Nodes);
                if (node != null)
                    node.Remove();
            }

            // создаём новую ноду
            var newNode = NewObjectNode(obj);
            // Registers the new node so later property updates, removals and EnsureVisible can
            // find it.
            obj.управлениеОтображением?.SetUIObject(this, newNode);

            // место вставки ноды
            if (selectedNode != null && !((TagInfo)selectedNode.Tag).IsFolder)
            {
                var selectedIndex = selectedNode.Index;
                parentNode.Nodes.Insert(selectedIndex, newNode);
            }
            else
                parentNode.Nodes.Add(newNode);

            newNode.EnsureVisible();

            // добавляем объект в objectsTree ...
            var position = GetPosition(newNode);
            this.objectsTree.InsertObject(position, marker);
        }

        private TreeNode FindLastFolderTreeNode(TreeNodeCollection nodes)
        {
            // Checks each level from last to first and descends into the first folder found,
            // returning the deepest folder reached or null. Example: root [A folder, X object, B
            // folder holding C folder] checks B, finds C inside it, C has no subfolders, so C is
            // returned.
            return nodes.Cast<TreeNode>().Reverse().Where(n => ((TagInfo)n.Tag).IsFolder).
                Select(n => FindLastFolderTreeNode(n.Nodes) ?? n).FirstOrDefault();
        }

        private TreeNode FindNode(IОбъектВДереве obj, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                // Matches by reference on Obj, searching depth-first.
                if (((TagInfo)node.Tag).Obj == obj) return node;

                var result = FindNode(obj, node.Nodes);
                if (result != null)
                    return result;
            }

            return null;
        }

        private void TreeViewOnDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            // Starts with no effect, so data that is not recognised is refused.
            dragEventArgs.Effect = DragDropEffects.None;

            var dnd = (DragNDropData)dragEventArgs.Data.GetData(typeof(DragNDropData));

            if (dnd == null) return;


            var objWithMarker = dnd.obj as IОбъектСМаркером;
            var userData = dnd.UserData as TagInfo;

            // Folder drags are accepted; their Obj is null, so the marker check below then
            // returns.
            if (userData != null && userData.IsFolder)
            {
                dragEventArgs.Effect = dragEventArgs.AllowedEffect;
            }

            if (objWithMarker == null) return;

            // Among marker objects, only cameras and audio sources are accepted. Exceptions while
            // loading the cursor are swallowed so the drag still goes on.
            if (objWithMarker.Маркер.Тип == ТипИсточникаEnum.ВидеоКамера)
            {
                dragEventArgs.Effect = dragEventArgs.AllowedEffect;
                try
                {
                    Cursor.Current = MyCursors.CamDrag;
                }
                catch
                {
                }

            }
            else if (objWithMarker.Маркер.Тип == ТипИсточникаEnum.Аудио)
            {
                dragEventArgs.Effect = dragEventArgs.AllowedEffect;
                try
                {
                    Cursor.Current = MyCursors.SoundDrag;
                }
                catch
                {
                }
            }
        }

        private void TreeViewOnDecorateNode(TreeNode node, Graphics graphics)
        {
            if (node == null)
                return;

            var tag = (TagInfo)node.Tag;

            // Folders have no Obj and so no decorators.
            if (tag.Obj == null)
                return;

            ((this.включенАрхивныйВид()) ? tag.Obj.ОбъектВПлеере : tag.Obj.ОбъектВРеале).Декораторы.Draw(node, graphics, this.decoratorsDrawHelper);
        }

        #region IPresenter

        public IEnumerable<IОбъектВДереве> SelectedObjects { get { return this.selectedObjects; } }

        public void ИзменениеСвойствОбъекта(IОбъектВДереве sender, string свойство)
        {
            if (sender.управлениеОтображением == null)
                return;

            // Re-posts the same call to the GUI thread and returns; when it runs there,
            // InvokeRequired is false.
            if (synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.BeginInvoke(new Action<IОбъектВДереве, string>(this.ИзменениеСвойствОбъекта), new object[] { sender, свойство });
                return;
            }

            // From here on, the node lookup and the selection check use the view-specific object.
            sender = (this.включенАрхивныйВид()) ? sender.ОбъектВПлеере : sender.ОбъектВРеале;

            var node = (TreeNode)sender.управлениеОтображением.GetUIObject(this);
            if (node == null)
                return;

            var objWithMarker = sender as IОбъектСМаркером;
            var marker = (objWithMarker != null) ? objWithMarker.Маркер : МаркерИсточника.Empty;

            node.Text = sender.ToString();
            // Objects without a marker take their tooltip from МаркерИсточника.Empty.
            node.ToolTipText = marker.Host.ToString();
            node.SelectedImageIndex = node.ImageIndex = sender.Отображение;

            // обновляем только, если объект в данный момент отображается
            if (this.selectedObjects.Contains(sender))
                this.refreshObject(sender);
        }

        public void убратьОтображение(IОбъектВДереве объект)
        {
            // The node is looked up on the calling thread, and only its Remove is posted to the
            // GUI thread.
            var node = (TreeNode)объект?.управлениеОтображением?.GetUIObject(this);
            if (node == null)
                return;

            if (this.synchronizeInvoke.InvokeRequired)
            {
                this.synchronizeInvoke.BeginInvoke(new Action(node.Remove), null);
                return;
            }

            node.Remove();
        }

        public void EnsureVisible(IОбъектВДереве объект)
        {
            if (объект == null || объект.управлениеОтображением == null)
                return;

            var node = (TreeNode)объект.управлениеОтображением.GetUIObject(this);
            // A node with no TreeView is detached, so it is not scrolled into view.
            if (node != null && node.TreeView != null)
            {
                node.EnsureVisible();
            }
        }

        /// <summary>
        /// Does nothing; nodes are created in добавитьОбъектВДерево through CreateNode.
        /// </summary>
        public void создатьОтображение(IОбъектВДереве объект) { }

        private TreeNode CreateNode(IОбъектВДереве объект)
        {
            var node = this.NewObjectNode(объект);
            объект.управлениеОтображением.SetUIObject(this, node);
            return node;
        }

        /// <summary>
        /// Создаёт новую ноду с определёнными свойствами
        /// </summary>
        private TreeNode NewObjectNode(IОбъектВДереве объект)
        {
            var objWithMarker = объект as IОбъектСМаркером;
            var marker = (objWithMarker != null) ? objWithMarker.Маркер : МаркерИсточника.Empty;

            var node = new TreeNode
            {
                Text = объект.ToString(),
                ToolTipText = marker.Host.ToString(),
                ImageIndex = объект.Отображение,
                SelectedImageIndex = объект.Отображение,
                ContextMenu = this.treeNodeMenu,
            };
            // Tag is set after construction because TagInfo points back at the node.
            node.Tag = new TagInfo { Obj = объект, Node = node };
            return node;
        }

        public void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект)
        {
            // установлен флаг "не использовать представление в дереве"
            if (объект.управлениеОтображением == null)
                return;

            if (synchronizeInvoke.InvokeRequired)
            {
                synchronizeInvoke.BeginInvoke(new Action<IОбъектВДереве, IОбъектВДереве>(((IPresenter)this).добавитьОбъектВДерево), new object[] { parent, объект });
                return;
            }

            var objWithMarker = объект as IОбъектСМаркером;
            var marker = (objWithMarker != null) ? objWithMarker.Маркер : МаркерИсточника.Empty;

            // Objects whose marker has no saved position are not shown until the user drops them
            // into the tree.
            var index = this.objectsTree.FindPosition(marker);
            if (index == null)
            {
                return;
            }

            // Reuses the registered node or creates one. Detaching it first lets a repeated call
            // move the node instead of adding it twice.
            TreeNode node = (TreeNode)объект.управлениеОтображением.GetUIObject(this) ?? CreateNode(объект);
            node.Remove();

            // Creates any folders on the path that are missing.
            var branch = this.FindOrCreateBranch(index.Parents);

            var realIndex = this.TranslateToTreeViewIndex(branch, index.Index);

            branch.Insert(realIndex, node);
        }

        /// <summary>
        /// Skips folder nodes and walks the object nodes in order while their model index is at
        /// most the target, then returns the last such model index plus one. Example: model indices
        /// 0, 2, 5 and target 3 give 0, then 2, then a stop at 5, so 3 is returned. An empty branch
        /// gives 0.
        /// </summary>
        private int TranslateToTreeViewIndex(TreeNodeCollection nodes, int index)
        {
            var result = -1;

            foreach (TreeNode node in nodes)
            {
                var tag = (TagInfo)node.Tag;
                if (tag.Obj != null)
                {
                    var objWithMarker = tag.Obj as IОбъектСМаркером;
                    var marker = (objWithMarker != null) ? objWithMarker.Маркер : МаркерИсточника.Empty;

                    var objIndex = this.objectsTree.FindPosition(marker);
                    if (objIndex.Index > index)
                        break;

                    result = objIndex.Index;
                }
            }

            return result + 1;
        }

        private TreeNodeCollection FindOrCreateBranch(IEnumerable<string> parents)
        {
            // Each level of the recursion takes one name from this shared enumerator.
            var parentsEnum = parents.GetEnumerator();
            parentsEnum.Reset();
            return this.FindOrCreateBranchRecursive(parentsEnum, ui.treeView.Nodes);
        }

        /// <summary>
        /// For each name, descends into a child folder with the same text; an object node with that
        /// text does not match. If no folder matches, a new folder is appended. Example: [A, B]
        /// where root folder A has no B creates B inside A and returns B's child collection.
        /// </summary>
        private TreeNodeCollection FindOrCreateBranchRecursive(IEnumerator<string> parentsEnum, TreeNodeCollection nodes)
        {
            if (!parentsEnum.MoveNext())
                return nodes;

            var currentSubFolderName = parentsEnum.Current;

            foreach (TreeNode node in nodes)
            {
                if (node.Text == currentSubFolderName && ((TagInfo)node.Tag).IsFolder)
                    return this.FindOrCreateBranchRecursive(parentsEnum, node.Nodes);
            }

            var newNode = this.NewFolderNode(currentSubFolderName);
            nodes.Add(newNode);

            return this.FindOrCreateBranchRecursive(parentsEnum, newNode.Nodes);
        }

        private TreeNode NewFolderNode(string nodeTitle)
        {
            var node = new TreeNode(nodeTitle)
            {
                ImageIndex = 6,
                SelectedImageIndex = 6,
                ContextMenu = this.treeNodeMenu
            };
            node.Tag = new TagInfo { Node = node };
            return node;
        }

        /// <summary>
        /// A null Obj marks a folder. Node lets a dragged TagInfo lead back to its tree node.
        /// </summary>
        private class TagInfo
        {
            public IОбъектВДереве Obj; // = null | это тег папки
            public TreeNode Node;

            public bool IsFolder { get { return this.Obj == null; } }
        }

        #endregion
    }

    /// <summary>
    /// Built by GetPosition: Parents lists ancestor folder names from the root down, and Index is
    /// the position among siblings.
    /// </summary>
    public class ObjectPosition
    {
        public List<string> Parents;
        public int Index;
    }
}
