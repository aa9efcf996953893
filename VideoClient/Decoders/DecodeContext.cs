/*
 * Per-client state shared by the decode threads of a decode list: the wrapper pool, the expected
 * frame gap, a stopwatch that times how long a decoded frame has waited for delivery, and a queue
 * of processor numbers. A thread enqueues its number when it takes a frame, waits while another
 * number heads the queue, and removes its entry after delivering. This makes frames decoded in
 * parallel leave in the order they were taken.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using commonUtils;
using vi;

namespace Decoders
{
	public class DecodeContext
	{
		public DecodeContext(string name)
		{
			outputOrder = new Queue<int>();
			outputOrder_SyncRoot = new NamedObject(name + "outputOrder_SyncRoot");
		}

		public DataMementoWrapperPool<OneBufferWrapper> WrappersPool { get; set; }

		public int CalculatedTimegap { get; set; }

		private Stopwatch stopwatch;
		public void ResetStopwatch() { if (stopwatch != null) stopwatch.Reset(); }
		/// <summary>
		/// Reads zero both before the first StartWaiting and after ResetStopwatch, which stops the
		/// stopwatch and zeroes it.
		/// </summary>
		public int WaitingMilliseconds { get { return stopwatch != null ? (int)stopwatch.ElapsedMilliseconds : 0; } }

		public bool IFrameRequired { get; set; }

		public void StartWaiting()
		{
			if (stopwatch == null)
				stopwatch = Stopwatch.StartNew();
			else
				stopwatch.Restart();
		}

		Queue<int> outputOrder;
		NamedObject outputOrder_SyncRoot;

		public bool NeedWaitOutputOrder(int processorNo)
		{
			using (TimedLock.Lock(outputOrder_SyncRoot))
			{
				if (outputOrder.Count == 0)
					return false;
				
				int firstNo = outputOrder.Peek();
				return firstNo != processorNo;
			}
		}

		public void FreeOutputOrder(int processorNo)
		{
			using (TimedLock.Lock(outputOrder_SyncRoot))
			{
				if (outputOrder.Count > 0)
				{
					int firstNo = outputOrder.Dequeue();
					// If the caller is not at the head, the head is put back in front and the
					// caller's last entry is removed instead; for example, [2,1,3,1] with
					// processorNo 1 becomes [2,1,3].
					if (firstNo != processorNo)
					{
						bool skipped = false;
						var list =
							outputOrder.Reverse()
							           .Where(value => skipped || value != processorNo || (skipped = true) == false)
							           .Reverse()
							           .ToList();
						outputOrder.Clear();
						outputOrder.Enqueue(firstNo);
						foreach (var value in list)
							outputOrder.Enqueue(value);
					}
				}
			}
		}

		public void SetOutputOrder(int processorNo)
		{
			using (TimedLock.Lock(outputOrder_SyncRoot))
			{
				outputOrder.Enqueue(processorNo);
			}
		}
	}
}
