/*
 * Converts a Size to and from text of the form width, divider, height, with 'x' as the default
 * divider, e.g. 640x480.
 */
using System;
using System.Drawing;


namespace commonUtils
{
	public static class SerializeHelper
	{
		public static string Size_ToString(Size value)
		{
			return Size_ToString(value, 'x');
		}

		public static string Size_ToString(Size value, char divider)
		{
			return value.Width.ToString() + divider +
				value.Height;
		}

		public static Size Size_Parse(string s)
		{
			return Size_Parse(s, 'x');
		}

		public static Size Size_Parse(string s, char divider)
		{
			// Anything other than exactly two parts throws, so "1x2x3" fails; int.Parse then
			// rejects non-numeric parts.
			var ss = s.Split(divider);
			if (ss.Length != 2)
				throw new FormatException("Строка должна иметь формат вида 10" + divider + "20, где первое число ширина, второе высота.");
			return new Size(
				int.Parse(ss[0]),
				int.Parse(ss[1]));
		}
	}
}
