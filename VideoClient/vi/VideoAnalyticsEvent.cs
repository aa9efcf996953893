/*
 * Base event for one host channel: host, channel, time and type are fixed at construction, while
 * the start flag, description and image are filled in later.
 */
using System;
using System.Drawing;
using Domination.Net;

namespace vi
{
	public class VideoAnalyticsEvent
	{
		public Host Host { get; }

		public int ChannelID { get; }

		public DateTime Timestamp { get; }

		public bool IsStart { get; set; }

		public AnalyticsEventType EventType { get; }

		public string Description { get; internal set; }

		public Bitmap Image { get; private set; }

		public event Action<VideoAnalyticsEvent> ImageRecieved;

		/// <summary>
		/// Handlers fire at most once: the list is cleared after the first new image, and passing
		/// the same bitmap again does nothing.
		/// </summary>
		public void UpdateImage(Bitmap image)
		{
			if (ReferenceEquals(Image, image))
				return;

			Image = image;
			ImageRecieved?.Invoke(this);
			ImageRecieved = null;
		}

		public VideoAnalyticsEvent(Host host, int channelID, DateTime timestamp, AnalyticsEventType eventType)
		{
			Host = host;
			ChannelID = channelID;
			Timestamp = timestamp;
			EventType = eventType;
		}

		public override string ToString()
		{
			return string.Format("Time = {0}, ChannelID = {1}, IsStart = {2}, EventType = {3}, Description = {4}", Timestamp, ChannelID, IsStart, EventType, Description);
		}
	}
}
