/*
 * Sorts two ВидType items by ранг, and falls back to comparing ToString text for any other pair of
 * objects.
 */
using System;
using System.Collections;

namespace vi
{
	internal class КопмараторВидов: IComparer
	{

		#region IComparer Members

		public int Compare(object x, object y)
		{
			if (x is ВидType &&  y is ВидType)
				return ((ВидType)x).ранг.CompareTo(((ВидType)y).ранг);
			else
			return x.ToString().CompareTo(y.ToString());
		}

		#endregion
	}
}
