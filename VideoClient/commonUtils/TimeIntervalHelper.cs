/*
 * Removes one interval from each interval of a list, gathering all resulting pieces in list order.
 */
using System.Collections.Generic;
using System.Windows.Forms;


namespace commonUtils
{
	public static class TimeIntervalHelper
	{
		public static IList<TimeInterval> Exclude(this IList<TimeInterval> intervals, TimeInterval excluded)
		{
			// An empty exclusion returns the same list instance, not a copy.
			if (excluded.IsEmpty)
				return intervals;

			var res = new List<TimeInterval>();
			foreach (var i in intervals)
			{
				TimeInterval[] iRes = i.Exclude(excluded);
				res.AddRange(iRes);
			}
			return res;
		}
	}
}
