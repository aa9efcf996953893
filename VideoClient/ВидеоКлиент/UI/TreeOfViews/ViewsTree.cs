/*
 * Data model for a tree of views. Each node is either a titled folder or a view, and each node
 * object also holds the TreeNode and menu item built for it, which keeps UI and data linked.
 * ViewsTree builds its own root from the given node's data and children.
 */
using System.Linq;
using System.Windows.Forms;
using commonUtils;
using TALVORIA.Windows.Forms;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public class ViewsTree
    {
        public abstract class TreeObject
        {
            public TreeNode UI { get; set; }
            public MenuItemEx MenuItem { get; set; }
        }

        public class FolderObject : TreeObject
        {
            public string Title { get; private set; }

            public FolderObject(string title)
            {
                this.Title = title;
            }

            public override string ToString()
            {
                return this.Title;
            }
        }

        public class ViewObject : TreeObject
        {
            public ВидType View { get; private set; }

            public ViewObject(ВидType view)
            {
                this.View = view;
            }

            public override string ToString()
            {
                return this.View.имя;
            }
        }

        private readonly TreeRootNode<TreeObject> root;

        public TreeRootNode<TreeObject> Root
        {
            get { return this.root; }
        }

        public ViewsTree(TreeNode<TreeObject> root)
        {
            // Takes the given node's data and a snapshot of its current children to build a new
            // root; the passed node itself does not become the root.
            this.root = new TreeRootNode<TreeObject>(root.Data, root.Children.ToArray());
        }
    }
}
