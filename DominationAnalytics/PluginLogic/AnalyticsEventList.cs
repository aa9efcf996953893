/*
 * Shows analytics events newest first in a details list that holds at most 1000 rows. Each row is
 * an anonymous object whose ServerName, CamName, Time, Desc and Level properties match the
 * PropertyName bindings of the designer columns.
 */
using vi;
using System.Windows.Forms;
namespace DominationAnalytics.PluginLogic
{
    public partial class AnalyticsEventList : UserControl
    {
        public AnalyticsEventList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Time uses a day.month.two-digit-year pattern followed by hours, minutes, seconds and
        /// milliseconds, and Level carries IsStart as is.
        /// </summary>
        public void AddMessage(string serverName, string camName, vi.VideoAnalyticsEvent videoAnalyticsEvent)
        {
            ((System.Collections.IList)listView.Items).Insert(0, new
            {
                ServerName = serverName,
                CamName = camName,
                Time = videoAnalyticsEvent.Timestamp.ToString("dd.MM.yy HH:mm:ss.fff"),
                Desc = videoAnalyticsEvent.GetDesc(),
                Level = videoAnalyticsEvent.IsStart
            });
            // Only one row is added per call, so removing the single last (oldest) row keeps the
            // count at 1000 once the limit is reached.
            if (((System.Collections.ICollection)listView.Items).Count > 1000)
            {
                ((System.Collections.IList)listView.Items).RemoveAt(((System.Collections.ICollection)listView.Items).Count - 1);
            }
        }
    }
}
