/*
 * Adds GetDesc, mapping an event's type to its enum description.
 */
namespace vi
{
	public static class VideoAnalyticsEventExtension
	{
		public static string GetDesc(this VideoAnalyticsEvent vaEvent)
		{
			return commonUtils.Utils.GetEnumDescription(vaEvent.EventType);
		}
	}
}
