/*
 * Represents a list view row that is also a tree node. It knows its containing collection (and
 * therefore its depth), its own child collection, its expanded flag and whether it is the last of
 * its siblings. Expand inserts its direct children into the shared flat row list right after
 * itself. Collapse removes all descendant rows through the recursive RemoveFromList while the
 * nodes stay in the logical tree. UpdateChildrens keeps the child nodes matched to the item's
 * Instance when that Instance is enumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ListViewEx
{
	public class TreeListViewItem : ListViewExItem
	{
		TreeListViewItemCollection parentItemCollection;
		bool lastInBranch;
		TreeListViewItemCollection nodes;
		bool expanded;


		public TreeListViewItem(object obj, TreeListViewItemCollection parentItemCollection) : base(obj)
		{
			this.parentItemCollection = parentItemCollection;
		}


		/// <summary>
		/// Removes this row and all descendant rows from the flat ListView list; the nodes
		/// themselves remain in their NodesList.
		/// </summary>
		public void RemoveFromList()
		{
			if (parentItemCollection != null)
				parentItemCollection.base_Items_Remove(this);

			if (nodes != null)
				foreach (TreeListViewItem item in nodes.NodesList)
					item.RemoveFromList();
		}

		/// <summary>
		/// Works in two passes. First, children whose Tag is no longer in the enumerable, compared
		/// by reference, are collected and removed. Then objects that are not yet present are
		/// added. Collecting first is needed because NodesList cannot change while it is being
		/// enumerated, and Lazy allocates the list only when something must be removed.
		/// </summary>
		public void UpdateChildrens(TreeListView treeListView)
		{
			IEnumerable enumerable = Instance as IEnumerable;
			if (enumerable == null)
				return;

			if (Nodes != null)
			{
				Lazy<List<TreeListViewItem>> lazy = new Lazy<List<TreeListViewItem>>();

				foreach (TreeListViewItem item in Nodes.NodesList)
					if (!enumerable_Contains(enumerable, item.Tag))
						lazy.Value.Add(item);

				if (lazy.IsValueCreated)
				{
					foreach (TreeListViewItem item in lazy.Value)
						Nodes.RemoveItem(item);
				}
				// A node left with no children is marked collapsed.
				if (Nodes.Count < 1)
					expanded = false;
			}

			foreach (object obj in enumerable)
			{
				// The child collection is created only once the enumerable yields at least one
				// object.
				if (Nodes == null) CreateNodesCollection(treeListView);
				if (!Nodes.Contains(obj))
					Nodes.Add(obj);
			}
		}

		private bool enumerable_Contains(IEnumerable enumerable, object obj)
		{
			foreach (object item in enumerable)
				if (item == obj) return true;
			return false;
		}

		public void Collapse()
		{
			if (nodes == null || !expanded || parentItemCollection == null)
				return;

			expanded = false;
			bool selected = false;

			foreach (TreeListViewItem item in nodes.NodesList)
			{
				item.RemoveFromList();
				// If any hidden child was selected, the selection moves to this parent row.
				selected |= item.Selected;
				item.Selected = false;
			}

			if (selected)
				Selected = true;

			if (SubItems.Count > 0)
				SubItems[0].Invalidate();
		}

		public void Expand()
		{
			if (nodes == null || expanded || parentItemCollection == null)
				return;

			expanded = true;
			// Children go in NodesList order directly below this row.
			int index = parentItemCollection.base_Items_IndexOf(this) + 1;

			foreach (TreeListViewItem item in nodes.NodesList)
			{
				parentItemCollection.base_Items_Insert(index, item);
				index++;
				item.Update();
			}

			if (SubItems.Count > 0)
				SubItems[0].Invalidate();
		}

		public TreeListViewItemCollection ParentItemCollection {get{return parentItemCollection;}}

		/// <summary>
		/// Climbs through ParentItem until it reaches a collection at the given depth. For example,
		/// an item at depth 2 asked for depth 0 returns its top-level ancestor, and null is
		/// returned when no level matches.
		/// </summary>
		public TreeListViewItem FindParentWithIndent(int indent)
		{
			TreeListViewItem item = this;
			while (item != null)
			{
				if (item.ParentItemCollection.Indent == indent)
					break;
				item = item.ParentItemCollection.ParentItem;
			}

			return item;
		}


		public bool LastInBranch
		{            
			get { return lastInBranch; }
			set { lastInBranch = value; }
		}

		public TreeListViewItemCollection Nodes
		{
			get { return nodes; }
			set { nodes = value; }
		}

		public bool Expanded
		{
			get { return expanded; }
		}

		public int IndentPixels{get;set;}

		public void CreateNodesCollection(TreeListView treeListView)
		{
			// The child collection shares this item's flat row list and sits one depth level
			// deeper, with this item as its ParentItem.
			Nodes = new TreeListViewItemCollection(treeListView, ParentItemCollection.base_Items, ParentItemCollection.Indent + 1, this);
		}
	}
}
