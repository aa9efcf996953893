/*
 * Keeps a rolling record of CPU load, one sample per tick of the supplied timer, in a ring buffer
 * of at most 60 entries, and writes it oldest-first to the debug log when Log is called. The
 * subscription and Log are both conditional on the LOGLOCKS symbol, so in builds without it no
 * samples are taken and Log calls vanish.
 */
using System;
using ВидеоКлиент.Imp;
using vi;

namespace ВидеоКлиент.utils
{
	public class CPUUsageHistory
	{
		private ЗагрузкаПроцессора загрузкаПроцессора;
		private Таймер секундныйТаймер;
		private ILogSystem logSystem;

		private CPUUsage[] ringBuffer = new CPUUsage[Math.Min(TimedLock.DefaultTimeout, 60)];
		/// <summary>
		/// Slot the next sample goes into; once the buffer is full this is also the oldest sample.
		/// </summary>
		private int currIndex;
		/// <summary>
		/// Count of filled slots, rising to ringBuffer.Length and staying there.
		/// </summary>
		private int actualDataLength;

		protected static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

		public CPUUsageHistory(ЗагрузкаПроцессора загрузкаПроцессора, Таймер секундныйТаймер, ILogSystem logSystem)
		{
			this.загрузкаПроцессора = загрузкаПроцессора;
			this.секундныйТаймер = секундныйТаймер;
			this.logSystem = logSystem;
			subscribe();
		}

		public void Dispose()
		{
			секундныйТаймер.Tick -= секундныйТаймер_Tick;
		}

		/// <summary>
		/// Calls to this method are removed at compile time unless LOGLOCKS is defined, so the
		/// constructor subscribes to the timer only in such builds.
		/// </summary>
		[System.Diagnostics.Conditional("LOGLOCKS")]
		private void subscribe()
		{
			секундныйТаймер.Tick += секундныйТаймер_Tick;
		}

		private void секундныйТаймер_Tick(object sender, EventArgs e)
		{
			// The elements are structs stored in the array, so their fields are set in place
			// without copying the struct out.
			ringBuffer[currIndex].Time = DateTime.Now;
			ringBuffer[currIndex].Value = (int)Math.Ceiling(загрузкаПроцессора.Значение);
			currIndex++;
			if (currIndex >= ringBuffer.Length)
				currIndex = 0;
			actualDataLength = Math.Min(actualDataLength + 1, ringBuffer.Length);
		}

		public struct CPUUsage
		{
			public DateTime Time;
			public int Value;

			public override string ToString()
			{
				return "[" + Time.ToLongTimeString() + "] " + Value;
			}
		}

		[System.Diagnostics.Conditional("LOGLOCKS")]
		public void Log()
		{
			string str = "CPU usage: " + Environment.NewLine;

			// When the buffer is not full, the walk starts at slot 0 (-1 is pre-incremented). When
			// it is full, it starts at currIndex, the oldest slot. Example: 60 slots and currIndex
			// 5 prints slots 5..59 and then 0..4.
			for (int i = actualDataLength, index = actualDataLength < ringBuffer.Length ? -1 : currIndex; i > 0; i--)
			{
				if (++index >= ringBuffer.Length)
					index = 0;
				str += ringBuffer[index] + Environment.NewLine;
			}
			log.Debug(str);
		}
	}
}
