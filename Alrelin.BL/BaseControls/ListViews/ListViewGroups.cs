/*
 * Shows GroupDescription records in an editable ListViewEx and reports which have unsaved changes
 * and which names repeat. Every change to the item collection is passed on through the control's
 * own ListChanged event. Clicking a column header sorts by that column's text, and a repeated
 * click on the same column reverses the order.
 */
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ListViewEx;
using Alrelin.BL.BD.Groups;

namespace Alrelin.BL.BaseControls.ListViews
{
	#region ListViewGroups
	/// <summary>
	/// Визуализатор для группы тс. 
	/// </summary>
	public class ListViewGroups : global::ListViewEx.ListViewEx
	{
        public event ListViewExItemCollectionChangedHandler ListChanged;
        public ListViewGroups()
        {
            Items.ListChanged += new ListViewExItemCollectionChangedHandler(c_ListChanged);
            this.ColumnClick += new ColumnClickEventHandler(ListViewGroups_ColumnClick);
        }
        /// <summary>
        /// выборка из списка всех несохранённых изменений. Если параметр needSetUnChanged установлен, то кроме выборки изменений, производится сброс флагов изменений.
        /// </summary>
        /// <param name="needSetUnChanged"></param>
        /// <returns></returns>
        public GroupDescription[] GetChangedDescriptions(bool needSetUnChanged)
        {
            ArrayList al = new ArrayList();
            for (int i = 0; i < this.Items.Count; i++)
            {
                GroupDescription z = (GroupDescription)this.Items[i];
                if (z.IsChanged)
                {
                    al.Add(z);
                    // Flags are cleared on every changed entry when requested, with no correctness
                    // check, so the next call returns nothing until something changes again.
                    if (needSetUnChanged)
                    {
                        z.ClearFlagsOfChanged();
                        this.Items[i] = z;
                    }
                }
            }
            GroupDescription[] x = (GroupDescription[])al.ToArray(typeof(GroupDescription));
            return x;
        }
        public bool IsGroupCorrect(string groupName)
        {
            return true;
        }
        public string GetDuplicatingGroupsNames()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.Items.Count; i++)
            {
                // Each pair is checked once and a name is appended for every matching pair, so
                // three rows named X give "X ,X ,X" rather than a single X; names are compared
                // with exact string equality.
                for (int j = i + 1; j < this.Items.Count; j++)
                {
                    object o1 = this.Items[i];
                    object o2 = this.Items[j];
                    if (((GroupDescription)o1).Name == ((GroupDescription)o2).Name)
                    {
                        if (sb.Length != 0) sb.Append(" ,");
                        sb.Append(((GroupDescription)o1).Name);
                    }
                }
            }
            return sb.ToString();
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
                    GroupDescription o = (GroupDescription)this.Items[i];
                    if (o.IsChanged) return true;
                }
                return false;
            }
        }

        void c_ListChanged(IListViewExItemCollection sender, ListViewExItemCollectionChangedArgs args)
        {
            // There is no suppression flag here, so every collection change is passed on.
            if (ListChanged != null) ListChanged(sender, args);
        }

		#region snippet_ListViewItemComparer
		private class ListViewItemComparer : IComparer
		{
			/// <summary>
			/// These fields are static, so the last sorted column and its direction are shared by
			/// all comparers of this list; the first click on a column sorts ascending and each
			/// repeated click flips it.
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
				// Compares the clicked column's sub-item texts with culture-sensitive comparison,
				// and mnos, which is +1 or -1, sets the direction.
				return mnos * string.Compare(((System.Windows.Forms.ListViewItem)x).SubItems[col].Text,
					((System.Windows.Forms.ListViewItem)y).SubItems[col].Text);
			}
		}
		#endregion

		void ListViewGroups_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			this.ListViewItemSorter = new ListViewItemComparer(e.Column);
			Sort();
		}
	}
	#endregion
}
