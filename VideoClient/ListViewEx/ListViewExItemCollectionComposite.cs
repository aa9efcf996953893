/*
 * Merges several item collections into the one ListView item list that it is given. When a source
 * collection is added, the composite subscribes to that source's ListChanged event. It then asks
 * the source to build an item for each of its objects and appends those items. When a source is
 * removed or replaced, the handler is detached and every item whose Instance is one of that
 * source's objects is removed. While a source is attached, its add, change, delete and reset
 * events are mirrored onto the shared items in collection_ListChanged and raised again as the
 * composite's own ListChanged. The IList members operate on the list of sources, not on the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ListViewEx
{
	public class ListViewExItemCollectionComposite : IListViewExItemCollection
	{
		/// <summary>
		/// Holds the member source collections; every index in the IList members refers to a
		/// position here, not to a row in the list view.
		/// </summary>
		ArrayList collections = new ArrayList();
		ListViewEx listView;
		ListView.ListViewItemCollection itemCollection;

		public ListViewExItemCollectionComposite(ListViewEx listView, IListViewExItemCollection[] collections, ListView.ListViewItemCollection itemCollection)
		{
			this.listView = listView;
			this.itemCollection = itemCollection;
			AddRange(collections);
		}

		ListViewEx IListViewExItemCollection.ListView
		{
			get{return listView;}
		}

		/// <summary>
		/// Always throws, because items are built only by the member collections through their own
		/// createListViewItemForObject.
		/// </summary>
		public ListViewExItem createListViewItemForObject(ListViewEx listView, object obj)
		{
			throw new Exception("Это композитная коллекция, она сама не создаёт элементы.");
		}

		public event ListViewExItemCollectionChangedHandler ListChanged;

		private void OnListChanged(ListViewExItemCollectionChangedArgs args)
		{
			if (ListChanged != null)
				ListChanged(this, args);
		}

		/// <summary>
		/// For each object in the source, this finds the first item whose Instance is that same
		/// reference, which scans itemCollection once per object. Objects without an item are
		/// skipped and raise no ItemDeleted.
		/// </summary>
		private void удалитьЭлементыКоллекции(IListViewExItemCollection collection)
		{
			foreach (object obj in collection)
			{
				ListViewExItem item = itemCollection.Cast<ListViewExItem>().FirstOrDefault(i => i.Instance == obj);
				if (item != null)
				{
					itemCollection.Remove(item);
					OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, obj, String.Empty));
				}
			}
		}

		private void отвязаться(IListViewExItemCollection collection)
		{
			collection.ListChanged -= collection_ListChanged;
			удалитьЭлементыКоллекции(collection);
		}

		/// <summary>
		/// Each new item is appended to the end of itemCollection and updated only after Add, so
		/// its row exists when Update runs; one ItemAdded is raised per object.
		/// </summary>
		private void добавитьЭлементыКоллекции(IListViewExItemCollection collection)
		{
			foreach (object obj in collection)
			{
				ListViewExItem item = collection.createListViewItemForObject(listView, obj);
				itemCollection.Add(item);
				item.Update();
				OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, obj, String.Empty));
			}
		}

		private void привязаться(IListViewExItemCollection collection)
		{
			collection.ListChanged += collection_ListChanged;
			добавитьЭлементыКоллекции(collection);
		}

		/// <summary>
		/// The handler is detached around the forwarded call so the source's own ItemChanged event
		/// does not come back through collection_ListChanged, which would update the row again and
		/// raise a second ItemChanged from the composite.
		/// </summary>
		void IListViewExItemCollection.OnItemChanged(object obj, string propertyName)
		{
			foreach (IListViewExItemCollection collection in collections)
			{
				if (collection.Contains(obj))
				{
					collection.ListView.RefreshItem(obj);
					collection.ListChanged -= collection_ListChanged;
					collection.OnItemChanged(obj, propertyName);
					collection.ListChanged += collection_ListChanged;
				}
			}
		}

		public void AddRange(IListViewExItemCollection[] collections)
		{
			foreach (IListViewExItemCollection collection in collections)
				Add(collection);
		}

		/// <summary>
		/// Every element must be an IListViewExItemCollection; any other element type makes the
		/// cast throw.
		/// </summary>
		void IListViewExItemCollection.AddRange(ICollection value)
		{
			foreach (IListViewExItemCollection collection in value)
				Add(collection);
		}
		void IListViewExItemCollection.AddRange<T>(ICollection<T> value)
		{
			foreach (var elem in value)
			{
				IListViewExItemCollection collection = (IListViewExItemCollection)elem;
				Add(collection);
			}
		}

	#region IList<IListViewExItemCollection> Members

		public bool IsReadOnly{get{return collections.IsReadOnly;}}

		public IListViewExItemCollection this[int index]
		{
			get{return (IListViewExItemCollection)collections[index];}
			// The replaced source's items are removed, and the new source's items are appended at
			// the end of the list view, whatever the index is.
			set
			{
				отвязаться(this[index]);
				collections[index] = value;
				привязаться(value);
			}
		}

		object IList.this[int index]
		{
			get{return this[index];}
			set{this[index] = (IListViewExItemCollection)value;}
		}

		public void RemoveAt(int index)
		{
			отвязаться(this[index]);
			collections.RemoveAt(index);
		}

		/// <summary>
		/// Only the source list respects the index; the new source's rows are still appended at the
		/// end of itemCollection.
		/// </summary>
		public void Insert(int index, IListViewExItemCollection value)
		{
			collections.Insert(index, value);
			привязаться(value);
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, (IListViewExItemCollection)value);
		}

		/// <summary>
		/// Throws ArgumentException when the source is not a member.
		/// </summary>
		public void Remove(IListViewExItemCollection value)
		{
			int index = collections.IndexOf(value);
			if (index < 0)
				throw new ArgumentException();
			RemoveAt(index);
		}

		void IList.Remove(object value)
		{
			Remove((IListViewExItemCollection)value);
		}

		public bool Contains(IListViewExItemCollection value)
		{
			return collections.Contains(value);
		}

		bool IList.Contains(object value)
		{
			return Contains((IListViewExItemCollection)value);
		}

		/// <summary>
		/// Only the list view items are cleared; the sources stay in collections and remain
		/// subscribed.
		/// </summary>
		public void Clear()
		{
			itemCollection.Clear();
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.Reset, null, null));
		}

		public int IndexOf(IListViewExItemCollection value)
		{
			return collections.IndexOf(value);
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((IListViewExItemCollection)value);
		}

		/// <summary>
		/// The source's items are added before the source joins collections; the return value is
		/// the source's position in collections.
		/// </summary>
		public int Add(IListViewExItemCollection value)
		{
			привязаться(value);
			return collections.Add(value);
		}

		int IList.Add(object value)
		{
			return Add((IListViewExItemCollection)value);
		}

		public bool IsFixedSize{get{return collections.IsFixedSize;}}
	#endregion

	#region ICollection Members

		public bool IsSynchronized{get{return collections.IsSynchronized;}}
		public int Count{get{return collections.Count;}}
		public void CopyTo(Array array, int index)
		{
			collections.CopyTo(array, index);
		}
		public object SyncRoot{get{return collections.SyncRoot;}}

	#endregion

	#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable)collections).GetEnumerator();
		}

	#endregion

		/// <summary>
		/// Turns each event from a member source into the matching change on itemCollection, then
		/// raises the same kind of event from the composite.
		/// </summary>
		void collection_ListChanged(IListViewExItemCollection collection, ListViewExItemCollectionChangedArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					ListViewExItem newItem = collection.createListViewItemForObject(listView, e.Object);
					itemCollection.Add(newItem);
					newItem.Update();
					OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, e.Object, String.Empty));
					break;
				
				// Only the first item with the same Instance reference is updated.
				case ListChangedType.ItemChanged:
					foreach (ListViewExItem item in itemCollection)
						if (item.Instance == e.Object)
						{
							item.Update();
							OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, e.Object, String.Empty));
							break;
						}
					break;

				case ListChangedType.ItemDeleted:
					foreach (ListViewExItem item in itemCollection)
						if (item.Instance == e.Object)
						{
							// The loop must break right after Remove, because changing
							// itemCollection invalidates the running foreach enumerator.
							itemCollection.Remove(item);
							OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, e.Object, String.Empty));
							break;
						}
					break;

				// This works because TreeListViewItemCollection.Clear raises Reset before emptying
				// its list, so the source can still be enumerated here.
				case ListChangedType.Reset:
					удалитьЭлементыКоллекции(collection);
					break;
			}
		}
	}
}
