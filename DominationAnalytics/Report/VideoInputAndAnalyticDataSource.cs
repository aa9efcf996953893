/*
 * Ties one video input, fixed at construction, to a camera data source and an analytics server
 * source, both set only within the assembly.
 */
using DominationAnalytics.Utils;
using ВидеоКлиент.Imp;

namespace DominationAnalytics.Report
{
	public class VideoInputAndAnalyticDataSource
	{
		public IВидеовход VideoInput { get; }
		public CameraAnalyticDataSource AnalyticDataSource { get; internal set; }
		public AnalyticsSourceType AnalyticsServerSource { get; internal set; }

		public VideoInputAndAnalyticDataSource(IВидеовход videoInput)
		{
			VideoInput = videoInput;
		}

	}
}
