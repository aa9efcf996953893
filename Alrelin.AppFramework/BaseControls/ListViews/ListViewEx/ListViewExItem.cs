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
using MyMenu;
using System.Windows.Forms.Design;

namespace ListViewEx
{
	/// <summary>
	/// List row bound to one business object held in Tag; each column is a ListViewExSubItem that
	/// reads one property of that object (or of a nested object) and formats it.
	/// </summary>
	public class ListViewExItem : ListViewItem
	{
		private ListViewExSubItemCollection subItems;

		/// <summary>
		/// The base row is created with one placeholder subitem, so SubItems[0] always exists and
		/// can be replaced by the column-0 subitem without an Add.
		/// </summary>
		public ListViewExItem(object obj)
			: base(new ListViewExSubItem[] { new ListViewExSubItem(null, null, string.Empty) }, -1)
		{
			// The wrapper shares the base SubItems list, so changes made through either one are
			// seen by both; only the wrapper sets Owner on new subitems.
			this.subItems = new ListViewExSubItemCollection(this, base.SubItems);
			this.Tag = obj;
			this.subItems[0].Owner = this;
			// Off so that each subitem keeps its own ForeColor, for example grey for read-only
			// properties.
			this.UseItemStyleForSubItems = false;
		}

		public object Instance
		{
			get { return this.Tag; }
			// Each subitem re-reads only its cached value, converter, editor and tooltip here;
			// Text is not recomputed until Update is called. The subitems keep the instance given
			// when they were built, which for dotted column paths is a nested object and not this
			// Tag.
			set
			{
				this.Tag = value;
				foreach (ListViewExSubItem subItem in subItems)
				{
					subItem.получитьConvertorEditorValue();
				}
			}
		}

		new public ListViewEx ListView
		{
			get { return (ListViewEx)base.ListView; }
		}

		new public ListViewExSubItemCollection SubItems
		{
			get { return this.subItems; }
		}

		/// <summary> Repaints the row. </summary>
		public void Invalidate()
		{
			if (this.ListView != null)
			{
				this.ListView.Invalidate(this.Bounds);
			}
		}

		/// <summary>
		/// Recomputes every cell's text from the bound object, then applies row colour and icon.
		/// Colour runs after the subitems because printValue resets each subitem's ForeColor.
		/// </summary>
		public void Update()
		{
			foreach (ListViewExSubItem subItem in this.SubItems)
			{
				subItem.Update();
			}
			this.SetColor(this.Instance as IУправлениеЦветом);
			this.SetIcon(this.Instance as IУправлениеИконкой);
		}

		/// <summary>
		/// Only re-triggers repaint of the cells and reapplies colour and icon; cell text is not
		/// recomputed, so use Update after the object's values change.
		/// </summary>
		public void Refresh()
		{
			foreach (ListViewExSubItem subItem in this.SubItems)
			{
				subItem.Refresh();
			}
			this.SetColor(this.Instance as IУправлениеЦветом);
			this.SetIcon(this.Instance as IУправлениеИконкой);
		}
		/// <summary>
		/// An object without icon control falls back to the list's default icon; the index is
		/// assigned only when it differs, which avoids needless redraws.
		/// </summary>
		private void SetIcon(IУправлениеИконкой управлениеИконкой)
		{
			if (управлениеИконкой == null)
			{
				this.getIconByDefault();
				return;
			}
			if (this.ImageIndex != управлениеИконкой.ImageIndex)
			{
				this.ImageIndex = управлениеИконкой.ImageIndex;
			}
		}
		private void getIconByDefault()
		{
			// No default icon when the row is not yet in a list, the list has no small image list,
			// or the default index is -1.
			if (this.ListView == null || this.ListView.SmallImageList == null || this.ListView.ИконкаПоУмолчанию == -1)
			{
				return;
			}
			if (this.ImageIndex != this.ListView.ИконкаПоУмолчанию)
			{
				this.ImageIndex = this.ListView.ИконкаПоУмолчанию;
			}
		}
		/// <summary>
		/// The list's ForeColor is passed in as the base colour the object may return unchanged.
		/// Nothing happens before the row is added to a list.
		/// </summary>
		private void SetColor(IУправлениеЦветом управлениеЦветом)
		{
			if (управлениеЦветом == null || this.ListView == null)
			{
				return;
			}
			Color цвет = управлениеЦветом.getColor(this.ListView.ForeColor);
			if (цвет != this.ForeColor)
			{
				this.ForeColor = цвет;
				// Assigning Text to itself forces the row to be redrawn with the new colour.
				this.Text = this.Text;
			}
		}

