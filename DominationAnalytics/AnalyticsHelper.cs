/*
 * Turns a people-counter analytics event into in/out counts. By default, down counts as in and up
 * as out; invertDirection swaps them. Any other event type yields null.
 */
using vi;

namespace DominationAnalytics
{
    public static class AnalyticsHelper
    {

        public static PeopleCounterData PeopleCounterData(this VideoAnalyticsEvent ev, bool invertDirection)
        {
            var pceVent = ev as DominationPeopleCounterEvent;

            if (pceVent == null)
            {
                return null;
            }

            return new PeopleCounterData
            {
                CurrentIn = invertDirection ? pceVent.CurrentUp : pceVent.CurrentDown,
                CurrentOut = invertDirection ? pceVent.CurrentDown : pceVent.CurrentUp,
                TotalIn = invertDirection ? pceVent.TotalUp : pceVent.TotalDown,
                TotalOut = invertDirection ? pceVent.TotalDown : pceVent.TotalUp
            };
        }

    }
}
