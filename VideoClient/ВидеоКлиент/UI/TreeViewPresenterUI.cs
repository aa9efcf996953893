using System;
using System.Windows.Forms;
using prinoVia;

namespace ВидеоКлиент.UI
{
    /// <summary>
    /// The user's own tree of objects in the inspector: a tree with decorators, label editing
    /// and dragging (TreeViewPresenter drives it), and a menu over it to make a folder.
    /// </summary>
    public class TreeViewPresenterUI : UserControl
    {
        public readonly MultiSelectTreeView treeView;

        /// <summary>
        /// The user asked for a new folder.
        /// </summary>
        public event Action NewFolder;

        public TreeViewPresenterUI()
        {
            treeView = new MultiSelectTreeView
            {
                Name = "treeView",
                Dock = DockStyle.Fill,
                AllowDrop = true,
                LabelEdit = true,
                HideSelection = false,
                FullRowSelect = true,
                ContextMenuStrip = new ContextMenuStrip(),
            };
            treeView.ContextMenuStrip.Items.Add("Создать папку", null, (sender, args) => NewFolder?.Invoke());
            Controls.Add(treeView);
        }
    }
}
