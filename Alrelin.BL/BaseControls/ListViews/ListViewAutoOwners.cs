/*
 * Shows AutoOwner records in an editable ListViewEx and answers questions about them: which rows
 * have unsaved changes, whether all are correct, and which car numbers repeat. Changes to the item
 * collection are passed on through the control's own ListChanged event, except while OnNewItem
 * adds a row under the _myListChanged flag. One counter, _ownerId_index, supplies ids both to
 * readers of OwnerIdCurrentIndex and to rows created by OnNewItem. Clicking a column header sorts
 * by that column's text, and a second click on the same column reverses the order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.BL.BaseControls.ListViews
{
	public class ListViewAutoOwners : global::ListViewEx.ListViewEx
	{
        public event ListViewExItemCollectionChangedHandler ListChanged;

        public ListViewAutoOwners()
        {
            Items.ListChanged += new ListViewExItemCollectionChangedHandler(c_ListChanged);
            this.ColumnClick += ListViewAutoOwners_ColumnClick;
        }
        /// <summary>
        /// выборка из списка всех несохранённых изменений. Если параметр trace установлен, то кроме выборки изменений, производится сброс флагов изменений у корректных объектов.
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        public AutoOwner[] GetChangedDescriptions(bool trace)
        {
            // Changed items are returned whether or not they are correct, but when trace is set
            // only correct ones get IsChanged cleared, so incorrect ones are returned again on the
            // next call.
            ArrayList al = new ArrayList();
            for (int i = 0; i < this.Items.Count; i++)
            {
                AutoOwner z = (AutoOwner)this.Items[i];
                if (z.IsChanged)
                {
                    al.Add(z);
                    if (trace && z.Correct)
                    {
                        z.IsChanged = false;
                        this.Items[i] = z;
                    }
                }
            }
            AutoOwner[] x = (AutoOwner[])al.ToArray(typeof(AutoOwner));
            return x;
        }
        /// <summary>
        /// флаг, указывающий, что в списке объектов все корректны.
        /// </summary>
        public bool IsAllCorrect
        {
            get
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    AutoOwner o = (AutoOwner)this.Items[i];
                    if (!o.Correct) return false;
                }
                return true;
            }
        }
        /// <summary>
        /// флаг,указывающий, что существуют объекты с не сохранёнными изменениями.
        /// </summary>
        public bool IsUnsavedChangedExists
        {
            get
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    AutoOwner o = (AutoOwner)this.Items[i];
                    if (o.IsChanged) return true;
                }
                return false;
            }
        }
        /// <summary>
        /// получить список дублирующихся номеров. 
        /// </summary>
        public ArrayList GetDuplicatingNumbers()
        {
            ArrayList s = new ArrayList();
            // Groups the car numbers and keeps each key seen more than once, so each repeated
            // number appears only once: CarNo values A, B, A, A give just A.
            var q = from o in Items.Cast<AutoOwner>().ToList()
                    select o.CarNo into x
                    group x by x into g
                    where g.Count() > 1
                    select g.Key;
            foreach (var v in q.ToList())
            {
                s.Add(v);
            }
            return s;
        }
        /// <summary>
        /// получить строку с дублирующихся номеров. 
        /// </summary>
        public string GetDuplicatingNumbersStrubg()
        {
            ArrayList a = GetDuplicatingNumbers();
            StringBuilder sb = new StringBuilder();
            foreach (object o in a)
            {
                // The separator goes before every entry except the first, so A and B become "A
                // ,B"; with no duplicates the result is an empty string.
                if (sb.Length != 0) sb.Append(" ,");
                sb.Append(o);
            }
            string ns = sb.ToString();
            return ns;
        }

        public ulong OwnerIdCurrentIndex
        {
            get
            {
                // Every read returns the current value and then advances it: starting from 1, the
                // first read returns 1 and leaves 2, so each read uses up an id.
                ulong i = _ownerId_index;
                _ownerId_index++;
                return i;
            }
        }

        void c_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
        {
            // This flag is set only around the Add in OnNewItem, so rows added there raise no
            // ListChanged for outside listeners.
            if (_myListChanged) return;
            if (ListChanged != null) ListChanged(sender, args);
        }
        bool _myListChanged = false;
        ulong _ownerId_index = 1;          
		/// <summary>
		/// проверка задублированности номеров ТС.
		/// </summary>
		/// <param name="carNo">текущий номер ТС</param>
		/// <returns></returns>
		public bool IsCarDupl(string carNo)
		{
			for (int i = 0; i < this.Items.Count; i++)
			{
				// The row at EditingIndex is skipped so that the value being edited is not
				// reported as its own duplicate; the match is exact, case-sensitive string
				// equality.
				if ( // не с тем, который находится в редактирового состояния элемента
					i != this.EditingIndex
					// вычисление задублированности
					&&
					((AutoOwner)this.Items[i]).CarNo == carNo)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Сбрасывает компаратор сортировки для возвращения в первоначальное состояние.
		/// </summary>
		public void ClearComparer()
		{
			// Removing the sorter stops further automatic sorting, but the rows keep their current
			// order and the comparer's remembered column is not reset, so the next click on the
			// same column still flips the direction.
			this.ListViewItemSorter = null;
		}
        /// <summary>
        /// Переводит редактирование последнего элемента списка в состояние ввода.
        /// </summary>
        public void OpenEditLastCarNo()
        {
            if (Items.Count == 0) return;
            // The last row is scrolled into view first so that a hit test one pixel inside its
            // bounds finds it; that item then gets a click on column 0 while IsOnNewItem is
            // raised.
            EnsureVisible(Items.Count - 1);
            Rectangle r = this.GetItemRect(Items.Count - 1);
            System.Windows.Forms.ListViewItem i = this.GetItemAt(r.X + 1, r.Y + 1);
            IsOnNewItem = true;
            this.OnSubItemClicked((ListViewExItem)i, 0);
            IsOnNewItem = false;
        }

		#region snippet_ListViewItemComparer
		private class ListViewItemComparer : IComparer
		{
		    /// <summary>
		    /// These fields are static, so the direction state is shared by every comparer
		    /// instance: clicking column 2 twice sorts ascending and then descending, and a click
		    /// on column 3 in between restarts at ascending.
		    /// </summary>
		    private static int _prevColumn = -1;
		    private static bool _sortAscending;
		    private int col;
		    private int mnos;
			public ListViewItemComparer(
				int column)
			{
				this.col = column;
			    if (_prevColumn == column)
			        _sortAscending = !_sortAscending;
			    else
			    {
			        _sortAscending = true;
			        _prevColumn = col;
			    }
			    mnos = _sortAscending ? 1 : -1;
			}
			public int Compare(object x, object y)
			{
				// Compares the sub-item texts with culture-sensitive string comparison and
				// multiplies the result by mnos, which is +1 or -1, to set the direction.
				return mnos*String.Compare(((System.Windows.Forms.ListViewItem)x).SubItems[col].Text,
					((System.Windows.Forms.ListViewItem)y).SubItems[col].Text);
			}
		}
		#endregion

		void ListViewAutoOwners_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			this.ListViewItemSorter = new ListViewItemComparer(e.Column);
			Sort();
		}
		protected override void OnNewItem()
		{
            IsOnNewItem = true;
			// At least one row must exist, because the region and division are copied from the
			// last row; with an empty list lastIndex is -1.
			int lastIndex = this.Items.Count - 1;
			AutoOwner lastItem = (AutoOwner)this.Items[lastIndex];
			string region = lastItem.Region;
		    AutoOwner newaddItem = new AutoOwner(_ownerId_index, "|"+region, null, null, 
                null,lastItem.Division, null, null);
		    _ownerId_index++;
			_myListChanged = true;
			this.Items.Add(newaddItem);
		    _myListChanged = false;
		    EnsureVisible(Items.Count - 1);
		    Rectangle r = this.GetItemRect(Items.Count - 1);
		    System.Windows.Forms.ListViewItem i = this.GetItemAt(r.X + 1, r.Y + 1);
            OnSubItemClicked((ListViewExItem)i, 0);
			IsOnNewItem = false;
		}
	}
}
