/*
 * Recognises descriptions of the form "D:a/b,c/d" anywhere in the text and parses them into
 * current and total up and down counts; callers check IsMatch, set Description, then call Fill.
 */
using System;
using System.Text.RegularExpressions;
using Domination.Net;

namespace vi
{
	public class DominationPeopleCounterEvent : VideoAnalyticsEvent
	{
		private static readonly Regex DescriptionRegex = new Regex(@"D:(\d+)\/(\d+),(\d+)\/(\d+)", RegexOptions.Compiled);

		public DominationPeopleCounterEvent(Host host, int channelID, DateTime timestamp, AnalyticsEventType eventType) : base(host, channelID, timestamp, eventType)
		{
		}

		public static bool IsMatch(string description)
		{
			if (description == null)
				return false;

			return DescriptionRegex.IsMatch(description);
		}

		public int CurrentUp { get; private set; }

		public int CurrentDown { get; private set; }

		public int TotalUp { get; private set; }

		public int TotalDown { get; private set; }

		public void Fill()
		{
			if (Description == null)
				return;

			var match = DescriptionRegex.Match(Description);
			if (match.Success)
			{
				// Each pair lists down before up: "D:3/5,10/12" gives CurrentDown 3, CurrentUp 5,
				// TotalDown 10 and TotalUp 12.
				string currentDown = match.Groups[1].Value;
				string currentUp = match.Groups[2].Value;
				string totalDown = match.Groups[3].Value;
				string totalUp = match.Groups[4].Value;
				// A digit run beyond int range makes int.Parse throw; without a match all four
				// counts stay zero.
				CurrentDown = int.Parse(currentDown);
				CurrentUp = int.Parse(currentUp);
				TotalDown = int.Parse(totalDown);
				TotalUp = int.Parse(totalUp);
			}
		}
	}
}
