/*
 * Formats a byte collection as lowercase hexadecimal text, two characters per byte, in the
 * collection's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace commonUtils
{
	public static class HexHelper
	{
		private const string LowercaseLookup = "0123456789abcdef";
		private const string UppercaseLookup = "0123456789ABCDEF";

		public static string ToHexString(this ICollection<byte> value)
		{
			if (value == null) throw new ArgumentNullException("value");
			StringBuilder stringBuilder = new StringBuilder(value.Count * 2);
			foreach (byte val in value)
			{
				// High nibble then low nibble: 175 gives 175 >> 4 = 10 → 'a' and 175 & 15 = 15 →
				// 'f', so "af".
				stringBuilder.Append(LowercaseLookup[val >> 4]);
				stringBuilder.Append(LowercaseLookup[val & 15]);
			}
			return stringBuilder.ToString();
		}
	}
}
