/*
 * Holds a user-arranged tree of folders and source markers, where any node without a marker is a
 * folder. A position is given as an ObjectPosition: the folder titles from the root down to the
 * parent, plus the index among that parent's children. FindNode turns a title path into a node,
 * FindPosition turns a marker back into a path and index, and the insert, remove and rename
 * methods combine the two. The nested Serializer writes the tree to the UserTreeView block of an
 * XML storage and rebuilds it from there, logging errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using commonUtils;
using vi;

namespace ВидеоКлиент.UI
{
    public class UIObjectsTree
    {
        #region Inner definitions

        public class UIObjectNode
        {
            public string Title;
            public МаркерИсточника Marker;

            public bool IsFolder
            {
                // A node counts as a folder only by having no marker; a folder's Title is what
                // FindNode matches, while object nodes created here carry only a marker.
                get { return Marker == null; }
            }
        }

        #endregion


        private readonly TreeNode<UIObjectNode> tree;


        public UIObjectsTree()
        {
            tree = new TreeNode<UIObjectNode>(new UIObjectNode
            {
                Title = "root"
            });
        }

        public UIObjectsTree(TreeNode<UIObjectNode> tree)
        {
            this.tree = tree;
        }

        public void WalkthroughFolders(Action<IEnumerable<string>> action)
        {
            // The same list is reused and changed in place for the whole walk, so an action that
            // keeps a path must copy it.
            var path = new List<string>();

            foreach (TreeNode<UIObjectNode> child in tree.Children)
                WalkthroughRecursive(path, child, action);
        }

        private void WalkthroughRecursive(List<string> path, TreeNode<UIObjectNode> child, Action<IEnumerable<string>> action)
        {
            // Only folders are reported and descended into, and object nodes are skipped; for a
            // folder A under the root that holds a folder B, the action sees [A] and then [A, B].
            if (!child.Data.IsFolder)
                return;
            path.Add(child.Data.Title);
            action(path);
            foreach (TreeNode<UIObjectNode> innerChild in child.Children)
                WalkthroughRecursive(path, innerChild, action);
            // Removing the title on the way out restores the path for the next sibling.
            path.RemoveAt(path.Count - 1);
        }

        public void InsertFolder(ObjectPosition position, string text)
        {
            // FindNode returns null when a title on the path is missing, so the position must name
            // existing folders.
            TreeNode<UIObjectNode> parentNode = FindNode(position.Parents);
            parentNode.InsertChild(position.Index, new UIObjectNode
            {
                Title = text
            });
        }

        public void InsertObject(ObjectPosition position, МаркерИсточника marker)
        {
            TreeNode<UIObjectNode> parentNode = FindNode(position.Parents);
            parentNode.InsertChild(position.Index, new UIObjectNode
            {
                Marker = marker
            });
        }

        public void RemoveFolder(ObjectPosition position)
        {
            TreeNode<UIObjectNode> parentNode = FindNode(position.Parents);
            TreeNode<UIObjectNode> child = parentNode.Children.ElementAt(position.Index);
            parentNode.RemoveChild(child.Data);
        }

        public void Remove(МаркерИсточника marker)
        {
            // FindPosition and FindParentNode both search depth-first in the same child order, so
            // the index and the parent they return refer to the same first match of the marker.
            ObjectPosition position = FindPosition(marker);
            TreeNode<UIObjectNode> parentNode = FindParentNode(marker, tree);
            TreeNode<UIObjectNode> child = parentNode.Children.ElementAt(position.Index);
            parentNode.RemoveChild(child.Data);
        }

        private static TreeNode<UIObjectNode> FindParentNode(МаркерИсточника marker, TreeNode<UIObjectNode> node)
        {
            // Returns the node whose direct child carries the marker, searching depth-first, or
            // null when no node does.
            foreach (TreeNode<UIObjectNode> child in node.Children)
            {
                if (marker.Equals(child.Data.Marker))
                    return node;
                if (child.HasChildren)
                {
                    TreeNode<UIObjectNode> found = FindParentNode(marker, child);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public void RenameFolder(ObjectPosition position, string newTitle)
        {
            TreeNode<UIObjectNode> parentNode = FindNode(position.Parents);
            UIObjectNode folderNode = parentNode.Children.ElementAt(position.Index).Data;
            folderNode.Title = newTitle;
        }

        private TreeNode<UIObjectNode> FindNode(IEnumerable<string> path)
        {
            TreeNode<UIObjectNode> node = tree;
            foreach (string title in path)
            {
                bool foundNode = false;
                // When sibling folders share a title, the first one in child order is taken.
                foreach (TreeNode<UIObjectNode> child in node.Children)
                    if (child.Data.IsFolder && child.Data.Title == title)
                    {
                        foundNode = true;
                        node = child;
                        break;
                    }
                if (!foundNode)
                    return null;
            }
            return node;
        }

        public ObjectPosition FindPosition(МаркерИсточника marker)
        {
            if (tree == null)
                return null;
            var parents = new List<string>();
            // The recursion records parent titles on the way back up, innermost first and ending
            // with the root's title. Dropping that last entry and reversing the list gives the
            // path below the root. For a marker at index 2 inside root/A/B, the list is [B, A,
            // root], which becomes [A, B].
            int index = FindPositionRecursive(marker, parents, tree);
            if (index == -1)
                return null;
            if (parents.Count > 0)
            {
                parents.RemoveAt(parents.Count - 1);
                parents.Reverse();
            }
            return new ObjectPosition
            {
                Parents = parents,
                Index = index
            };
        }

        private static int FindPositionRecursive(МаркерИсточника marker, IList<string> parents, TreeNode<UIObjectNode> node)
        {
            // index counts every child, folders and objects alike, so it is the marker's position
            // among all children of its direct parent.
            int index = 0;
            foreach (TreeNode<UIObjectNode> child in node.Children)
            {
                if (marker.Equals(child.Data.Marker))
                {
                    parents.Add(node.Data.Title);
                    return index;
                }
                if (child.HasChildren)
                {
                    int childIndex = FindPositionRecursive(marker, parents, child);
                    // A match deeper down returns the index found in that subtree, not this
                    // level's index; this level only adds its own title.
                    if (childIndex != -1)
                    {
                        parents.Add(node.Data.Title);
                        return childIndex;
                    }
                }
                index++;
            }
            return -1;
        }

        #region Inner definitions

        public class Serializer : ISerializer<UIObjectsTree>
        {
            private readonly IXmlStorage project;
            private readonly ILogSystem logSystem;

            public Serializer(IXmlStorage project, ILogSystem logSystem)
            {
                this.project = project;
                this.logSystem = logSystem;
            }

            public void Serialize(UIObjectsTree tree)
            {
                try
                {
                    const string uiBlockName = "UserTreeView";
                    XmlNode userTreeBlock = project.GetNode(uiBlockName);
                    // The block is cleared first, so repeated saves replace the stored tree
                    // instead of appending to it.
                    userTreeBlock.RemoveAll();
                    SerializeRecursive(userTreeBlock, tree.tree, project.Document);
                }
                catch (Exception ex)
                {
                    string message = @"Ошибка сохранения настроек отображения дерева объектов: " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Ошибка));
                }
            }

            private static void SerializeRecursive(XmlNode parentXmlNode, TreeNode<UIObjectNode> parentNode, XmlDocument doc)
            {
                foreach (TreeNode<UIObjectNode> node in parentNode.Children)
                    if (node.Data.IsFolder)
                    {
                        // Each folder becomes a Folder element that holds its Title as a value and
                        // has its children nested inside, which DeserializeRecursive mirrors.
                        XmlElement element = doc.CreateElement(@"Folder");
                        parentXmlNode.AppendChild(element);
                        XmlSerializeHelper.serializeValue(node.Data.Title, @"Title", element, doc);
                        if (node.HasChildren)
                            SerializeRecursive(element, node, doc);
                    }
                    else
                    {
                        // Each object is written by its marker straight into the current folder's
                        // element, with no wrapper element. Deserialize relies on this by reading
                        // every element not named Folder as a marker, and empty markers are
                        // skipped both when saving and when loading.
                        МаркерИсточника marker = node.Data.Marker;
                        if (!marker.IsEmpty())
                            marker.serialize(parentXmlNode, doc);
                    }
            }

            public UIObjectsTree Deserialize()
            {
                // If reading fails part way, the error is logged and the tree built up to that
                // point is returned instead of an exception.
                var result = new UIObjectsTree();
                try
                {
                    XmlNode userTreeBlock = project.GetNode("UserTreeView");
                    DeserializeRecursive(userTreeBlock, result.tree);
                }
                catch (Exception ex)
                {
                    string message = @"Ошибка чтения настроек отображения дерева объектов: " + ex.Message;
                    logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Ошибка));
                }
                return result;
            }

            private static void DeserializeRecursive(XmlNode parentXmlNode, TreeNode<UIObjectNode> parentNode)
            {
                foreach (XmlNode element in parentXmlNode.ChildNodes)
                    if (element.Name == @"Folder")
                    {
                        string title = XmlDeserializeHelper.deserializeValue(string.Empty, @"Title", element);
                        TreeNode<UIObjectNode> child = parentNode.AddChild(new UIObjectNode
                        {
                            Title = title
                        });
                        DeserializeRecursive(element, child);
                    }
                    else
                    {
                        МаркерИсточника marker = РасширенныйМаркерИсточника.Deserialize(element);
                        if (!marker.IsEmpty())
                            parentNode.AddChild(new UIObjectNode
                            {
                                Marker = marker
                            });
                    }
            }
        }

        #endregion
    }
}
