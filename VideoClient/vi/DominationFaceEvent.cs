/*
 * Carries one face object decoded by the event factory: its ID, four per-object bytes, a bounding
 * rectangle, an optional JPEG crop and the key and delta frame indices it belongs to.
 */
using System;
using Domination.Net;

namespace vi
{
	public class DominationFaceEvent : VideoAnalyticsEvent
	{
		public DominationFaceEvent(Host host, int channelID, DateTime timestamp, AnalyticsEventType eventType) : base(host, channelID, timestamp, eventType)
		{
		}

		public int ObjectID { get; internal set; }

		public byte CountTolerance { get; internal set; }

		public byte ColorConfidence { get; internal set; }

		public byte BlurVariance { get; internal set; }

		public byte Nothing { get; internal set; }

		public int X { get; internal set; }

		public int Y { get; internal set; }

		public int Width { get; internal set; }

		public int Height { get; internal set; }

		/// <summary>
		/// Stays null when the record's JPEG length is zero.
		/// </summary>
		public byte[] FaceJpeg { get; internal set; }

		public int KeyFrameIndex { get; internal set; }

		public int DeltaFrameIndex { get; internal set; }
	}
}
