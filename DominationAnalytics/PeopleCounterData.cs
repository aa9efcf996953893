/*
 * Holds current and total in/out counts, filled by AnalyticsHelper from a people-counter event.
 */
using commonUtils;

namespace DominationAnalytics
{
    public class PeopleCounterData
    {
        public int CurrentIn { get; set; }
        public int CurrentOut { get; set; }
        public int TotalIn { get; set; }
        public int TotalOut { get; set; }
    }
}
