/*
 * Keeps a WinForms tree of folders and views in step with an in-memory model tree. Init reads a
 * TreeNode<object> tree from the serializer, turning string data into folders and ВидType data
 * into views, and wraps it in a ViewsTree. It then subscribes to the root's change events and
 * builds the UI nodes. From then on, handlers for TreeOfViewsUI events change the model, and the
 * model events add, move, remove or refresh the matching UI nodes. Each model node and its UI node
 * point to each other through Data.UI and Tag; Save turns the model back into plain objects for
 * the serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Dialogs;
using commonUtils;

namespace ВидеоКлиент.UI.TreeOfViews
{
  public class TreeOfViewsPresenter
  {
    private readonly vi.ILogSystem logSystem;
    private readonly CommonControls.Dialogs.IДиалогManager dlgManager;
    private vi.ISerializer<TreeNode<object>> serializer;

    public ViewsTree ObjectsTree { get; private set; }
    private TreeOfViewsUI ui;
    /// <summary>
    /// Maps a view to its icon's index in the image list given to the control; used whenever a view
    /// node is created or refreshed.
    /// </summary>
    private Func<vi.ВидType, int> getImageIndex;
    private ViewCommands viewCommands;
    /// <summary>
    /// Returns the view that is open now; the remove handler compares it with the views being
    /// deleted.
    /// </summary>
    private Func<vi.ВидType> GetCurretView;

    /// <summary>
    /// Only wires UI events; ObjectsTree stays null until Init runs, so Init must come before any
    /// handler that reaches ObjectsTree.Root.
    /// </summary>
    public TreeOfViewsPresenter(TreeOfViewsUI ui, ImageList imageList,
      Func<vi.ВидType, int> getImageIndex, ViewCommands viewCommands,
      Func<vi.ВидType> getCurretView, vi.ILogSystem logSystem, CommonControls.Dialogs.IДиалогManager dlgManager)
    {
      this.ui = ui;
      this.getImageIndex = getImageIndex;
      this.viewCommands = viewCommands;
      this.logSystem = logSystem;
      this.dlgManager = dlgManager;
      GetCurretView = getCurretView;

      ui.ImageList = imageList;

      ui.NewFolder += UIOnNewFolder;
      ui.NewView += UIOnNewView;

      ui.EditItem += UIOnEditItem;
      ui.RemoveItem += UIOnRemoveItem;
      ui.TitleChanged += UIOnTitleChanged;
      ui.DragAndDrop += UIOnDragAndDrop;

      ui.SelectionChanged += UIOnSelectionChanged;
    }

    /// <summary>
    /// onDeserializeTree sees the raw deserialized tree before it is converted. The handlers are
    /// attached to the new root before ShowObjects creates the UI nodes for the nodes already
    /// present.
    /// </summary>
    public void Init(vi.ISerializer<TreeNode<object>> serializer, Action<TreeNode<object>> onDeserializeTree)
    {
      this.serializer = serializer;
      var deserializedTree = serializer.Deserialize();
      onDeserializeTree?.Invoke(deserializedTree);
      ObjectsTree = new ViewsTree(BuildUIObjectsTree(deserializedTree));

      ObjectsTree.Root.NodeAdded += OnNodeAdded;
      ObjectsTree.Root.NodeInserted += OnNodeInserted;
      ObjectsTree.Root.NodeMoved += OnNodeMoved;
      ObjectsTree.Root.NodeRemoved += OnNodeRemoved;

      ObjectsTree.Root.DataChanged += OnDataChanged;

      ShowObjects();
    }

    /// <summary>
    /// Redraws the existing UI node from the node's current Data: a folder by its title, a view by
    /// its view and icon index. Data of any other type is ignored.
    /// </summary>
    private void OnDataChanged(TreeNode<ViewsTree.TreeObject> treeNode, ViewsTree.TreeObject oldData, ViewsTree.TreeObject newData)
    {
      var folderData = treeNode.Data as ViewsTree.FolderObject;
      if (folderData != null)
      {
        ui.UpdateUI(folderData.UI, folderData.Title);
        return;
      }

      var viewData = treeNode.Data as ViewsTree.ViewObject;
      if (viewData != null)
      {
        ui.UpdateUI(viewData.UI, viewData.View, getImageIndex);
        return;
      }
    }

    /// <summary>
    /// Reuses the same UI node: it is detached from its old place and inserted at newIndex under
    /// the new parent. Its Tag and Data.UI links therefore stay valid.
    /// </summary>
    private void OnNodeMoved(TreeNode<ViewsTree.TreeObject> movedNode, TreeNode<ViewsTree.TreeObject> oldParent,
      TreeNode<ViewsTree.TreeObject> newParent, int newIndex)
    {
      OnNodeRemoved(movedNode);
      OnNodeInserted(movedNode, newIndex);
    }

    /// <summary>
    /// Despite the variable's name, this is the node's own UI node; removing it also takes its UI
    /// children with it.
    /// </summary>
    private static void OnNodeRemoved(TreeNode<ViewsTree.TreeObject> treeNode)
    {
      var parentUINode = treeNode.Data.UI;
      if (parentUINode != null) parentUINode.Remove();
    }

    /// <summary>
    /// A parent without a UI node (the root) means the item goes at top level in the control at the
    /// same index.
    /// </summary>
    private void OnNodeInserted(TreeNode<ViewsTree.TreeObject> treeNode, int index)
    {
      var parentUINode = treeNode.Parent.Data.UI;
      if (parentUINode != null)
        parentUINode.Nodes.Insert(index, treeNode.Data.UI);
      else
        ui.InsertNode(index, treeNode.Data.UI);
    }

    /// <summary>
    /// The node's UI is created first so that its descendants, visited as (node, parent) pairs,
    /// find a parent UI node to attach to.
    /// </summary>
    private void OnNodeAdded(TreeNode<ViewsTree.TreeObject> treeNode)
    {
      CreateUIObject(treeNode, treeNode.Parent);
      treeNode.WalkthroughChildren(CreateUIObject);
    }

    /// <summary>
    /// The new folder goes under the clicked node only when that node is a folder; a click on a
    /// view or on empty space puts it under the root. Label editing starts only if the add produced
    /// a UI node.
    /// </summary>
    private void UIOnNewFolder(TreeNode parentUINode)
    {
      TreeNode<ViewsTree.TreeObject> parentNode = ObjectsTree.Root;
      if (parentUINode != null)
      {
        var parent = (TreeNode<ViewsTree.TreeObject>)parentUINode.Tag;
        if (parent.Data is ViewsTree.FolderObject)
          parentNode = parent;
      }

      var folderObj = new ViewsTree.FolderObject("Новая папка");
      parentNode.AddChild(folderObj);

      if (folderObj.UI != null)
      {
        folderObj.UI.EnsureVisible();
        folderObj.UI.BeginEdit();
      }
    }

    /// <summary>
    /// A view opens the external edit command; any other node gets inline renaming.
    /// </summary>
    private void UIOnEditItem(TreeNode uiNode)
    {
      var node = ((TreeNode<ViewsTree.TreeObject>)uiNode.Tag).Data as ViewsTree.ViewObject;
      if (node != null)
      {
        viewCommands.Edit(node.View);
        return;
      }
      uiNode.BeginEdit();
    }

    /// <summary>
    /// Removal is blocked if the node or anything under it is the view named "Тревожный вид"; that
    /// view is scrolled into view and a warning is logged. A folder with at least one view under it
    /// needs a Yes; folders holding only subfolders are removed without asking.
    /// </summary>
    private void UIOnRemoveItem(TreeNode uiNode)
    {
      var node = (TreeNode<ViewsTree.TreeObject>)uiNode.Tag;

      var bad_s = node.AsEnumerable<ViewsTree.ViewObject>().FirstOrDefault(view => view.View.имя == "Тревожный вид");
      if (bad_s != null)
      {
        bad_s.UI.EnsureVisible();
        logSystem.log_добавитьСобытие(new vi.Событие("Нельзя удалять Тревожный вид", vi.ТипСобытияEnum.ПредупреждениеВСистеме, null, null));
        return;
      }

      var folder = node.Data as ViewsTree.FolderObject;
      if (folder != null)
      {
        var bad = node.AsEnumerable<ViewsTree.ViewObject>().Any();
        if (bad && dlgManager.Question("Вы действительно хотите удалить непустую папку \"" + folder.Title + "\"",
          "Удаление папки \"" + folder.Title + "\"", MessageBoxButtons.YesNo) == DialogResult.No)
          return;
      }


      // If the open view is about to disappear, each ancestor is searched for another view outside
      // the removed subtree. Open is called once for every ancestor where one is found.
      var currentView = GetCurretView();

      var viewObject = node.Data as ViewsTree.ViewObject;
      if (viewObject != null
            ? viewObject.View == currentView
            : node.AsEnumerable<ViewsTree.ViewObject>().Any(view => view.View == currentView))
      {
        foreach (var parent in node.EnumerateParents())
        {
          var correctView = parent.Item1.AsEnumerable<ViewsTree.ViewObject>().FirstOrDefault(view => view.View != currentView
            && !node.AsEnumerable<ViewsTree.ViewObject>().Contains(view));
          if (correctView != null)
            viewCommands.Open(correctView.View);
        }
      }

      node.Remove();
    }

    /// <summary>
    /// uiNode is the dragged item and uiSelectedNode the drop target. Dropping on empty space moves
    /// the item to the root, and dropping on a folder moves it into that folder, both with index
    /// -1.
    /// </summary>
    private void UIOnDragAndDrop(TreeNode uiNode, TreeNode uiSelectedNode)
    {
      var treeNode = (TreeNode<ViewsTree.TreeObject>)uiNode.Tag;
      if (treeNode == null) return;

      if (uiSelectedNode == null)
      {
        treeNode.MoveTo(ObjectsTree.Root, -1);
        return;
      }

      var selectedTreeNode = (TreeNode<ViewsTree.TreeObject>)uiSelectedNode.Tag;

      if (selectedTreeNode.Data is ViewsTree.FolderObject)
      {
        treeNode.MoveTo(selectedTreeNode, -1);
        return;
      }

      // On a view, the nearest folder ancestor is found, and the item is placed in that folder at
      // Item2's Index. If no ancestor is a folder, nothing moves.
      var selectedParentPair = selectedTreeNode.EnumerateParents()
        .FirstOrDefault(pair => pair.Item1.Data is ViewsTree.FolderObject);

      if (selectedParentPair != null)
      {
        treeNode.MoveTo(selectedParentPair.Item1, selectedParentPair.Item2.Index);
      }
    }

    /// <summary>
    /// Only views react to selection, by opening the view; folders and null nodes are ignored.
    /// </summary>
    private void UIOnSelectionChanged(TreeNode uiNode)
    {
      if (uiNode == null)
        return;

      var node = (TreeNode<ViewsTree.TreeObject>)uiNode.Tag;
      if (node == null)
        return;

      var viewObj = node.Data as ViewsTree.ViewObject;
      if (viewObj!=null)
        viewCommands.Open(viewObj.View);
    }

    /// <summary>
    /// A null Label means the edit ended without a new text, so the edit is cancelled.
    /// </summary>
    private void UIOnTitleChanged(NodeLabelEditEventArgs args)
    {
      if (args.Label == null)
      {
        args.CancelEdit = true;
        return;
      }


      var treeNode = (TreeNode<ViewsTree.TreeObject>)args.Node.Tag;
      if (treeNode.Data is ViewsTree.FolderObject)
      {
        // A new FolderObject replaces the data, carrying over UI and MenuItem so the two-way link
        // and the menu entry survive.
        treeNode.Data = new ViewsTree.FolderObject(args.Label)
        {
          UI = treeNode.Data.UI,
          MenuItem = treeNode.Data.MenuItem
        };
        return;
      }

      var viewObject = treeNode.Data as ViewsTree.ViewObject;
      if (viewObject != null)
      {
        // View names must be unique in the whole tree. The check includes the view being renamed,
        // so keeping the same name also cancels. For example, renaming "A" to an existing "B"
        // cancels the edit.
        var name = args.Label;
        var enumerable = ((TreeNode<ViewsTree.TreeObject>)ObjectsTree.Root).AsEnumerable<ViewsTree.ViewObject>();
        var res = enumerable.Any(view => view.View.имя == name);
        if (res)
          args.CancelEdit = true;
        else
        {
          viewObject.View.имя = new vi.ViewName(name);

          treeNode.Data = viewObject;
        }
        return;
      }
    }

    private void UIOnNewView(TreeNode uiNode)
    {
      // The callback receives the created view and looks for it only among the root's direct
      // children. It is moved into the chosen folder only if the click was on a folder; otherwise
      // it stays where it was added.
      viewCommands.New(view =>
      {
        if (uiNode == null)
          return;

        var parentTreeNode = (TreeNode<ViewsTree.TreeObject>)uiNode.Tag;
        if (!(parentTreeNode.Data is ViewsTree.FolderObject))
          return;

        var childNode = ((TreeNode<ViewsTree.TreeObject>)ObjectsTree.Root).Children.FirstOrDefault(node =>
        {
          var v = node.Data as ViewsTree.ViewObject;
          return v != null && v.View == view;
        });

        if (childNode == null)
          return;

        childNode.MoveTo(parentTreeNode, -1);

        if (childNode.Data.UI != null)
          childNode.Data.UI.EnsureVisible();
      });
    }

    /// <summary>
    /// Does the reverse of BuildUIObjectsTree: a folder becomes its Title string and a view becomes
    /// its ВидType. A folder "A" holding view V turns into node "A" with child V. Data of any other
    /// kind returns null.
    /// </summary>
    private TreeNode<object> BuildObjectsTree(TreeNode<ViewsTree.TreeObject> tree)
    {
      object data = null;

      var folderObject = tree.Data as ViewsTree.FolderObject;
      if (folderObject != null)
        data = folderObject.Title;

      var viewObject = tree.Data as ViewsTree.ViewObject;
      if (viewObject != null)
        data = viewObject.View;

      if (data == null)
        return null;

      var node = new TreeNode<object>(data);
      foreach (var child in tree.Children)
        node.AddDirect(BuildObjectsTree(child));

      return node;
    }

    /// <summary>
    /// Folders and views are told apart by runtime type: string data becomes a folder, ВидType data
    /// becomes a view. Children of any other type are dropped along with their whole subtree.
    /// </summary>
    private static TreeNode<ViewsTree.TreeObject> BuildUIObjectsTree(TreeNode<object> tree)
    {
      var name = tree.Data as string;
      var view = tree.Data as vi.ВидType;

      ViewsTree.TreeObject data;
      if (name != null)
        data = new ViewsTree.FolderObject(name);
      else if (view != null)
        data = new ViewsTree.ViewObject(view);
      else
        return null;

      var node = new TreeNode<ViewsTree.TreeObject>(data);
      foreach (var child in tree.Children)
      {
        var childNode = BuildUIObjectsTree(child);
        if (childNode != null)
          node.AddDirect(childNode);
      }

      return node;
    }

    private void ShowObjects()
    {
      ObjectsTree.Root.WalkthroughChildren(CreateUIObject);
    }

    /// <summary>
    /// Sets both links, Data.UI and Tag, that every handler depends on. The UI node goes under the
    /// parent's UI node, or at top level when the parent has none.
    /// </summary>
    private void CreateUIObject(TreeNode<ViewsTree.TreeObject> node, TreeNode<ViewsTree.TreeObject> parentNode)
    {
      var data = node.Data;
      var parentData = parentNode.Data;

      var folderData = data as ViewsTree.FolderObject;
      TreeNode uiObj = null;
      if (folderData != null)
        uiObj = ui.CreateUIforFolder(folderData.Title);

      var viewData = data as ViewsTree.ViewObject;
      if (viewData != null)
        uiObj = ui.CreateUIforView(viewData.View, getImageIndex);

      if (uiObj == null)
        return;

      data.UI = uiObj;

      uiObj.Tag = node;

      if (parentData.UI == null)
        ui.AddNode(uiObj);
      else
        parentData.UI.Nodes.Add(uiObj);
    }

    /// <summary>
    /// Only folder titles, views and the structure are saved; UI and MenuItem are not part of the
    /// serialized tree.
    /// </summary>
    public void Save()
    {
      var tree = BuildObjectsTree(ObjectsTree.Root);
      serializer.Serialize(tree);
    }

    /// <summary>
    /// The handler is detached while the selection is set from code, so the change does not call
    /// Open again. An unknown view passes null to SetSelection.
    /// </summary>
    public void SetViewSelection(vi.ВидType selectedView)
    {
      ui.SelectionChanged -= UIOnSelectionChanged;
      var selectedNode = ((TreeNode<ViewsTree.TreeObject>)ObjectsTree.Root).AsEnumerable<ViewsTree.ViewObject>().FirstOrDefault(view => view.View == selectedView);
      ui.SetSelection(selectedNode?.UI);
      ui.SelectionChanged += UIOnSelectionChanged;
    }

    /// <summary>
    /// Replaces the model with a lone folder named "root" and empties the control.
    /// </summary>
    public void Clear()
    {
      ObjectsTree = new ViewsTree(new TreeNode<ViewsTree.TreeObject>(new ViewsTree.FolderObject("root")));
      ui.Clear();
    }
  }
}
