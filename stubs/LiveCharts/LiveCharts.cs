// Stand-in for the LiveCharts chart library (not served): the chart data the analytics plug-in's visitor report
// hands its charts (a collection of series, each with its values and title); no drawing.
using System.Collections;
using System.Collections.Generic;

namespace LiveCharts
{
    public interface IChartValues : IList
    {
    }

    public class ChartValues<T> : List<T>, IChartValues
    {
        public ChartValues()
        {
        }

        public ChartValues(IEnumerable<T> values) : base(values)
        {
        }
    }

    public interface ISeriesView
    {
        IChartValues Values { get; set; }
        string Title { get; set; }
    }

    public class SeriesCollection : List<ISeriesView>
    {
    }
}
