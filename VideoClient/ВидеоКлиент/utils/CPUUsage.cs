/*
 * Three interchangeable ways of reading overall CPU load as a percentage behind ICPUUsage. One
 * reads a Windows performance counter, one computes load from successive GetSystemTimes snapshots,
 * and one always reports -1 when no measurement is available.
 */
using System;
using System.Runtime.InteropServices;
using NLog;

namespace ВидеоКлиент.utils
{

/// <summary>
/// Reads load from the performance counter for processor instance "0".
/// </summary>
public class CPUUsagePerformanceCounter : ICPUUsage
{
	private static readonly Logger log = LogManager.GetCurrentClassLogger();

	private System.Diagnostics.PerformanceCounter performanceCounter;

	public float Usage
	{
		get { return performanceCounter.NextValue(); }
	}

	public CPUUsagePerformanceCounter()
	{
		performanceCounter = new System.Diagnostics.PerformanceCounter();
		// The first NextValue call primes the counter. If the English category name throws, the
		// same counter is retried with the Russian-localized category and counter names; a second
		// failure escapes the constructor.
		try
		{
			performanceCounter.CategoryName = "Processor";
			performanceCounter.CounterName = "% Processor Time";
			performanceCounter.InstanceName = "0";
			performanceCounter.NextValue();
		}
		catch
		{
			performanceCounter.CategoryName = "Процессор";
			performanceCounter.CounterName = "% загруженности процессора";
			performanceCounter.InstanceName = "0";
			performanceCounter.NextValue();
		}
	}
};

public class CPUUsageGetSystemTimes : ICPUUsage
{
	private UInt64 prevIdleTime, prevKernelTime, prevUserTime;
	private UInt64 idleTime, kernelTime, userTime;
	private float diffIdleTime, diffKernelTime, diffUserTime;

	[DllImport("Kernel32.dll")]
	private static extern bool GetSystemTimes(out UInt64 idleTime, out UInt64 kernelTime, out UInt64 userTime);

	/// <summary>
	/// Takes the baseline snapshot, and throws if the call fails, so each Usage read is a delta
	/// from the previous one.
	/// </summary>
	public CPUUsageGetSystemTimes()
	{
		if (!GetSystemTimes(out prevIdleTime, out prevKernelTime, out prevUserTime))
			throw new Exception();
	}

	public float Usage
	{
		get
		{
			if (!GetSystemTimes(out idleTime, out kernelTime, out userTime))
				return -1;

			diffIdleTime = (float)(idleTime - prevIdleTime);
			diffKernelTime = (float)(kernelTime - prevKernelTime);
			diffUserTime = (float)(userTime - prevUserTime);

			prevIdleTime = idleTime;
			prevKernelTime = kernelTime;
			prevUserTime = userTime;

			// Kernel time includes idle time, so busy = kernel + user - idle. Example: idle 600,
			// kernel 800, user 200 gives div 1000 and (1000-600)*100/1000 = 40. A failed call
			// returns -1, and no elapsed time returns 1.
			float div = diffKernelTime + diffUserTime;
			if (div == 0)
				return 1;
			else
				return ((div - diffIdleTime) * 100) / div;
		}
	}
}

public class CPUUsageStub : ICPUUsage
{
	public float Usage
	{
		get { return -1; }
	}
}
}
