/*
 * Represents an audio channel as an index plus a GSM flag, with a text form ("1 GSM" or "3") that
 * Parse turns back into an equal channel. Equality and hashing both use the index and the flag.
 */
using System;

namespace vi
{
	public class AudioChannel
	{
		private int index;
		private bool isMB;

		public int Index
		{
			get { return index; }
		}

		public bool IsMB
		{
			get { return isMB; }
		}

		public AudioChannel(int index, bool isMB)
		{
			// A GSM channel keeps only index % 2, so new AudioChannel(5, true) stores 1 and is
			// equal to new AudioChannel(1, true).
			if (isMB)
				index %= 2;
			this.index = index;
			this.isMB = isMB;
		}

		public override string ToString()
		{
			return index + (isMB ? " GSM" : string.Empty);
		}

		public static AudioChannel Parse(string s)
		{
			var split = s.Split(' ');
			var index = int.Parse(split[0]);
			var isMB = split.Length > 1 && split[1] == "GSM";
			return new AudioChannel(index, isMB);
		}

		public static bool operator ==(AudioChannel x, AudioChannel y)
		{
			if((object)x == null)
				return (object)y == null;
			return x.Equals(y);
		}

		public static bool operator !=(AudioChannel x, AudioChannel y)
		{
			if (x == null)
				return y != null;
			return !x.Equals(y);
		}

		public override bool Equals(object obj)
		{
			var y = obj as AudioChannel;
			if (y == null)
				return false;
			return isMB == y.isMB && index == y.index;
		}

		public override int GetHashCode()
		{
			// The + 1 keeps index 0 away from hash 0, and the GSM flag negates the result: (0,
			// false) hashes to 1 and (0, true) to -1.
			var hashCode = index.GetHashCode() + 1;
			return isMB ? -hashCode : hashCode;
		}
	}
}
