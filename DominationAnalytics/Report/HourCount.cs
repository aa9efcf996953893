/*
 * One counter interval: its start time and the ins and outs counted during it.
 */
using System;

namespace DominationAnalytics.Report
{
	public struct HourCount
	{
		public DateTime Hour { get; set; }
		public InsOutsCounter InsOuts { get; set; }

		public override string ToString()
		{
			return string.Format("{0} - {1}", Hour, InsOuts);
		}
	}
}
