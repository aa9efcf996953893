/*
 * Represents one level of the tree. The list field holds this level's nodes in logical order,
 * sorted by the view's Comparer when one is set. base_Items is the single flat ListView row
 * collection shared by every level and holds only the rows currently shown. New items are built
 * through new_TreeViewItem, which creates the whole subtree at once for enumerable objects. Add,
 * Insert, Remove and the indexer keep list, the visible rows and the LastInBranch flags in step,
 * and each raises ListChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ListViewEx
{
	public class TreeListViewItemCollection : IListViewExItemCollection
	{

		internal ListView.ListViewItemCollection base_Items { get; private set; }

		private List<TreeListViewItem> list;
		private TreeListView treeListView;

		private int indent;
		public int Indent{get{return indent;}}

		public ICollection NodesList{get{return list;}}

		private TreeListViewItem parentItem;
		public TreeListViewItem ParentItem{get{return parentItem;}}

		public TreeListViewItemCollection(TreeListView treeListView, ListView.ListViewItemCollection collection, int indent, TreeListViewItem parentItem)
		{
			this.treeListView = treeListView;
			this.base_Items = collection;
			this.indent = indent;
			this.parentItem = parentItem;
			list = new List<TreeListViewItem>();
		}

		/// <summary>
		/// Passed as the factory to ListViewExItemCollection.createListViewItemForObject so that
		/// created items are TreeListViewItem objects bound to this level.
		/// </summary>
		private ListViewExItem new_TreeViewItem(object obj)
		{
			TreeListViewItem item = new TreeListViewItem(obj, this);
			item.UseItemStyleForSubItems = treeListView.UseItemStyleForSubItems;
			
			AddNodes(item);
			
			return item;
		}

		/// <summary>
		/// Builds the subtree eagerly through addInternal, which touches only the child list and
		/// not base_Items, so children stay hidden until Expand. The last child added is flagged
		/// here because markLastInBranch is not called on this path.
		/// </summary>
		private void AddNodes(TreeListViewItem item)
		{
			var enumerable = item.Tag as IEnumerable;
			if (enumerable == null)
				return;

			item.CreateNodesCollection(treeListView);

			TreeListViewItem item1 = null;

			foreach (object obj in enumerable)
				item1 = item.Nodes.addInternal(obj).Item1;

			if (item1 != null)
				item1.LastInBranch = true;
		}

		/// <summary>
		/// Clears every flag, then marks the final sibling and invalidates it so its connector
		/// lines are redrawn.
		/// </summary>
		protected void markLastInBranch()
		{
			TreeListViewItem lastItem = null;
			foreach (TreeListViewItem item in list)
			{
				item.LastInBranch = false;
				lastItem = item;
			}

			if (lastItem != null)
			{
				lastItem.LastInBranch = true;
				lastItem.Invalidate();
			}
		}

		protected void OnListChanged(ListViewExItemCollectionChangedArgs args)
		{
			if (ListChanged != null)
				ListChanged(this, args);
		}

		public event ListViewExItemCollectionChangedHandler ListChanged;
		
		public void AddRange(ICollection value)
		{
			foreach (var x in value)
				Add(x);
		}
		public void AddRange<T>(ICollection<T> value)
		{
			foreach (var x0 in value)
			{
				object x = x0;
				Add(x);
			}
		}

		public void OnItemChanged(object obj, string propertyName)
		{
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, obj, propertyName));
		}

		public ListViewEx ListView
		{
			get { return treeListView; }
		}

		public ListViewExItem createListViewItemForObject(ListViewEx listView, object obj)
		{
			return ListViewExItemCollection.createListViewItemForObject(listView, obj, new_TreeViewItem);
		}

	#region IList Members

		public bool IsReadOnly{ get{ return false; }}

		public object this[int index]
		{
			get{return list[index].Tag;}
			set
			{
				// index0 is the old item's row position, or -1 if it is not shown, in which case
				// the new item is stored only in list.
				int index0 = 0;
				if (index < list.Count)
				{
					TreeListViewItem item = list[index];
					index0 = base_Items.IndexOf(item);
					item.RemoveFromList();
				}

				TreeListViewItem newItem = (TreeListViewItem)createListViewItemForObject(treeListView, value);
				if (index0 >= 0)
					base_Items.Insert(index0, newItem);
				list[index] = newItem;
				newItem.Update();
				markLastInBranch();
				OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, value, null));
			}
		}

		public void RemoveAt(int index)
		{
			TreeListViewItem item = list[index];
			Remove(item);
		}

		public void Insert(int index, object value)
		{
			// An index past the end falls back to Add. Otherwise the new row takes the old item's
			// row, pushing that item down.
			if (index >= list.Count)
			{
				Add(value);
				return;
			}

			TreeListViewItem item = list[index];
			int index0 = base_Items.IndexOf(item);

			TreeListViewItem newItem = (TreeListViewItem)createListViewItemForObject(treeListView, value);
			if (index0 >= 0)
				base_Items.Insert(index0, newItem);
			list.Insert(index, newItem);

			newItem.Update();
			markLastInBranch();
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, value, null));
		}

		public void Remove(object value)
		{
			foreach (TreeListViewItem item in list)
				if (ListViewExItemCollection.equals(item.Tag, value))
				{
					RemoveItem(item);
					return;
				}
		}

		/// <summary>
		/// ItemDeleted is raised before removal so that handlers such as the composite can still
		/// find the row by Instance.
		/// </summary>
		public void RemoveItem(TreeListViewItem item)
		{
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, item.Tag, null));
			list.Remove(item);
			item.RemoveFromList();
			markLastInBranch();
		}

		internal void base_Items_Remove(TreeListViewItem item)
		{
			base_Items.Remove(item);
		}

		internal void base_Items_Insert(int index, TreeListViewItem item)
		{
			base_Items.Insert(index, item);
		}

		internal int base_Items_IndexOf(TreeListViewItem item)
		{
			return base_Items.IndexOf(item);
		}

		public bool Contains(object value)
		{
			foreach (TreeListViewItem item in list)
				if (ListViewExItemCollection.equals(item.Tag, value))
					return true;

			return false;
		}

		public void Clear()
		{
			// Reset is raised while list still holds the nodes, so handlers can enumerate them. A
			// nested level removes only its own rows and their descendants, while the top level
			// clears the whole flat list.
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.Reset, null, null));
			if (parentItem != null)
				foreach (TreeListViewItem item in list.ToArray())
					item.RemoveFromList();
			list.Clear();	
			try
			{
				if (parentItem == null)
					base_Items.Clear();
			}
			catch{}
		}

		public int IndexOf(object value)
		{
			foreach (TreeListViewItem item in list)
				if (ListViewExItemCollection.equals(item.Tag, value))
					return list.IndexOf(item);
			return -1;
		}

		public int Add(object value)
		{
			var tuple = addInternal(value);
			TreeListViewItem item = tuple.Item1;
			int index = tuple.Item2;
			TreeListViewItem parent = item.ParentItemCollection.ParentItem;

			// A nested item gets a row only when its parent is shown and expanded. Its row is
			// placed after the parent and after all visible rows of the siblings that come before
			// it.
			if (parent != null)
			{
				if (parent.Index >= 0 && parent.Expanded)
				{
					int index2 = parent.Index + 1 + calcVisibleNodes(parent.Nodes, item);
					base_Items.Insert(index2, item);
				}
			}
			else
				base_Items.Insert(calcVisibleNodes(this, item), item);

			item.Update();
			markLastInBranch();
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, value, null));
			// The returned index is the position in list, not the row position in the ListView.
			return index;
		}

		/// <summary>
		/// рекурсивный расчет соего индекса в коллекции treeListView.Items
		/// </summary>
		private int calcVisibleNodes(TreeListViewItemCollection nodes, TreeListViewItem wandetItem)
		{
			// Counts the visible rows that come before wandetItem. Each preceding sibling counts
			// as 1 if it is shown, plus its expanded subtree. For example, A expanded with two
			// shown children and then B give 4 rows before C. Passing null counts the whole level.
			if (nodes == null)
				return 0;

			int index = 0;
			foreach (TreeListViewItem item in nodes.NodesList)
			{
				if (item == wandetItem)
					return index;
				if (item.Index >= 0)
					index++;
				if (item.Expanded)
					index += calcVisibleNodes(item.Nodes, null);
			}

			return index;
		}

		private Tuple<TreeListViewItem, int> addInternal(object value)
		{
			TreeListViewItem item = (TreeListViewItem)createListViewItemForObject(treeListView, value);
			int index = Count;
			// The new node goes before the first existing node that compares greater, so equal
			// keys keep insertion order. For example, instances [1,3,5] with value 3 give index 2.
			if (treeListView.Comparer != null)
			{
				for (int i = 0; i < Count; i++)
					if (treeListView.Comparer.Compare(list[i].Instance, value) > 0)
					{
						index = i;
						break;
					}
				list.Insert(index, item);
			}
			else
				list.Add(item);

			item.Update();
			return new Tuple<TreeListViewItem, int>(item, index);
		}

		public bool IsFixedSize{ get{ return false; } }
	#endregion

	#region ICollection Members

		public bool IsSynchronized{get{return false;}}
		public int Count{get{return list.Count;}}
		public void CopyTo(Array array, int index){throw new NotSupportedException();}
		public object SyncRoot{get{return list;}}

	#endregion

	#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return new ListViewExItemCollectionEnumerator(list.GetEnumerator());
		}

	#endregion
	}
}
