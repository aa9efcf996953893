/*
 * Precomputes a printable chart's title and in/out totals from its series, for a single camera or,
 * when the title is empty, from two series.
 */
using System.Collections.Generic;
using System.Linq;
using LiveCharts;

namespace DominationAnalytics.Utils
{
	public class PrintableChartsControlProperties
	{
		public SeriesCollection StatisticsCollection { get; }
		public List<string> Labels { get; }
		public string CameraTitle { get; }
		public bool IsEntrance { get; }
		public int TotalInputs { get; }
		public int TotalOutputs { get; }
		public bool HasNoVisitors => TotalInputs + TotalOutputs == 0;

		public PrintableChartsControlProperties(SeriesCollection statisticsCollection, List<string> labels,
			string cameraTitle, bool isEntrance)
		{
			StatisticsCollection = statisticsCollection;
			Labels = labels;
			var cameraEmpty = string.IsNullOrEmpty(cameraTitle);
			// An empty title stays null; otherwise a prefix chosen by isEntrance is added.
			CameraTitle = cameraEmpty ? null : isEntrance ? "Вход: " + cameraTitle : "Выход: " + cameraTitle;
			IsEntrance = isEntrance;

			try
			{
				// With no title, series 0 gives ins and series 1 gives outs. With a title, only
				// series 0 is used, counted as ins for an entrance and outs otherwise. On any
				// exception the total stays 0.
				TotalInputs = cameraEmpty
					? statisticsCollection[0].Values.Cast<int>().Sum()
					: IsEntrance
						? statisticsCollection[0].Values.Cast<int>().Sum()
						: 0;
			}
			catch
			{
				
			}

			try
			{
				TotalOutputs = cameraEmpty
					? statisticsCollection[1].Values.Cast<int>().Sum()
					: IsEntrance
						? 0
						: statisticsCollection[0].Values.Cast<int>().Sum();
			}
			catch
			{
				
			}
		}
	}
}
