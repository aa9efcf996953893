using System;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.ComponentModel.Design;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
	#region ListViewExItemCollectionComposite

	/// <summary> 	Выражает композицию привязанных коллекций к элементам отображаемого списка (ListView).	</summary>
	public class ListViewExItemCollectionComposite : IListViewExItemCollection
	{
		#region fields
		/// <summary>  ListView, в коллекцию элементов которого входит данная коллекция. </summary>
		private ListViewEx listView;

		/// <summary>  Коллекция объектов, с которыми работает данный объект.  </summary>
		/// <remarks>Композиция коллекций!</remarks>
		private ArrayList collections = new ArrayList();

		private ListView.ListViewItemCollection itemCollection;

		#endregion
		#region constructors

		public ListViewExItemCollectionComposite(ListViewEx listView, IListViewExItemCollection[] collections, ListView.ListViewItemCollection itemCollection)
		{
			this.listView = listView;
			this.itemCollection = itemCollection;
			this.AddRange(collections);
		}
		#endregion
		#region Events

		/// <summary>	Генерируется при изменении отображаемой коллекции. 	</summary>
		public event ListViewExItemCollectionChangedHandler ListChanged;
		#endregion


		#region IListViewExItemCollection Members
		/// <summary>  ListView, в коллекцию элементов которого входит данная коллекция.   </summary>
		ListViewEx IListViewExItemCollection.ListView
		{
			get
			{
				return listView;
			}
		}

		#endregion

		#region Methods

		private void OnListChanged(ListViewExItemCollectionChangedArgs args)
		{
			if (ListChanged != null)
			{
				ListChanged(this, args);
			}
		}

		/// <summary>
		/// Removes the first row bound to each object, comparing by reference, and stops at that
		/// match so the enumeration is not broken by the removal.
		/// </summary>
		private void удалитьЭлементыКоллекции(IListViewExItemCollection collection)
		{
			foreach (object obj in collection)
			{
				foreach (ListViewExItem item in itemCollection)
				{
					if (item.Instance == obj)
					{
						this.itemCollection.Remove(item);
						break;
					}
				}
			}
		}

		private void отвязаться(IListViewExItemCollection collection)
		{
			collection.ListChanged -= new ListViewExItemCollectionChangedHandler(collection_ListChanged);
			удалитьЭлементыКоллекции(collection);
		}

		private void добавитьЭлементыКоллекции(IListViewExItemCollection collection)
		{
			foreach (object obj in collection)
			{
				ListViewExItem item = ListViewExItemCollection.new_ListViewItem(obj, listView);
				this.itemCollection.Add(item);
				item.Update();
			}
		}

		private void привязаться(IListViewExItemCollection collection)
		{
			collection.ListChanged += new ListViewExItemCollectionChangedHandler(collection_ListChanged);
			добавитьЭлементыКоллекции(collection);
		}

		/// <summary>
		/// Passes the change to every member that holds obj. The handler is unhooked around the
		/// forward so that this composite does not also update the same row again through
		/// collection_ListChanged.
		/// </summary>
		void IListViewExItemCollection.OnItemChanged(object obj, string propertyName)
		{
			foreach (IListViewExItemCollection collection in collections)
			{
				if (collection.Contains(obj))
				{
					collection.ListView.RefreshItem(obj);
					collection.ListChanged -= new ListViewExItemCollectionChangedHandler(collection_ListChanged);
					collection.OnItemChanged(obj, propertyName);
					collection.ListChanged += new ListViewExItemCollectionChangedHandler(collection_ListChanged);
				}
			}
		}
		#endregion

		#region IList Members
		public void AddRange(IListViewExItemCollection[] collections)
		{
			foreach (IListViewExItemCollection collection in collections)
			{
				Add(collection);
			}
		}
		/// <summary>
		/// Throws InvalidCastException unless value really is an IListViewExItemCollection array.
		/// </summary>
		void IListViewExItemCollection.AddRange(ICollection value)
		{
			AddRange((IListViewExItemCollection[])value);
		}

		/// <summary>	true, если присутствует исключительный доступ к коллекции.	 </summary>
		public bool IsReadOnly
		{
			get
			{
				return collections.IsReadOnly;
			}
		}
		/// <summary>	Доступ к коллекции по индексу.	 </summary>
		public IListViewExItemCollection this[int index]
		{
			get
			{
				return (IListViewExItemCollection)collections[index];
			}
			// Order: the old member's rows are removed before the new member is attached and its
			// rows added.
			set
			{
				отвязаться(this[index]);
				collections[index] = value;
				привязаться(value);
				OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, index, index, null));
			}
		}

		/// <summary>	Доступ к коллекции по индексу.	 </summary>
		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (IListViewExItemCollection)value;
			}
		}
		/// <summary>	Удаляет значение по индексу.	 </summary>
		public void RemoveAt(int index)
		{
			// Raised before unhooking and removal, matching the order used in
			// ListViewExItemCollection.
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, index, index, null));
			отвязаться(this[index]);
			collections.RemoveAt(index);
		}

		/// <summary>	Вставляет значение в коллекцию по индексу.	 </summary>
		/// <param name="index">индекс, по которому значение будет вставленно в коллекцию</param>
		/// <param name="value">объект для вставки в коллекцию</param>
		public void Insert(int index, IListViewExItemCollection value)
		{
			// New rows are appended at the end of the list whatever the index is, and an
			// ItemChanged notice is raised rather than ItemAdded.
			collections.Insert(index, value);
			привязаться(value);
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, index, index, null));
		}

		/// <summary>	Вставляет значение в коллекцию по индексу.	 </summary>
		/// <param name="index">индекс, по которому значение будет вставленно в коллекцию</param>
		/// <param name="value">объект для вставки в коллекцию</param>
		void IList.Insert(int index, object value)
		{
			Insert(index, (IListViewExItemCollection)value);
		}

		/// <summary>	Удаляет значение из коллекции.	 </summary>
		/// <param name="value">объект для удаления из коллекции</param>
		/// <exception cref="ArgumentException">если переданное значение не найдено!</exception>
		public void Remove(IListViewExItemCollection value)
		{
			int index = collections.IndexOf(value);
			if (index < 0)
			{
				// Throws when the member collection is not part of this composite.
				throw new ArgumentException();
			}
			this.RemoveAt(index);
		}

		/// <summary>	Удаляет значение из коллекции.	 </summary>
		/// <param name="value">объект для удаления из коллекции</param>
		void IList.Remove(object value)
		{
			Remove((IListViewExItemCollection)value);
		}

		/// <summary>	Проверяет содержится ли значение в коллекции.	 </summary>
		/// <param name="value">значение для проверки на содержания</param>
		/// <returns>
		/// true, если элемент содержится в коллекции, в противном случае - false.
		/// </returns>
		public bool Contains(IListViewExItemCollection value)
		{
			return collections.Contains(value);
		}

		/// <summary>	Проверяет содержится ли значение в коллекции.	 </summary>
		/// <param name="value">значение для проверки на содержания</param>
		/// <returns>
		/// true, если элемент содержится в коллекции, в противном случае - false.
		/// </returns>
		bool IList.Contains(object value)
		{
			return Contains((IListViewExItemCollection)value);
		}



		/// <summary>
		/// Очищает коллекцию.
		/// </summary>
		public void Clear()
		{
			this.itemCollection.Clear();
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.Reset, 0, 0, null));
		}

		/// <summary>
		/// Выдает индекс, по которому находится value в коллекции.
		/// </summary>
		/// <param name="value">значение для проверки</param>
		/// <returns>индекс значаения в коллекции</returns>
		public int IndexOf(IListViewExItemCollection value)
		{
			return this.collections.IndexOf(value);
		}
		/// <summary>
		/// Выдает индекс, по которому находится value в коллекции.
		/// </summary>
		/// <param name="value">значение для проверки</param>
		/// <returns>индекс значаения в коллекции</returns>
		int IList.IndexOf(object value)
		{
			return IndexOf((IListViewExItemCollection)value);
		}



		/// <summary>
		/// Добавляет коллекцию в конец композиции.
		/// </summary>
		public int Add(IListViewExItemCollection value)
		{
			// Rows are added before the member is put in the list; the returned value is the
			// member's position, not a row index.
			привязаться(value);
			return this.collections.Add(value);
		}

		/// <summary>
		/// Добавляет коллекцию в конец композиции.
		/// </summary>
		int IList.Add(object value)
		{
			return Add((IListViewExItemCollection)value);
		}

		#endregion

		#region ICollection Members
		/// <summary>
		/// true, если размер коллекции фиксированный.
		/// </summary>
		public bool IsFixedSize
		{
			get
			{
				return collections.IsFixedSize;
			}
		}
		/// <summary>
		/// Возвращает, является ли доступ к коллекции синхронизированным (т.е. поточно-защищенным).
		/// </summary>
		public bool IsSynchronized
		{
			get { return this.collections.IsSynchronized; }
		}
		/// <summary>Количество элементов в коллекции.</summary>
		public int Count
		{
			get
			{
				return this.collections.Count;
			}
		}
		/// <summary>
		/// Копирует коллекцию в экземпляр класса Array начиная с элемента по заданному индексу.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			this.collections.CopyTo(array, index);
		}
		/// <summary>Получает объект, используемый для синхронизации доступа к коллекции.</summary>
		public object SyncRoot
		{
			get { return collections.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return this.collections.GetEnumerator();
		}

		#endregion

		#region event seting
		/// <summary>
		/// Turns a member's change into row changes. ItemDeleted and Reset depend on the member
		/// raising the event before it removes anything, because the deleted object is read back by
		/// index.
		/// </summary>
		private void collection_ListChanged(IListViewExItemCollection collection, ListViewExItemCollectionChangedArgs e)
		{
			switch (e.ListChangedType)
			{
				// New rows are appended at the end of the list, not at the member's index.
				case ListChangedType.ItemAdded:
					ListViewExItem item = ListViewExItemCollection.new_ListViewItem(collection[e.NewIndex], listView);
					this.itemCollection.Add(item);
					item.Update();
					break;
				case ListChangedType.ItemChanged:
					object obj = collection[e.NewIndex];
					foreach (ListViewExItem item2 in itemCollection)
					{
						if (item2.Instance == obj)
						{
							item2.Update();
							break;
						}
					}
					break;
				case ListChangedType.ItemDeleted:
					object obj0 = collection[e.NewIndex];
					foreach (ListViewExItem item2 in itemCollection)
					{
						if (item2.Instance == obj0)
						{
							itemCollection.Remove(item2);
							break;
						}
					}
					break;
			    // The member still holds its objects when Reset is raised, so their rows can be
			    // found and removed.
			    case ListChangedType.Reset:
					удалитьЭлементыКоллекции(collection);
					break;
			}
		}
		#endregion
	}
	#endregion


}
