/*
 * Builds a generic ordered tree whose structural and data changes are reported as events on the
 * nearest TreeRootNode ancestor. Each TreeNode keeps a lazily created child list and a Parent
 * link, and every mutating method edits the list, fixes Parent and then calls a private On*
 * helper. That helper climbs Parent links with GetRoot and, if it finds a TreeRootNode, calls the
 * matching Invoke method, which raises the event. Nodes in a tree with no TreeRootNode above them
 * change silently. The class also offers breadth-first, depth-first and callback walks over a
 * subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;

namespace commonUtils
{
#region Tree view
    public class TreeNode<T>
    {
        private T data;
        /// <summary>
        /// Climbs from this node through Parent until a TreeRootNode is found, so the node itself
        /// counts if it is a root. It returns null when the top of the chain is a plain TreeNode.
        /// </summary>
        private TreeRootNode<T> GetRoot()
        {
            TreeNode<T> root = this;
            TreeRootNode<T> rootNode = root as TreeRootNode<T>;
            while (rootNode == null && root != null)
            {
                root = root.Parent;
                rootNode = root as TreeRootNode<T>;
            }
            return rootNode;
        }
        /// <summary>
        /// Stays null until a child is added, so every reader must allow for a missing list.
        /// </summary>
        protected List<TreeNode<T>> children;
        /// <summary>
        /// The old value is captured before assignment so DataChanged receives both the old and the
        /// new value; with no TreeRootNode above, the value changes with no event.
        /// </summary>
        public T Data { get { return data; } set { var oldData = data; data = value; var rootNode = GetRoot(); if (rootNode != null) rootNode.InvokeOnDataChanged(this, oldData, data); } }
        public IEnumerable<TreeNode<T>> Children { get { return children ?? Enumerable.Empty<TreeNode<T>>(); } }
        public bool HasChildren { get { return children != null && children.Any(); } }        
        public TreeNode<T> Parent { get; protected set; }
        /// <summary>
        /// Returns -1 for a node without a parent; otherwise it is the position in the parent's
        /// list, found by a linear search.
        /// </summary>
        public int Index { get { if (Parent != null) return Parent.children.IndexOf(this); return -1;  } }
        public TreeNode(T data)
        {
            this.data = data;
        }
        /// <summary>
        /// Links the given children to this node without raising any event, so building a tree this
        /// way is not reported.
        /// </summary>
        public TreeNode(T data, params TreeNode<T>[] children)
        {
            this.data = data;
            this.children = new List<TreeNode<T>>(children);
            foreach (var child in children)
                child.Parent = this;
               
        }       
        /// <summary>
        /// Appends an existing node and raises NodeAdded through this node's root. The node is not
        /// taken out of any list it was already in.
        /// </summary>
        public TreeNode<T> AddDirect(TreeNode<T> childNode)
        {
            if (children == null)
                children = new List<TreeNode<T>>();

            children.Add(childNode);
            childNode.Parent = this;
            OnAddNode(childNode);
            return childNode;
        }
        /// <summary>
        /// Same as AddDirect, but it first wraps the value in a new node and returns that node.
        /// </summary>
        public TreeNode<T> AddChild(T child)
        {
            var childNode = new TreeNode<T>(child);
            if (children == null)
                children = new List<TreeNode<T>>();

            children.Add(childNode);
            childNode.Parent = this;
            OnAddNode(childNode);
            return childNode;
        }
        /// <summary>
        /// Raises NodeInserted with the index given, not NodeAdded; the index must lie between 0
        /// and the child count or List.Insert throws.
        /// </summary>
        public void InsertDirect(int index, TreeNode<T> treeNode)
        {
            if (children == null)
                children = new List<TreeNode<T>>();

            children.Insert(index, treeNode);
            treeNode.Parent = this;
            OnInsertNode(treeNode, index);
        }
        public TreeNode<T> InsertChild(int index, T child)
        {
            var childNode = new TreeNode<T>(child);
            if (children == null)
                children = new List<TreeNode<T>>();

            children.Insert(index, childNode);
            childNode.Parent = this;

            OnInsertNode(childNode, index);
            return childNode;
        }
        /// <summary>
        /// Handles a missing old parent and a new parent with no child list. A negative newIndex
        /// means append.
        /// </summary>
        public void MoveTo(TreeNode<T> newParent, int newIndex = -1)
        {
            var oldParent = Parent;            
            if (Parent != null)
                Parent.children.Remove(this);

            if (newParent.children == null)
                newParent.children = new List<TreeNode<T>>();

            if (newIndex < 0)
            {
                newParent.children.Add(this);
                // Turns the append into a real position for the event, e.g. a new parent that had
                // 3 children reports index 3.
                newIndex = newParent.children.Count - 1;
            }
            else
                newParent.children.Insert(newIndex, this);

            Parent = newParent;
            // Called after Parent is reassigned, so GetRoot finds the root of the destination
            // tree, not the source tree.
            OnMoveTo(oldParent, newParent, newIndex);

        }
        /// <summary>
        /// Does nothing for a node without a parent.
        /// </summary>
        public void Remove()
        {            
            if (Parent != null)
                Parent.RemoveDirect(this);
        }
        public void RemoveChild(T child)
        {
            if (children == null)
                return;

            // Matches by Data using Object.Equals, so null data can match. Only the first matching
            // child is removed.
            var childNode = children.FirstOrDefault(item => Object.Equals(item.Data, child));
            if (childNode != null)
            {
                children.Remove(childNode);
                // The event fires before Parent is cleared, so handlers still see the detached
                // node's old parent.
                OnRemoveNode(childNode);
                childNode.Parent = null;
            }
        }
        /// <summary>
        /// Expects node to be a child of this node; with no child list yet, the call throws.
        /// </summary>
        public void RemoveDirect(TreeNode<T> node)
        {
            children.Remove(node);
            OnRemoveNode(node);
            node.Parent = null;
        }
        /// <summary>
        /// Yields one pair per ancestor, nearest first, each pairing that ancestor with this node
        /// as the second item.
        /// </summary>
        public IEnumerable<Tuple<TreeNode<T>, TreeNode<T>>> EnumerateParents()
        {
            for (var parentNode = Parent; parentNode != null; parentNode = parentNode.Parent)                           
                yield return Tuple.Create(parentNode, this);
        }
        /// <summary>
        /// Includes this node itself and lists it first.
        /// </summary>
        public IEnumerable<TreeNode<T>> AsEnumerable()
        {
            return AsBreadthFirst();
        }
        public IEnumerable<TChild> AsEnumerable<TChild>() where TChild : class
        {
            // Keeps only nodes whose Data is a TChild, so nodes with null or other-typed data are
            // skipped.
            return AsEnumerable().Select(node => node.Data as TChild).Where(item => item != null);
        }
        /// <summary>
        /// Pre-order traversal with an explicit stack, which avoids recursion depth limits.
        /// </summary>
        public IEnumerable<TreeNode<T>> AsDepthFirst()
        {            
            var stack = new Stack<TreeNode<T>>();
            stack.Push(this);
            while (stack.Any())
            {
                var next = stack.Pop();
                if (next.HasChildren)
                    foreach (var child in next.Children.Reverse())
                        stack.Push(child);
                yield return next;
            }           
        }        
        /// <summary>
        /// Level-order traversal that starts with this node and then goes through each depth in
        /// turn.
        /// </summary>
        public IEnumerable<TreeNode<T>> AsBreadthFirst()
        {
            Queue<TreeNode<T>> queue = new Queue<TreeNode<T>>();
            queue.Enqueue(this);            
            while (queue.Any())
            {
                var next = queue.Dequeue();
                if (next.HasChildren)
                    foreach (var child in next.Children)
                        queue.Enqueue(child);
                yield return next;
            }
        }
        /// <summary>
        /// Visits every descendant in pre-order, but not this node, and gives the action each node
        /// with its parent.
        /// </summary>
        public void WalkthroughChildren(Action<TreeNode<T>, TreeNode<T>> action)
        {
            foreach (var node in Children)
                Walkthrough(node, this, action);

        }
        /// <summary>
        /// The context returned for a node goes only to that node's children, and siblings share
        /// the parent's context. For example, with action (n, c) =&gt; c + 1 and a start of 0,
        /// direct children receive 0 and grandchildren receive 1.
        /// </summary>
        public void WalkthroughChildren<TContext>(Func<TreeNode<T>, TContext, TContext> action, TContext context)
        {
            foreach (var node in Children)
                Walkthrough(node, action, context);
        }
        private static void Walkthrough(TreeNode<T> node, TreeNode<T> parent, Action<TreeNode<T>, TreeNode<T>> action)
        {
            action(node, parent);
            if (node.HasChildren)
                foreach (var child in node.Children)
                    Walkthrough(child, node, action);
                
        }
        private static void Walkthrough<TContext>(TreeNode<T> node, Func<TreeNode<T>, TContext, TContext> action, TContext context)
        {
            context = action(node, context);
            if (node.HasChildren)
                foreach (var child in node.Children)
                    Walkthrough(child, action, context);
        }
        #region Events                 
        protected void OnAddNode(TreeNode<T> node)
        {
            var rootNode = GetRoot();
            if (rootNode != null)
                rootNode.InvokeOnAddNode(node);
        }
        private void OnInsertNode(TreeNode<T> node, int index)
        {
            var rootNode = GetRoot();
            if (rootNode != null)
                rootNode.InvokeOnInsertNode(node, index);
        }
        private void OnRemoveNode(TreeNode<T> node)
        {
            var rootNode = GetRoot();
            if (rootNode != null)
                rootNode.InvokeOnRemoveNode(node);
        }        
        private void OnMoveTo(TreeNode<T> oldParent, TreeNode<T> newParent, int newIndex)
        {
            var rootNode = GetRoot();
            if (rootNode != null)
                rootNode.InvokeOnMoveTo(this, oldParent, newParent, newIndex );
        }
        #endregion
    }
    /// <summary>
    /// The only node type that raises events; descendants reach it through GetRoot.
    /// </summary>
    public class TreeRootNode<T> : TreeNode<T>
    {
        public event Action<TreeNode<T>> NodeAdded;
        public event Action<TreeNode<T>, int> NodeInserted;
        public event Action<TreeNode<T>> NodeRemoved;
        /// <summary>
        /// Arguments are the moved node, old parent (possibly null), new parent and final index.
        /// </summary>
        public event Action<TreeNode<T>, TreeNode<T>, TreeNode<T>, int> NodeMoved;
        public event Action<TreeNode<T>, T, T> DataChanged;
        public TreeRootNode(T data) 
            : base(data) { }
        public TreeRootNode(T data, params TreeNode<T>[] children)
            : base(data, children) { }  
  
        /// <summary>
        /// These Invoke methods are public and check for subscribers, so raising with no handlers
        /// is a no-op.
        /// </summary>
        public void InvokeOnAddNode(TreeNode<T> node)
        {
            if (NodeAdded != null)
                NodeAdded(node);
        }
        public void InvokeOnInsertNode(TreeNode<T> node, int index)
        {
            if (NodeInserted != null)
                NodeInserted(node, index);
        }
        public void InvokeOnRemoveNode(TreeNode<T> node)
        {
            if (NodeRemoved != null)
                NodeRemoved(node);
        }
        public void InvokeOnDataChanged(TreeNode<T> node, T oldData, T newData)
        {
            if (DataChanged != null)
                DataChanged(node, oldData, newData );
        }
        public void InvokeOnMoveTo(TreeNode<T> movedNode, TreeNode<T> oldParent, TreeNode<T> newParent, int newIndex )
        {
            if (NodeMoved != null)
                NodeMoved(movedNode, oldParent, newParent, newIndex);
        }
    }
#endregion   
}
