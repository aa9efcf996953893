/*
 * Pairs a camera URL with a display description and an optional sound flag. Ordering, equality and
 * hashing use the URL only, while ToString shows the description.
 */
using System;

namespace vi
{
	public class IPCamURLDescription : IComparable<IPCamURLDescription>
	{
		public string URL { get; private set; }
		public string Description { get; private set; }
		public bool? Sound { get; private set; }

		/// <summary>
		/// A null URL becomes an empty string in both properties. The three-argument constructor
		/// keeps nulls as given.
		/// </summary>
		public IPCamURLDescription(string url)
		{
			URL = url ?? string.Empty;
			Description = url ?? string.Empty;
		}

		public IPCamURLDescription(string url, string description, bool? sound)
		{
			URL = url;
			Description = description;
			Sound = sound;
		}

		public int CompareTo(IPCamURLDescription other)
		{
			// The comparison is ordinal, so it is case-sensitive and culture-independent.
			return string.CompareOrdinal(URL, other.URL);
		}

		public override string ToString()
		{
			return Description;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// An exact runtime type match is required, so a subclass instance never equals a base
			// instance with the same URL.
			if (obj.GetType() != GetType()) return false;
			return Equals((IPCamURLDescription)obj);
		}

		protected bool Equals(IPCamURLDescription other)
		{
			return string.Equals(URL, other.URL);
		}

		public override int GetHashCode()
		{
			return (URL != null ? URL.GetHashCode() : 0);
		}
	}
}
