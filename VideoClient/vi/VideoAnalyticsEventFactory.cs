/*
 * Turns analytics messages into event objects. Read decodes a binary buffer where record type 1 is
 * one event with a text description and type 2 a run of face objects, each sent to the callback as
 * soon as it is read; Parse builds one event from a text signal. Both pass Custom types through
 * GetEventType, which infers face or area events from the description.
 */
using System;
using System.IO;
using Buffers;
using Domination.Net;

namespace vi
{
	static class VideoAnalyticsEventFactory
	{
		/// <summary>
		/// Non-Custom types return unchanged. For "face:1" the result is Face with isStart true;
		/// any other text after the first colon sets it false.
		/// </summary>
		private static AnalyticsEventType GetEventType(AnalyticsEventType eventType, ref bool isStart, string description)
		{
			try
			{
				if (eventType != AnalyticsEventType.Custom)
					return eventType;

				if (description.Contains("face:"))
				{
					description = description.Replace(Environment.NewLine, string.Empty);
					isStart = description.Split(':')[1] == "1";
					return AnalyticsEventType.Face;
				}

				// With newlines turned into underscores, part 1 must be the Passing entry and part
				// 2 Entering/Exiting; "1" in either gives EnterArea, else ExitArea. E.g. lines
				// "Header", "Passing:0", "Entering/Exiting:1" give EnterArea.
				if (description.Contains("Passing") && description.Contains("Entering/Exiting") && description.Contains("Appearing/Disappearing"))
				{
					description = description.Replace(Environment.NewLine, "_");

					if (description[description.Length - 1] == '_')
						description = description.Remove(description.Length - 1);

					var descrParts = description.Split('_');
					string Passing = descrParts[1];
					string Entering = descrParts[2]; // Entering/Exiting
					string strValue = Passing.Split(':')[1];

					if (strValue == "1")
						return AnalyticsEventType.EnterArea;

					strValue = Entering.Split(':')[1];

					if (strValue == "1")
						return AnalyticsEventType.EnterArea;

					return AnalyticsEventType.ExitArea;
				}
			}
			catch (Exception exception)
			{
				// Errors such as a missing colon or too few parts are printed and rethrown.
				Console.WriteLine(exception);
				throw;
			}
			return AnalyticsEventType.Unknown;
		}

		public static void Read(TBuffer buffer, Host host, int timeOffset, Action<VideoAnalyticsEvent> onNewEvent)
		{
			var buf = buffer.buffer;
			using (var mem = new MemoryStream(buf, 0, buffer.DataSize))
			{
				using (var reader = new BinaryReader(mem))
				{
					byte source = buffer.ImageHeader.source;

					// The header time plus timeOffset gives the timestamp, and the header's source
					// byte is the channel ID for every event in this buffer.
					DateTime timeFixed = Utils.TimeConverter.timeIndex2time((int) buffer.ImageHeader.time + timeOffset);
					int type = reader.ReadInt32();

					if (type == 1)
					{
						AnalyticsEventType eventType = (AnalyticsEventType) reader.ReadInt32();
						int isStart = reader.ReadInt32();
						reader.ReadInt32();
						// The text runs to the end of the data minus its last byte, clamped to
						// zero length.
						string descr =  commonUtils.DominationEncoding.GetString(buf, (int)mem.Position, Math.Max(0, (int)(mem.Length - mem.Position) - 1));

						bool isStartBool = isStart > 0;
						eventType = GetEventType(eventType, ref isStartBool, descr);
						// Here the counter event needs both the PeopleCounter type and a matching
						// description.
						if (eventType == AnalyticsEventType.PeopleCounter && DominationPeopleCounterEvent.IsMatch(descr))
						{
							var ev = new DominationPeopleCounterEvent(host, source, timeFixed, eventType)
							{
								IsStart = isStartBool, Description = descr
							};

							ev.Fill();
							onNewEvent(ev);
							return;
						}

						var objEvent = new VideoAnalyticsEvent(host, source, timeFixed, eventType) { IsStart = isStartBool, Description = descr };
						onNewEvent(objEvent);
					}
					else if (type == 2)
					{
						AnalyticsEventType eventType = (AnalyticsEventType) reader.ReadInt32();
						reader.ReadInt32();
						int keyFrameIndex = reader.ReadInt32();
						int deltaFrameIndex = reader.ReadInt32();
						int objectsCount = reader.ReadInt32();

						// Each record holds an int ID, four bytes, four rectangle ints and a
						// length-prefixed JPEG; reading continues until the stream ends.
						while (mem.Position != mem.Length)
						{
							var ev = new DominationFaceEvent(host, source, timeFixed, eventType)
							{
								IsStart = true,
								KeyFrameIndex = keyFrameIndex,
								DeltaFrameIndex = deltaFrameIndex,
								Description = string.Empty,
								ObjectID = reader.ReadInt32(),
								Nothing = reader.ReadByte(),
								BlurVariance = reader.ReadByte(),
								ColorConfidence = reader.ReadByte(),
								CountTolerance = reader.ReadByte(),
								X = reader.ReadInt32(),
								Y = reader.ReadInt32(),
								Width = reader.ReadInt32(),
								Height = reader.ReadInt32()
							};

							int jpegLength = reader.ReadInt32();
							// A negative or over-long length stops decoding; earlier objects stay
							// delivered and this one is dropped.
							if (jpegLength < 0 || mem.Position + jpegLength > mem.Length)
							{
								mem.Seek(0, SeekOrigin.End);
								return;
							}

							if (jpegLength > 0)
								ev.FaceJpeg = reader.ReadBytes(jpegLength);
							onNewEvent(ev);
						}
					}
					
				}
			}
		}

		/// <code>
		///   string[] strBody = new string[]     
        ///   {
        ///         signalParts[0], // Channel ID 
        ///         signalParts[1], // Channel name 
        ///         signalParts[2], // buf
        ///   };
		 /// </code>
		 /// <param name="signalParts"></param>
		/// <param name="host"></param>
		/// <returns></returns>
		public static VideoAnalyticsEvent Parse(string[] signalParts, NetAddress host, DateTime timestamp)
				 {
				     // Returns null if the channel, start flag or type is not an integer or the
				     // body has fewer than three space-separated parts; a body of "1 5 D:2/3,4/5"
				     // gives a started people-counter event.
				     int channelID; 
				     if (!int.TryParse(signalParts[0], out channelID))
				         return null;
				 
				     string[] strPartsOfBuf = signalParts[2].Split(' ');
				 
				     if (strPartsOfBuf.Length < 3)
				         return null;
				     
				     int intStart;
				 		if (!int.TryParse(strPartsOfBuf[0], out intStart))
							     return null; 

				     int typeInt;
				 		if (!int.TryParse(strPartsOfBuf[1], out typeInt))
				         return null; 

				     AnalyticsEventType type = (AnalyticsEventType) typeInt;
				 
				     // Only the third part is used, so description text after a space is lost.
				     var description = strPartsOfBuf[2];
				 
				     bool isStart = intStart > 0;
				     type = GetEventType(type, ref isStart, description);
				     
				     if(DominationPeopleCounterEvent.IsMatch(description))
				         {
				             var pcEvent = new DominationPeopleCounterEvent(host, channelID, timestamp, type) {IsStart = isStart, Description = description};
				             pcEvent.Fill();
				             return pcEvent;
				         }
				 
				     return new VideoAnalyticsEvent(host, channelID, timestamp, type) {IsStart = isStart, Description = description};
				 }

	}
}
