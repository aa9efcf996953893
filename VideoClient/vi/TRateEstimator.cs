/*
 * Adjusts per-camera stream rates to CPU load. Estimate compares the current load with the
 * configured maximum and moves every camera's rate_s one rung up or down its availableRates
 * ladder. Each move is capped at that camera's rate_max.
 */
using System;
using System.Collections;

namespace vi
{
	public class EstimateCamInfo
	{
		/// <summary>
		/// Any camera whose rate_s equals this value is left unchanged by increaseRate and
		/// decreaseRate. The default is Zero, and an unset rate_s also reads as Zero, so such a
		/// camera stays put.
		/// </summary>
		private VideoStreamSpeed manualAdjustRate = VideoStreamSpeed.Zero; // 0 = НЕ ВЫСТАВЛЯТЬ!!!
		public VideoStreamSpeed rate_max;
		public VideoStreamSpeed rate_s;
		public VideoStreamSpeed[] availableRates;
		public object Tag;

		public EstimateCamInfo(VideoStreamSpeed[] availableRates)
		{
			this.availableRates = availableRates;
		}

		public EstimateCamInfo(VideoStreamSpeed[] availableRates, VideoStreamSpeed manualAdjustRate) {
			this.availableRates = availableRates;
			this.manualAdjustRate = manualAdjustRate;
		}

		public void increaseRate(int step)
		{
			if (rate_s == manualAdjustRate)
				return;

			// Picks the first rate above the current one. With availableRates ordered from slowest
			// to fastest, that is the next rung up. If no rate is higher, rate_s is unchanged.
			for (int i = 0; i < availableRates.Length ; i++)
			{
				if (rate_s < availableRates[i])
				{
					rate_s = availableRates[i];
					break;
				}
			}

			if (rate_s > rate_max)
				rate_s = rate_max;
		}

		public void decreaseRate(int step)
		{
			try {
				if (rate_s == manualAdjustRate)
					return;

				// Scans from the top for the first rate below the current one, which is the next
				// rung down on an ascending ladder.
				for (int i = availableRates.Length-1 ; i >= 0 ; i--)
					if (rate_s > availableRates[i]) {
						rate_s = availableRates[i];
						return;
					}
			} finally {
				// This runs in finally, so the rate_max cap applies on every exit, including the
				// early return.
				if (rate_s > rate_max)
					rate_s = rate_max;
			}
		}
	}

	public class TRateEstimator
	{
		private int maxCPULoad;

		public int MaxCPULoad
		{
			set
			{
				maxCPULoad = value;
			}
		}

		public void Estimate(ArrayList infoList, int curCPULoad)
		{
			// The load is raised to at least 1 so the division below cannot divide by zero. A load
			// equal to maxCPULoad counts as no overload, so rates go up. For example, a load of 80
			// against a maximum of 40 is an overload, giving step 80 / 40 = 2.
			curCPULoad = Math.Max(curCPULoad,1);
			bool cpuOverload = curCPULoad > maxCPULoad;
			int  step  = cpuOverload ? curCPULoad / maxCPULoad : maxCPULoad / curCPULoad;
			foreach (EstimateCamInfo info in infoList)
			{
				if (!cpuOverload)
					info.increaseRate(step);
				else
					info.decreaseRate(step);
			}
		}
	}
}
