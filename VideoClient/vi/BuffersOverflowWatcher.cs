/*
 * Watches frame sizes against per-stream size limits, keeping separate values for the main stream
 * and the substream. Warnings trigger at 90% of a limit. Delta-frame sizes add up per stream
 * between I-frames. Each I-frame checks the accumulated delta total, resets it, and then checks
 * its own size. The two flags stay set until Reset.
 */
using System.Resources;
using Microsoft.Win32;
using Clients;

namespace vi
{
	internal class BuffersOverflowWatcher : IBuffersOverflowWatcher
	{
		private readonly int bufLimit;
		private readonly int bufLimitSubStream;
		private readonly int warningLimit;
		private readonly int warningLimitSubStream;
		private int deltaAmount = 0;
		private int deltaAmountSubStream = 0;

		public bool WasIFrameLimitReached { get; private set; }
		public bool WasDeltaFrameLimitReached { get; private set; }

		/// <summary>
		/// Server-supplied limits are used only when the version marks them current and both values
		/// parse as integers. Otherwise both limits default to 2 MiB.
		/// </summary>
		public static BuffersOverflowWatcher CreateFor(TServer server)
		{
			if (server.Version.IsMaxFrameSizeActual) // если значения устарели то возвращаем значения по умолчанию.
			{
				int bufLimit, bufLimitSubStream;
				if (int.TryParse(server.GetStrValue("server.maxframesize"), out bufLimit)
					&& int.TryParse(server.GetStrValue("server.maxframesize2"), out bufLimitSubStream))
					return new BuffersOverflowWatcher(bufLimit, bufLimitSubStream);
			}

			return new BuffersOverflowWatcher(2 * 1024 * 1024, 2 * 1024 * 1024);
		}

		public void Reset()
		{
			WasIFrameLimitReached = false;
			WasDeltaFrameLimitReached = false;
		}

		private BuffersOverflowWatcher(int bufLimit, int bufLimitSubStream)
		{
			this.bufLimit = bufLimit;
			this.bufLimitSubStream = bufLimitSubStream;
			// Integer division is used, so a 2097152-byte limit gives 2097152 - 209715 = 1887437.
			warningLimit = bufLimit - bufLimit / 10;
			warningLimitSubStream = bufLimitSubStream - bufLimitSubStream / 10;
		}

		public void OnIFrame(int dataSize, bool isSubstream)
		{
			// Deltas must be checked before the total is reset, or the sum since the previous
			// I-frame would be lost. Deltas arriving after the last I-frame are checked only at
			// the next one.
			CheckDeltas(isSubstream);
			if (isSubstream)
				deltaAmountSubStream = 0;
			else
				deltaAmount = 0;
			if (dataSize >= (isSubstream ? warningLimitSubStream : warningLimit))
				WasIFrameLimitReached = true;
		}

		private void CheckDeltas(bool isSubstream)
		{
			if (isSubstream ? deltaAmountSubStream >= warningLimitSubStream : deltaAmount >= warningLimit)
				WasDeltaFrameLimitReached = true;
		}

		public void OnDelta(int bufDataSize, bool isSubstream)
		{
			if (isSubstream)
				deltaAmountSubStream += bufDataSize;
			else
				deltaAmount += bufDataSize;
		}

    }
}
