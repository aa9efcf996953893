/*
 * Presents a controller group as the player sees it: controllers of a wrapped group, each replaced
 * by its ОбъектВПлеере, plus controllers added here and keyed by their number. Lookup by address
 * prefers the wrapped group and falls back to the added ones. Add, Remove and
 * удалитьНовыеКонтролёры raise CollectionChanged, and any such event makes a live enumerator throw
 * on its next MoveNext.
 */
using System;
using System.Collections;
using System.ComponentModel;
using vi;
using ВидеоКлиент.utils;
using MyMenu;

namespace ВидеоКлиент.Imp.Hardware
{
	public class ГруппаКонтролёровВПлеере : IГруппаКонтроллёров
	{
		private IГруппаКонтроллёров контролёры;
		private IODevicesВПлеере ioDevices;

		public event CollectionChangeEventHandler CollectionChanged;

		/// <summary>
		/// Keys are controller numbers; Hashtable.Add throws on a number that is already present,
		/// so each number can be added only once until it is removed.
		/// </summary>
		private Hashtable новыеКонтролёры = new Hashtable();

		public ГруппаКонтролёровВПлеере(IODevicesВПлеере ioDevices, IГруппаКонтроллёров контролёры)
		{
			this.ioDevices = ioDevices;
			this.контролёры = контролёры;
		}

		public IIODevices IODevices
		{
			get { return ioDevices; }
		}

		public void Add(КонтроллерВПлеере контроллерВПлеере)
		{
			новыеКонтролёры.Add(контроллерВПлеере.ПорядковыйНомер, контроллерВПлеере);
			if (CollectionChanged != null)
				CollectionChanged(this, new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Add, контроллерВПлеере));
		}

		public void Remove(КонтроллерВПлеере контроллерВПлеере)
		{
			новыеКонтролёры.Remove(контроллерВПлеере.ПорядковыйНомер);
			if (CollectionChanged != null)
				CollectionChanged(this, new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Remove, контроллерВПлеере));
		}

		public void удалитьНовыеКонтролёры()
		{
			// When nothing was added, no Refresh event is raised, so running enumerators stay
			// valid.
			if (новыеКонтролёры.Count == 0)
				return;

			foreach (КонтроллерВПлеере контроллерВПлеере in новыеКонтролёры.Values)
			{
				контроллерВПлеере.убратьСебяИзДерева();
			}
			новыеКонтролёры.Clear();

			if (CollectionChanged != null)
				CollectionChanged(this, new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Refresh, null));
		}

		public IКонтроллёр this[int адрес]
		{
			get 
			{
				IКонтроллёр контроллёр = контролёры[адрес];
				// A wrapped controller is replaced by its player object; only addresses unknown to
				// the wrapped group reach новыеКонтролёры, and an address in neither yields null.
				if (контроллёр != null)
					return (КонтроллерВПлеере)контроллёр.ОбъектВПлеере;
				else
					return (КонтроллерВПлеере)новыеКонтролёры[адрес];
			}
		}

		#region ICollection and IEnumerator implementation

		public bool IsSynchronized
		{
			get { return контролёры.IsSynchronized; }
		}

		public int Count
		{
			get { return контролёры.Count + новыеКонтролёры.Count; }
		}

		public void CopyTo(System.Array array, int index)
		{
			контролёры.CopyTo(array, index);
			// Wrapped controllers come first, then the added ones, as in the enumerator.
			новыеКонтролёры.Values.CopyTo(array, index + контролёры.Count);
		}

		public object SyncRoot
		{
			get { return контролёры.SyncRoot; }
		}

		public IEnumerator GetEnumerator()
		{
			return new ГруппаКонтролёровВПлеереEnumerator(this, контролёры.GetEnumerator(), новыеКонтролёры.Values.GetEnumerator());
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		public void удалитьНайденныеУстройства()
		{
			удалитьНовыеКонтролёры();
		}

		private delegate void удалитьНовыеКонтролёрыDelegate();
	}

	public class ГруппаКонтролёровВПлеереEnumerator : IEnumerator, IDisposable
	{
		private ГруппаКонтролёровВПлеере контролёры;
		private Boolean коллекцияИзменена = false;
		private IEnumerator enumerator1;
		private IEnumerator enumerator2;
		/// <summary>
		/// Starts on enumerator1 and switches once to enumerator2 when the first is exhausted.
		/// </summary>
		private IEnumerator curr;

		public ГруппаКонтролёровВПлеереEnumerator(ГруппаКонтролёровВПлеере контролёры, IEnumerator enumerator1, IEnumerator enumerator2)
		{
			this.контролёры = контролёры;
			this.enumerator1 = enumerator1;
			this.enumerator2 = enumerator2;
			curr = enumerator1;
			контролёры.CollectionChanged += контролёры_CollectionChanged;
		}

		#region IEnumerator Members

		public void Reset()
		{
			enumerator1.Reset();
			enumerator2.Reset();
			curr = enumerator1;
			коллекцияИзменена = false;
		}

		public object Current
		{
			get 
			{
				// Each element, from either source, is mapped to its ОбъектВПлеере.
				return ((IКонтроллёр)curr.Current).ОбъектВПлеере;
			}
		}

		public Boolean MoveNext()
		{
			if (коллекцияИзменена)
				throw new InvalidOperationException("Коллекция была изменена");

			// When the first source runs out, the second is tried at once, so an empty wrapped
			// group goes straight to the added controllers.
			if (curr.MoveNext())
				return true;
			else if(curr == enumerator1)
			{
				curr = enumerator2;
				return curr.MoveNext();
			}
			return false;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			контролёры.CollectionChanged -= контролёры_CollectionChanged;
		}

		#endregion

		/// <summary>
		/// Every kind of change, including Add, invalidates the enumeration.
		/// </summary>
		void контролёры_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			коллекцияИзменена = true;
		}
	}
}
