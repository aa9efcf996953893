/*
 * Exception for scanner parse errors that carries the scanner's line and position counters at the
 * character that failed.
 */
using System;

namespace ВидеоКлиент.Логика.ServerRegistry
{
	public class ParseException : Exception
	{
		private uint line;
		public uint Line { get { return line; } }

		private uint position;
		public uint Position { get { return position; } }

		public ParseException(string message, uint line, uint position)
			: base(message)
		{
			this.line = line;
			this.position = position;
		}
	}
}