		/// <summary>
		/// Typed view over the base subitem list. Every insertion path (indexer, Add, Insert) sets
		/// Owner to this row, because subitems need their owner to refresh and to find the list as
		/// service provider.
		/// </summary>
		public class ListViewExSubItemCollection : IList
		{
			private ListViewSubItemCollection list;
			private ListViewExItem listViewItem;

			public ListViewExSubItemCollection(ListViewExItem listViewItem, ListViewSubItemCollection list)
			{
				this.listViewItem = listViewItem;
				this.list = list;
			}

			public ListViewExSubItem this[int index]
			{
				get
				{
					// Throws InvalidCastException if a plain ListViewSubItem was put into the base
					// list directly.
					return (ListViewExSubItem)this.list[index];
				}
				set
				{
					value.Owner = this.listViewItem;
					this.list[index] = value;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return this.list.IsReadOnly;
				}
			}

			#region IList Members

			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					this[index] = (ListViewExSubItem)value;
				}
			}

			public void RemoveAt(int index)
			{
				this.list.RemoveAt(index);
			}

			public void Insert(int index, ListViewExSubItem subItem)
			{
				subItem.Owner = this.listViewItem;
				this.list.Insert(index, subItem);
			}

			void System.Collections.IList.Insert(int index, object value)
			{
				this.Insert(index, (ListViewExSubItem)value);
			}

			public void Remove(ListViewExSubItem subItem)
			{
				this.list.Remove(subItem);
			}

			/// <summary>
			/// The untyped Remove, Contains and IndexOf pass straight to the base list with no
			/// cast, so any object is accepted and simply not found.
			/// </summary>
			void System.Collections.IList.Remove(object value)
			{
				((IList)this.list).Remove(value);
			}

			public bool Contains(ListViewExSubItem subItem)
			{
				return this.list.Contains(subItem);
			}

			bool System.Collections.IList.Contains(object value)
			{
				return ((IList)this.list).Contains(value);
			}

			public void Clear()
			{
				this.list.Clear();
			}

			public int IndexOf(ListViewExSubItem subItem)
			{
				return this.list.IndexOf(subItem);
			}

			int System.Collections.IList.IndexOf(object value)
			{
				return ((IList)this.list).IndexOf(value);
			}

			public ListViewExSubItem Add(ListViewExSubItem subItem)
			{
				subItem.Owner = this.listViewItem;
				return (ListViewExSubItem)this.list.Add(subItem);
			}

			/// <summary>
			/// Returns the position found by searching after the add, not the value returned by the
			/// base list.
			/// </summary>
			int System.Collections.IList.Add(object value)
			{
				return this.IndexOf(this.Add((ListViewExSubItem)value));
			}

			public void AddRange(ListViewExSubItem[] subItems)
			{
				foreach (ListViewExSubItem subItem in subItems)
				{
					this.Add(subItem);
				}
			}

			bool IList.IsFixedSize
			{
				get
				{
					return ((IList)this.list).IsFixedSize;
				}
			}

			#endregion

			#region ICollection Members

			bool System.Collections.ICollection.IsSynchronized
			{
				get
				{
					return ((ICollection)this.list).IsSynchronized;
				}
			}

			public int Count
			{
				get
				{
					return this.list.Count;
				}
			}

			void System.Collections.ICollection.CopyTo(Array array, int index)
			{
				((ICollection)this.list).CopyTo(array, index);
			}

