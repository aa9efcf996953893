/*
 * An analytics event whose time and type are fixed at construction, with settable host, camera id
 * and counter data.
 */
using System;
using Domination.Net;
using DominationAnalytics.Utils;

namespace DominationAnalytics.Report
{
	public class ReportEvent
	{
		public DateTime Time { get; }
		public vi.AnalyticsEventType EventType { get; }

		public Host Host { get; set; }

		public int CameraID { get; set; }
		
		public PeopleCounterData Counter { get; set; }

		public ReportEvent(DateTime time, vi.AnalyticsEventType type)
		{
			Time = time;
			EventType = type;
		}

	}
}
