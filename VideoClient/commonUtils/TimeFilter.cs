/*
 * Lets a value through when it differs from the last accepted one or when intervalMs milliseconds
 * have passed since that acceptance.
 */
using System;


namespace commonUtils
{
	public class TimeFilter<T>
	{
		private T value;
		private int prevTicks;
		private int intervalMs;

		public TimeFilter(int intervalMs, T initialValue = default(T))
		{
			this.value = initialValue;
			this.intervalMs = intervalMs;
		}

		public bool Check(T newValue)
		{
			int ticks = Environment.TickCount;
			if (newValue.Equals(value) && ticks - prevTicks < intervalMs)
				return false;

			value = newValue;
			prevTicks = ticks;

			return true;
		}
	}
}