			public object SyncRoot
			{
				get
				{
					return ((ICollection)this.list).SyncRoot;
				}
			}

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable)this.list).GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// One cell: shows the property described by propertyDescriptor on instance. The property
		/// name is the column's path, which may be dotted; an empty name shows instance.ToString().
		/// </summary>
		public class ListViewExSubItem : ListViewItem.ListViewSubItem
		{
			private string propertyName;
			private object instance;
			private PropertyDescriptor propertyDescriptor;
			private ListViewExItem owner;
			private string toolTip = string.Empty;

			public delegate bool acceptChangesHandler(ListViewExSubItem subItem);

			/// <summary>
			/// Converter, editor, value and tooltip are cached at once; a null instance or
			/// descriptor leaves them all empty.
			/// </summary>
			public ListViewExSubItem(object instance, PropertyDescriptor propertyDescriptor, string propertyName)
			{
				this.instance = instance;
				this.propertyDescriptor = propertyDescriptor;
				this.propertyName = propertyName;
				this.получитьConvertorEditorValue();
			}

			public string PropertyName
			{
				get { return this.propertyName; }
			}
			public object Instance
			{
				get { return this.instance; }
			}
			public ListViewExItem Owner
			{
				get
				{
					return this.owner;
				}
				set
				{
					this.owner = value;
				}
			}

			private TypeConverter _Converter;
			private TypeConverter Converter { get { return this._Converter; } }

			private UITypeEditor _Editor;
			private UITypeEditor Editor { get { return this._Editor; } }

			private object _propertyValue;
			private object PropertyValue { get { return this._propertyValue; } }

			public string ToolTip { get { return this.toolTip; } }

			/// <summary> The text the list draws for the cell. </summary>
			public string InternalText { get { return this.Text; } }

			/// <summary> Shown greyed in an empty cell: the property's [Watermark] text. </summary>
			public string WatermarkText
			{
				get
				{
					WatermarkAttribute watermark = this.propertyDescriptor == null ? null : (WatermarkAttribute)this.propertyDescriptor.Attributes[typeof(WatermarkAttribute)];
					return watermark == null ? string.Empty : watermark.WatermarkText;
				}
			}

			/// <summary> The column of this cell in its row; -1 before it is put in a row. </summary>
			public int Index { get { return this.Owner == null ? -1 : this.Owner.SubItems.IndexOf(this); } }

			/// <summary> A writable property with a drop-down editor gets a button at the cell's right edge. </summary>
			public bool ShowDropDownButton
			{
				get
				{
					return this.Editor != null && this.propertyDescriptor != null && !this.propertyDescriptor.IsReadOnly
						&& this.Editor.GetEditStyle(this.createContext()) == UITypeEditorEditStyle.DropDown;
				}
			}

			/// <summary> Repaints only this cell. </summary>
			public void Invalidate()
			{
				if (this.Owner != null && this.Owner.ListView != null)
				{
					this.Owner.ListView.Invalidate(this.Owner.ListView.GetSubItemBounds(this.Owner, this.Index));
				}
			}

			/// <summary>
			/// The drop-down button: the cell's editor runs with its control shown through the
			/// browser service (right-aligned to the cell) instead of the list's editor service.
			/// A change is reported to the list's collection here, as the list's editor path does.
			/// </summary>
			public bool processUITypeBrowser(IWindowsFormsBrowserService browser)
			{
				bool changed = this.processUITypeEditor(new BrowserEditorService(browser, this.Owner != null ? this.Owner.ListView : null), subItem => true);
				if (changed && this.Owner?.ListView != null)
					this.Owner.ListView.Items.OnItemChanged(this.Instance, this.PropertyName);
				return changed;
			}

			private class BrowserEditorService : IServiceProvider, IWindowsFormsEditorService
			{
				private readonly IWindowsFormsBrowserService browser;
				private readonly ListViewEx listView;
				public BrowserEditorService(IWindowsFormsBrowserService browser, ListViewEx listView)
				{
					this.browser = browser;
					this.listView = listView;
				}
				public object GetService(Type serviceType)
				{
					return serviceType == typeof(IWindowsFormsEditorService) ? this : (listView != null ? listView.GetService(serviceType) : null);
				}
				public void DropDownControl(Control control) { browser.DropDownControl(control); }
				public void CloseDropDown() { browser.CloseDropDown(); }
				public DialogResult ShowDialog(Form dialog) { return listView.ShowDialog(dialog); }
			}

			/// <summary>
			/// Reloads the cache from the bound object. Every field is cleared first, so a failed
			/// lookup never leaves old data behind. Order matters: the value is read first because
			/// the converter and editor fallbacks look it up by value type.
			/// </summary>
			public void получитьConvertorEditorValue()
			{
				this._propertyValue = null;
				this._Converter = null;
				this._Editor = null;
				this.toolTip = string.Empty;
				if (this.propertyDescriptor == null || this.Instance == null)
				{
					return;
				}
				this._propertyValue = this.propertyDescriptor.GetValue(this.Instance);
				this._Converter = this.propertyDescriptor.Converter;
				// Plain enum converters are swapped for myEnumConverter so that underscores show
				// as spaces and invalid values show as empty text. The exact type test leaves
				// custom EnumConverter subclasses alone.
				if (_Converter.GetType() == typeof(EnumConverter))
				{
					_Converter = new myEnumConverter(this.propertyDescriptor.PropertyType);
				}
				// A base TypeConverter or ReferenceConverter gives no useful text, so the
				// converter of the runtime value is tried instead; a null value has no runtime
				// type, and the property's own converter stays.
				if ((this._Converter == null || IsNullConvertor(this._Converter)) && this.PropertyValue != null)
				{
					this._Converter = TypeDescriptor.GetConverter(this.PropertyValue);
				}
				this._Editor = (UITypeEditor)this.propertyDescriptor.GetEditor(typeof(UITypeEditor));
				if (this._Editor == null && this.PropertyValue != null)
				{
					this._Editor = (UITypeEditor)TypeDescriptor.GetEditor(this.PropertyValue, typeof(UITypeEditor));
				}
				// When there is no declared editor but the converter lists standard values, a
				// drop-down editor over those values is used.
				if (this._Editor == null && this._Converter != null && _Converter.GetStandardValuesSupported(createContext()))
				{
					this._Editor = new StandardValuesEditor(_Converter);
				}
				// A value that supplies its own tooltip wins over the property's Description
				// attribute.
				IToolTipGetter toolTipGetter = this._propertyValue as IToolTipGetter;
				if (toolTipGetter == null)
				{
					this.toolTip = this.propertyDescriptor.Description;
				}
				else
				{
					this.toolTip = toolTipGetter.GetToolTip();
				}
			}

			/// <summary>
			/// Recomputes the cell text. Hidden (non-browsable) properties keep their text
			/// unchanged.
			/// </summary>
			public void Update()
			{
				if (this.UpdateAndNotRedraw())
				{
					this.Refresh();
				}
			}

			/// <summary> Update without the repaint, for a caller that repaints the cell itself; true when the text was set. </summary>
			public bool UpdateAndNotRedraw()
			{
				this.получитьConvertorEditorValue();
				if (this.Instance == null)
				{
					return false;
				}
				if (this.PropertyName == string.Empty)
				{
					this.Text = this.Instance.ToString();
				}
				else
				{
					if (propertyDescriptor != null && !propertyDescriptor.IsBrowsable)
					{
						return false;
					}
					this.printValue();
				}
				return true;
			}
			
			/// <summary>
			/// Toggling Focused off and on forces the row to repaint. It needs Owner to be set,
			/// otherwise a NullReferenceException is thrown.
			/// </summary>
			public void Refresh()
			{
				if (this.Owner.Focused)
				{
					this.Owner.Focused = false;
				}
				this.Owner.Focused = true;
			}

			/// <summary>
			/// Opens the property's editor on the cached value. The result is written back only if
			/// acceptChanges approves; the whole row is then updated. Returns false for read-only
			/// properties, missing editors or a refused change.
			/// </summary>
			public bool processUITypeEditor(IServiceProvider serviceProvider, acceptChangesHandler acceptChanges)
			{
				if (Instance == null || this.propertyDescriptor == null || this.propertyDescriptor.IsReadOnly)
				{
					return false;
				}
				UITypeEditor editor = this.Editor;
				if (editor == null)
				{
					return false;
				}
				// EditValue may return the same value when the user cancels; it is still written
				// back if acceptChanges agrees.
				object originalValue = editor.EditValue(this.createContext(), serviceProvider, this.PropertyValue);
				if (acceptChanges(this))
				{
					propertyDescriptor.SetValue(instance, originalValue);
					this.Owner.Update();
					return true;

				}
				else
				{
					return false;
				}
			}


			/// <summary>
			/// Lets the editor draw a preview (for example a colour swatch) at the left of rect. Returns
			/// the width it took, 0 when the editor cannot paint.
			/// </summary>
			public int PaintValue(Graphics g, Rectangle rect)
			{
				if (Instance == null || this.propertyDescriptor == null || !this.propertyDescriptor.IsBrowsable)
				{
					return 0;
				}
				UITypeEditor editor = this.Editor;
				if (editor == null)
				{
					return 0;
				}
				TypeDescriptorContext context = this.createContext();
				if (!editor.GetPaintValueSupported(context))
				{
					return 0;
				}
				// The preview takes a 20 pixel box at the cell's left, as in a property grid; the
				// text is drawn after it.
				Rectangle box = new Rectangle(rect.X + 1, rect.Y + 1, 20, rect.Height - 3);
				PaintValueEventArgs e_ = new PaintValueEventArgs(context, this.PropertyValue, g, box);
				editor.PaintValue(e_);
				g.DrawRectangle(SystemPens.WindowText, box);
				return box.Width + 1;
			}
			
			
			/// <summary>
			/// Read-only properties are shown in GrayText. Text comes from the converter under the
			/// application's current culture when it can produce strings, otherwise from ToString;
			/// a null value gives an empty string.
			/// </summary>
			private void printValue()
			{
				TypeConverter convertor = this.Converter;
				TypeDescriptorContext context = this.createContext();
				this.ForeColor = this.propertyDescriptor != null && this.propertyDescriptor.IsReadOnly ? SystemColors.GrayText : SystemColors.ControlText;
				if (convertor != null && convertor.CanConvertTo(context, typeof(string)) && !IsNullConvertor(convertor))
				{
					this.Text = (string)convertor.ConvertTo(context, Application.CurrentCulture, this.PropertyValue, typeof(string));
				}
				else
				{
					this.Text = this.PropertyValue != null ? this.PropertyValue.ToString() : string.Empty;
				}
			}

			/// <summary>
			/// True for the generic TypeConverter and ReferenceConverter, which give no meaningful
			/// formatting for display.
			/// </summary>
			private bool IsNullConvertor(TypeConverter convertor)
			{
				Type type = convertor.GetType();
				return type == typeof(TypeConverter) || type == typeof(ReferenceConverter);
			}
			/// <summary>
			/// The owning list acts as the service provider, so editors can find UI services from
			/// it; before an owner is set, the context has no services.
			/// </summary>
			private TypeDescriptorContext createContext()
			{
				IServiceProvider serviceProvider = Owner != null ? Owner.ListView: null;
				return new TypeDescriptorContext(Instance, propertyDescriptor, serviceProvider);
			}
		}

	}

	/// <summary>
	/// Change notice that also carries the name of the changed property; null when the whole item
	/// changed.
	/// </summary>
	public class ListViewExItemCollectionChangedArgs: ListChangedEventArgs
	{
		string propertyName;
		public string PropertyName
		{
			get
			{
				return propertyName;
			}
		}
		/// <summary> The bound object the change is about. </summary>
		public object Object { get; internal set; }
		public ListViewExItemCollectionChangedArgs(ListChangedType listChangedType, object obj, string propertyName)
			: base(listChangedType, -1)
		{
			this.Object = obj;
			this.propertyName = propertyName;
		}
		public ListViewExItemCollectionChangedArgs(
			  ListChangedType listChangedType,
			  int newIndex,
			  int oldIndex,
			  string propertyName
		): 
			base(listChangedType, newIndex, oldIndex)
		{
			this.propertyName = propertyName;
		}
	}

	///  Выражает коллекцию элементов отображаемого списка (ListView) привязанных к объектам. Генерирует события при изменении коллекции.
	public class ListViewExItemCollection :IListViewExItemCollection
	{
		#region Fields

		/// <summary>	Коллекция элементов ListView. </summary>
		private ListView.ListViewItemCollection collection;

		/// <summary> ListView, в коллекцию которого входит данная коллекция. </summary>
		private ListViewEx listView;

		#endregion

		#region Smbs

		/// <summary> ListView, в коллекцию которого входит данная коллекция.	</summary>
		ListViewEx IListViewExItemCollection.ListView
		{
			get
			{
				return this.listView;
			}
		}

		/// <summary>	true, если присутствует исключительный доступ к коллекции. 	</summary>
		public bool IsReadOnly
		{
			get
			{
				return collection.IsReadOnly;
			}
		}
		/// <summary>	true, если размер коллекции фиксированный. 	</summary>
		public bool IsFixedSize
		{
			get
			{
				return ((IList)collection).IsFixedSize;
			}
		}
		/// <summary>	Количество элементов в коллекции. 	</summary>
		public int Count
		{
			get { return collection.Count; }
		}
		/// <summary>  Получает объект, используемый для синхронизации доступа к коллекции.  </summary>
		public object SyncRoot
		{
			get { return ((ICollection)collection).SyncRoot; }
		}
		/// <summary>  Возвращает, является ли доступ к коллекции синхронизированным (т.е. поточно-защищенным).  </summary>
		public bool IsSynchronized
		{
            get { return ((ICollection)collection).IsSynchronized; }
		}
		#endregion

		#region Events

		/// <summary>	Генерируется при изменении отображаемой коллекции.	</summary>
		public event ListViewExItemCollectionChangedHandler ListChanged;

		#endregion

		#region Methods

        /// <summary> Генерирует событие  ListChanged.	</summary>
		/// <param name="args">Atributs of event </param>
		private void OnListChanged(ListViewExItemCollectionChangedArgs args)
		{
			if (this.ListChanged != null)
			{
				this.ListChanged(this, args);
			}
		}
		/// <summary> Создает пункт отображаемой коллекции.</summary>
		/// <param name="object">Объект - источник данных для нового пункта.</param>
		/// <param name="listView">ListView, коллекцию которого отображает данный пункт.</param>
		/// <returns>Пункт отображаемой коллекции.</returns>
		internal static ListViewExItem new_ListViewItem(object obj, ListViewEx listView)
		{
			return createListViewItemForObject(listView, obj, o => new ListViewExItem(o));
		}
		public ListViewExItem createListViewItemForObject(ListViewEx listView, object obj)
		{
			return new_ListViewItem(obj, listView);
		}
		/// <summary> The row comes from newItem (a tree list makes its own rows); its cells are bound to the columns here. </summary>
		public static ListViewExItem createListViewItemForObject(ListViewEx listView, object obj, Func<object, ListViewExItem> newItem)
		{
            PropertyDescriptorCollection properties = getProperties(obj, null, listView);
			ListViewExItem item = newItem(obj);
			foreach (ColumnHeaderEx column in listView.Columns)
			{
				object instance = obj;
				// instance is passed by ref: for a path such as "a.b" it ends up as the value of
				// a, and the subitem binds to that nested object.
				System.ComponentModel.PropertyDescriptor property = getProperty(ref instance, properties, column.PropertyName, listView);
				ListViewExItem.ListViewExSubItem subItem = new ListViewExItem.ListViewExSubItem(instance, property, column.PropertyName);
				if (column.Index == 0)
				{
					item.SubItems[0] = subItem;
				}
				else
				{
					item.SubItems.Add(subItem);
				}
			}
			return item;
		}

        /// <summary>  Получает свойство контейнера.	 </summary>
		/// <param name="instance">	В параметре возвращается контейнер свойства. На вход подается предполагаемый кантейнер.	</param>
		/// <param name="properties">	Коллекция свойств предполагаемого контейнера.	</param>
		/// <param name="stringProperty">	Имя свойства  вида: "", "x", "x.y.z", "x.y.z....".	</param>
		/// <param name="serviceProvider">см. Ислючения ниже</param>
		/// <remarks>
		/// Рекурсивный метод. В случае отсутствия свойства, прекращает рекурсию, обнуляя свойство.
		/// </remarks>
		/// <returns>  Свойство контейнера в случае, если свойство и контейнер найдены, иначе null.	</returns>
		/// <exception cref="serviceProvider.GetService">
		///		void System.ComponentModel.TypeConverter.GetPropertiesSupported(ITypeDescriptorContext context) 
		///		void System.ComponentModel.TypeDescriptor.GetPropertiesSupported(Object instance) 
		///		void System.ComponentModel.TypeDescriptor.GetProperties(Object instance) 
		///		void System.ComponentModel.TypeConverter.GetProperties(ITypeDescriptorContext context, object instance)
		///	</exception>
		private static System.ComponentModel.PropertyDescriptor getProperty(ref object instance, System.ComponentModel.PropertyDescriptorCollection properties, string propertyName, IServiceProvider serviceProvider)
		{
			// An empty name gives one empty segment, which finds no property, so null is returned
			// and the cell falls back to instance.ToString().
			string[] nodePropertys = propertyName.Split('.');
			for(int i=0; i<nodePropertys.Length; i++)
			{
				if (properties == null || instance == null)
				{
					return null;
				}
				System.ComponentModel.PropertyDescriptor property = properties.Find(nodePropertys[i], false);
				if (property == null)
				{
					return null;
				}
				if (i == nodePropertys.Length-1)
				{
					return property;
				}
				// A null intermediate value stops the walk on the next pass and returns null, so
				// the cell shows empty.
				instance = property.GetValue(instance);
				properties = instance != null ? getProperties(instance, property, serviceProvider) : null;
			}
			return null;
		}
        /// <summary> Получает свойства контейнера.	</summary>
		/// <param name="instance">Контейнер.	</param>
		/// <param name="pd">	Дескриптор свойства контейнера. Необходим для создания context при вызове метода серциса serviceProvider.	</param>
		/// <param name="serviceProvider">  serviceProvider.	</param>
		/// <exception cref="serviceProvider.GetService">
		///		void System.ComponentModel.TypeConverter.GetPropertiesSupported(ITypeDescriptorContext context) 
		///		void System.ComponentModel.TypeDescriptor.GetPropertiesSupported(Object instance) 
		///		void System.ComponentModel.TypeDescriptor.GetProperties(Object instance) 
		///		void System.ComponentModel.TypeConverter.GetProperties(ITypeDescriptorContext context, object instance)
		///	</exception>
		/// <returns>  Коллекция свойств контейнера.	 </returns>
		private static System.ComponentModel.PropertyDescriptorCollection getProperties(object instance, System.ComponentModel.PropertyDescriptor pd, IServiceProvider serviceProvider)
		{
			TypeDescriptorContext context = new TypeDescriptorContext(instance, pd, serviceProvider);
			// The converter's property list is preferred when the converter supports it, for
			// example an ExpandableObjectConverter; otherwise the plain descriptor properties are
			// used.
			System.ComponentModel.TypeConverter convertor = System.ComponentModel.TypeDescriptor.GetConverter(instance);
			if (convertor != null && convertor.GetPropertiesSupported(context))
			{
				return  convertor.GetProperties(context, instance);
			}
			return System.ComponentModel.TypeDescriptor.GetProperties(instance);
		}

		/// <summary>	Сообщает отображаемой коллекции, что объект был изменен.	</summary>
		/// <param name="obj">	Объект, привязанный к пункту отображаемой коллекции.	</param>
		/// <param name="propertyName">	Изменненное свойство объекта.	</param>
		void IListViewExItemCollection.OnItemChanged(object obj, string propertyName)
		{
			// Only the first matching object is reported; an unknown object is ignored.
			int index = this.IndexOf(obj);
			if (index != -1)
			{
				OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, index, index, propertyName) { Object = obj });
			} 
		}
		#endregion
		#region constructors
		/// <summary>  Конструктор. 	</summary>
		/// <param name="listView">ListView, в коллекцию элементов которого входит данная коллекция.   </param>
		/// <param name="collection">коллекция элементов с которыми работает данная.	 </param>
		public ListViewExItemCollection(ListViewEx listView, ListView.ListViewItemCollection collection)
		{
			this.listView = listView;
			this.collection = collection;
		}

		#endregion

		#region IList Members
		/// <summary>	Доступ к элементу коллекции по индексу.     </summary>
		/// <param name="index">индекс доступного елемента колекции	 </param>
		public object this[int index]
		{
			get
			{
				// The indexer returns the bound object, not the ListViewItem.
				return collection[index].Tag;
			}
			set
			{
				ListViewExItem item = new_ListViewItem(value, listView);
				collection[index] = item;
				item.Update();
				OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemChanged, index, index, null) { Object = value });
			}
		}

		/// <summary>	Удаляет элемент по индексу.	</summary>
		public void RemoveAt(int index)
		{
			// Listeners are notified before removal, so they can still read the object at index;
			// the composite relies on this to find the row to delete.
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, index, index, null) { Object = collection[index].Tag });
			collection.RemoveAt(index);
		}

		/// <summary>	Вставляет значение в коллекцию по индексу.	</summary>
		/// <param name="index"> индекс, по которому значение будет вставленно в коллекцию	</param>
		/// <param name="value">объект для вставки в коллекцию	</param>
		public void Insert(int index, object value)
		{
			// Update runs after the item is placed in the list, because colour and default icon
			// need ListView to be set.
			ListViewExItem item = new_ListViewItem(value, listView);
			collection.Insert(index, item);
			item.Update();
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, index, index, null) { Object = value });
		}

		/// <summary>	Удаляет значение из коллекции.	</summary>
		/// <param name="value">объект для удаления из коллекции	 </param>
		public void Remove(object value)
		{
			// Matching uses CompareTo for IComparable objects (value equality) and reference
			// equality for others. Removing inside this foreach changes the collection, so a match
			// with more items after it makes the enumerator throw.
			foreach(ListViewItem item in collection)
			{
				bool equals = false;
				if (item.Tag is IComparable)
				{
					equals = ((IComparable)item.Tag).CompareTo(value) == 0;
				}
				else
				{
					equals = item.Tag == value;
				}
				if (equals)
				{
					int index = collection.IndexOf(item);
					OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemDeleted, index, index, null) { Object = item.Tag });
					collection.Remove(item);
				}
			}
		}

		/// <summary> The match Remove, Contains and IndexOf use: CompareTo for IComparable objects, reference equality for others. </summary>
		internal static bool equals(object tag, object value)
		{
			return tag is IComparable ? ((IComparable)tag).CompareTo(value) == 0 : tag == value;
		}

		/// <summary>	Проверяет содержится ли значение в коллекции.	</summary>
		/// <param name="value">значение для проверки на содержания  </param>
		/// <returns>
		/// true, если элемент содержится в коллекции, в противном случае - false.
		/// </returns>
		public bool Contains(object value)
		{
			foreach (ListViewItem item in collection)
			{
				bool equals = false;
				if (item.Tag is IComparable)
				{
					equals = ((IComparable)item.Tag).CompareTo(value) == 0;
				}
				else
				{
					equals = item.Tag == value;
				}
				if (equals)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>	Очищает коллекцию.	</summary>
		public void Clear()
		{
			// Reset is raised before clearing, so listeners can still enumerate the old objects.
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.Reset, 0,0, null));
			collection.Clear();
		}

		/// <summary>	Выдает индекс, по которому находится value в коллекции.	</summary>
		/// <param name="value">значение для проверки   </param>
		/// <returns>индекс значаения в коллекции</returns>
		public int IndexOf(object value)
		{
			foreach (ListViewItem item in collection)
			{
				bool equals = false;
				if (item.Tag is IComparable)
				{
					equals = ((IComparable)item.Tag).CompareTo(value) == 0;
				}
				else
				{
					equals = item.Tag == value;
				}
				if (equals)
				{
					return collection.IndexOf(item);
				}
			}
			return -1;
		}

		/// <summary>	Добавляет объект  в конец коллекции.	 </summary>
		public int Add(object value)
		{
			ListViewExItem item = new_ListViewItem(value, listView);
			collection.Add(item);
			item.Update();
			int index = collection.IndexOf(item);
			OnListChanged(new ListViewExItemCollectionChangedArgs(ListChangedType.ItemAdded, index, index, null) { Object = value });
			return index;
		}

		#endregion

		#region ICollection Members

		/// <summary>	Копирует коллекцию в экземпляр класса Array начиная с элемента по заданному индексу.	 </summary>
		/// <param name="index"> индекс, коллекции по которому будет происходить копирование </param>
		/// <param name="array">значение для копирования   </param>
		public void CopyTo(Array array, int index)
		{
			collection.CopyTo(array, index);
		}

		/// <summary>
		/// Unlike Add and Insert, this raises no ListChanged events, so a composite over this
		/// collection will not see these items. All rows are added before any Update, so each
		/// Update sees the row already in the list.
		/// </summary>
		public void AddRange<T>(ICollection<T> value)
		{
			AddRange((ICollection)new List<T>(value));
		}
		public void AddRange(ICollection value)
		{
			List<ListViewExItem> items = new List<ListViewExItem>();
			foreach (object obj in value)
			{
				System.ComponentModel.PropertyDescriptorCollection properties = getProperties(obj, null, listView);
				ListViewExItem item = new ListViewExItem(obj);
				foreach (ColumnHeaderEx column in listView.Columns)
				{
					object instance = obj;
					System.ComponentModel.PropertyDescriptor property = getProperty(ref instance, properties, column.PropertyName, listView);
					ListViewExItem.ListViewExSubItem subItem = new ListViewExItem.ListViewExSubItem(instance, property, column.PropertyName);
					if (column.Index == 0)
					{
						item.SubItems[0] = subItem;
					}
					else
					{
						item.SubItems.Add(subItem);
					}
				}
				items.Add(item);
				collection.Add(item);
			}
			foreach (ListViewExItem item in items)
			{
				item.Update();
			}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return new ListViewExItemCollectionEnumerator(collection.GetEnumerator());
		}

		#endregion
	}

	/// <summary>
	/// Enumerates the bound objects (the Tags), not the rows.
	/// </summary>
	public class ListViewExItemCollectionEnumerator : IEnumerator
	{
		private IEnumerator enumerator;
		public ListViewExItemCollectionEnumerator(IEnumerator enumerator)
		{
			this.enumerator = enumerator;
		}
		public void Reset()
		{
			enumerator.Reset();
		}

		public object Current
		{
			get { return ((ListViewItem)enumerator.Current).Tag; }
		}

		public bool MoveNext()
		{
			return enumerator.MoveNext();
		}
	}

	/// <summary>
	/// Minimal context for converters and editors: it gives the instance, the property and services
	/// from the wrapped provider, and has no container or change tracking.
	/// </summary>
	public class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
	{
		private object instance;
		private PropertyDescriptor propDesc;
		private IServiceProvider serviceProvider;
		public TypeDescriptorContext(object instance, PropertyDescriptor propDesc, IServiceProvider serviceProvider)
		{
			this.instance = instance;
			this.propDesc = propDesc;
			this.serviceProvider = serviceProvider;
		}
		/// <summary>
		/// Builds a descriptor from reflection data; instance must not be null.
		/// </summary>
		public TypeDescriptorContext(object instance, PropertyInfo propInfo, IServiceProvider serviceProvider)
		{
			this.instance = instance;
			this.propDesc = TypeDescriptor.CreateProperty(instance.GetType(), propInfo.Name, propInfo.PropertyType);
			this.serviceProvider = serviceProvider;
		}

		public void OnComponentChanged()
		{

		}
		public IContainer Container
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Returns false, which tells callers that the change may not go ahead.
		/// </summary>
		public bool OnComponentChanging()
		{
			return false;
		}
		public object Instance
		{
			get
			{
				return instance;
			}
		}
		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return propDesc;
			}
		}
		/// <summary>
		/// Returns null when there is no provider.
		/// </summary>
		public object GetService(Type serviceType)
		{
			if (serviceProvider == null)
			{
				return null;
			}
			return serviceProvider.GetService(serviceType);
		}
	}
}
