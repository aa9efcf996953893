/*
 * Sorts a non-generic IList with a Comparison<T>, casting elements to T; every element move goes
 * through the caller's swapAction, and the sort itself only reads the list. SortHelper keeps an
 * already sorted IList<T> in order on insert.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections;

#endregion




namespace commonUtils
{
	public class Sort<T>
	{
		public Comparison<T> compareFunc;
		public Action<IList, int, int> swapAction;

		private Sort(Comparison<T> comparison, Action<IList, int, int> swapAction)
		{
			this.compareFunc = comparison;
			this.swapAction = swapAction;
		}

		public static void QuickSort(IList array, Comparison<T> comparison, Action<IList, int, int> swapAction)
		{
			var sort = new Sort<T>(comparison, swapAction);

			// An empty list gives upper = -1, so nothing is sorted.
			sort.QuickSort(array, 0, array.Count - 1);
		}

		public static void BubbleSort(IList list, Comparison<T> comparison, Action<IList, int, int> swapAction)
		{
			// After pass number size, the size largest elements sit at the end, so each pass stops
			// one index earlier.
			for (int size = 1; size <= list.Count; size++)
			{
				for (int j = 0; j < list.Count - size; j++)
				{
					T t1 = (T)list[j];
					T t2 = (T)list[j + 1];
					if (comparison(t1, t2) > 0)
					{
						swapAction(list, j, j + 1);
					}
				}
			}
		}


		private void QuickSort(IList array, int lower, int upper)
		{
			if (lower < upper)
			{
				int pivotPosition = Pivot(array, lower, upper);

				this.QuickSort(array, lower, pivotPosition - 1);
				this.QuickSort(array, pivotPosition + 1, upper);
			}
		}

		private int Pivot(IList array, int lower, int upper)
		{
			// The first element is the pivot; trace [3,1,4,2]: up stops at 4, down at 2, they swap
			// to [3,1,2,4], then the pivot swaps with index 2, giving [2,1,3,4], and 2 is
			// returned.
			int up = lower + 1, down = upper;

			T pivot = (T)array[lower];
			

			while (up <= down)
			{
				while (up <= down && compareFunc((T)array[up], pivot) <= 0)
					up++;
				while (up <= down && compareFunc((T)array[down], pivot) > 0)
					down--;

				if (up < down)
				{
					swapAction(array, up, down);
					up++;
					down--;
				}
			};

			swapAction(array, lower, down);

			return down;
		}


	}

	/// <summary>
	/// Расширения к List<T>
	/// </summary>
	public static class SortHelper
	{
		public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer = null)
		{
			if (comparer == null)
				comparer = Comparer<T>.Default;

			int i = 0;
			// Linear scan to the first element not less than item, so the list must already be
			// sorted, and an equal item goes before existing equal ones.
			while (i < list.Count && comparer.Compare(list[i], item) < 0)
				i++;

			list.Insert(i, item);
		}
	}
}
