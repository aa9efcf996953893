/*
 * A ListView that sorts its rows on a header click, picking one of two comparers by ParkingMode
 * and reversing direction when the same column is clicked again. While IgnoreSorting is set,
 * clicks only show a message box. SortByTimeBeforeArchPlay sorts ascending by the date-time
 * column, and _alreadySorting blocks repeats until a header click clears it. Comparers read
 * subitem text: the regular one parses the date-time column, while the out-of-parking one treats
 * "-" as a missing date and derives a duration from columns 2 and 3.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Alrelin.AutoClient.Controls.ClientListView
{
	public class ListViewSorting : ListView
	{
		public ListViewSorting()
		{
			HeaderStyle = ColumnHeaderStyle.Clickable;
			ColumnClick += list_ColumnClick;
		}

		/// <summary>
		/// Clicking column 0 sorts the regular comparer by column 2 instead, and the archive sort
		/// always uses column 2.
		/// </summary>
		private static readonly int _dateTimeColumn = 2;
		private static readonly int _eventIndexColumn = 0;

		private bool _ignoreSorting;

		public bool IgnoreSorting
		{
			get { return _ignoreSorting; }
			set
			{
				_ignoreSorting = value;
			}
		}

		private bool _parkingMode;

		public bool ParkingMode
		{
			get { return _parkingMode; }
			set
			{
				_parkingMode = value;
			}
		}

		private bool _alreadySorting;

		public void SortByTimeBeforeArchPlay()
		{
			// Repeated calls do nothing; only list_ColumnClick resets the guard.
			if (_alreadySorting)
			{
				return;
			}
			_alreadySorting = true;
			ListViewItemSorter = new ListViewItemTimeComparer(_dateTimeColumn);
			Sort();
		}

		void list_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			if (_ignoreSorting)
			{
				MessageBox.Show(@"Сортировка списка при проигрывании архива запрещена", "Domination АВТО Клиент", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			_alreadySorting = false;

			if (_parkingMode)
			{
				// Same column and same comparer type reverses the existing comparer in place.
				// Otherwise a new comparer is built, and since sortAscending starts false, the
				// first click on a column sorts descending.
				if (ListViewItemSorter is ListViewItemComparerOutOfParking)
				{
					ListViewItemComparerOutOfParking c = (ListViewItemComparerOutOfParking)ListViewItemSorter;
					if (c.col == e.Column)
					{
						c.sortAscending = !c.sortAscending;
					}
					else
					{
						ListViewItemSorter = new ListViewItemComparerOutOfParking(e.Column);
					}
				}
				else
				{
					ListViewItemSorter = new ListViewItemComparerOutOfParking(e.Column);
				}
			}
			else
			{
				if (ListViewItemSorter is ListViewItemComparer)
				{
					ListViewItemComparer c = (ListViewItemComparer)ListViewItemSorter;
					if (c.col == e.Column)
					{
						c.sortAscending = !c.sortAscending;
					}
					else
					{
						ListViewItemSorter = new ListViewItemComparer(e.Column);
					}
				}
				else
				{
					ListViewItemSorter = new ListViewItemComparer(e.Column);
				}
			}
			// Re-sorts with the current comparer, including a direction toggled in place.
			Sort();
		}

		#region Nested type: ListViewItemComparer

		class ListViewItemComparer : IComparer
		{
			public readonly int col;
			public bool sortAscending;
			public ListViewItemComparer(int column)
			{
				col = column;
				if (col == _eventIndexColumn)
				{
					col = _dateTimeColumn;
				}
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				int returnVal;
				string xValue = ((ListViewItem) x).SubItems[col].Text;
				string yValue = ((ListViewItem) y).SubItems[col].Text;

				if (col == _dateTimeColumn)
				{
					// If either cell fails to parse, both are compared as plain strings instead.
					try
					{
						DateTime xd = DateTime.Parse(xValue);
						DateTime yd = DateTime.Parse(yValue);
						returnVal = DateTime.Compare(xd, yd);
					}
					catch
					{
						returnVal = string.Compare(xValue, yValue);
					}
				}
				else
				{
					returnVal = string.Compare(xValue, yValue);
				}

				// Descending flips the sign: a result of 1 becomes -1.
				return returnVal * ((sortAscending) ? 1 : -1);
			}
			#endregion
		}
		#endregion

		#region Nested type: ListViewItemTimeComparer

		class ListViewItemTimeComparer : IComparer
		{
			public readonly int col;
			public ListViewItemTimeComparer(int column)
			{
				col = column;
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				int returnVal;
				try
				{
					string xValue = ((ListViewItem) x).SubItems[col].Text;
					string yValue = ((ListViewItem) y).SubItems[col].Text;

					DateTime xd = DateTime.Parse(xValue);
					DateTime yd = DateTime.Parse(yValue);
					returnVal = DateTime.Compare(xd, yd);
				}
				catch
				{
					// A cell that is missing or unparseable makes the pair compare equal; the
					// break fires only with a debugger attached.
					if (System.Diagnostics.Debugger.IsAttached)
						System.Diagnostics.Debugger.Break();
					returnVal = 0;
				}

				return returnVal;
			}
			#endregion
		}
		#endregion

		#region Nested type: ListViewItemComparerOutOfParking

		class ListViewItemComparerOutOfParking : IComparer
		{
			public bool sortAscending;
			public readonly int col;
			/// <summary>
			/// Compares column 0 directly, without the remap to column 1 that the other constructor
			/// applies.
			/// </summary>
			public ListViewItemComparerOutOfParking()
			{
				col = 0;
			}
			public ListViewItemComparerOutOfParking(int column)
			{
				col = column;
				if (col == 0)//номер события
					col = 1; //сортировка номерам событий равносильна сортировке по времени начала
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				int returnVal;
				// Column 4 is not read as text; it is the span from column 2 to column 3.
				if (col != 4)
				{
					string xValue = ((ListViewItem)x).SubItems[col].Text;
					string yValue = ((ListViewItem)y).SubItems[col].Text;

					// Columns below 2 or above 4 compare as text. Columns 2 and 3 hold dates in
					// which "-" marks a missing value, and that value sorts before any date when
					// ascending.
					if (col < 2 || col > 4)
					{
						returnVal = string.Compare(xValue, yValue);
					}
					else if (xValue == "-")
					{
						if (yValue == "-")
							returnVal = 0;
						else
							returnVal = -1;
					}
					else if (yValue == "-")
						returnVal = 1;
					else
					{
						DateTime xd = DateTime.Parse(xValue);
						DateTime yd = DateTime.Parse(yValue);
						returnVal = DateTime.Compare(xd, yd);
					}
				}
				else
				{
					//Длительность
					string xStart = ((ListViewItem)x).SubItems[2].Text;
					string xEnd = ((ListViewItem)x).SubItems[3].Text;
					string yStart = ((ListViewItem)y).SubItems[2].Text;
					string yEnd = ((ListViewItem)y).SubItems[3].Text;

					if (xStart == "-" || xEnd == "-")
					{
						if (yStart == "-" || yEnd == "-")
							returnVal = 0;
						else
							return -1;
					}
					else
					{
						if (yStart == "-" || yEnd == "-")
							return 1;
						DateTime xStartDateTime = DateTime.Parse(xStart);
						DateTime xEndDateTime = DateTime.Parse(xEnd);
						DateTime yStartDateTime = DateTime.Parse(yStart);
						DateTime yEndDateTime = DateTime.Parse(yEnd);
						// Duration is end minus start: 10:00 to 10:45 gives 45 minutes, which
						// sorts after a 30-minute span when ascending.
						TimeSpan xLen = xEndDateTime - xStartDateTime;
						TimeSpan yLen = yEndDateTime - yStartDateTime;
						returnVal = TimeSpan.Compare(xLen, yLen);
					}
				}
				return returnVal * ((sortAscending) ? 1 : -1);
			}
			#endregion
		}
		#endregion
	}
}
