using System;
using System.Timers;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
/// <summary>
/// Single shared CPU load sampler, refreshed every 500 ms on a timer thread.
/// </summary>
public class ЗагрузкаПроцессора : IDisposable
{
	private ICPUUsage cpuUsage;
	private float usage;
	private int measureTime;

	private const int timerInterval = 500;
	private System.Timers.Timer timer;

	private static ЗагрузкаПроцессора _instance;

	private ЗагрузкаПроцессора(ICPUUsage cpuUsage)
	{
		this.cpuUsage = cpuUsage;

		timer = new System.Timers.Timer(timerInterval);
		timer.AutoReset = true;
		timer.Elapsed += timer_Elapsed;
		timer.Start();

		// Takes one reading right away so Значение and the overload check are valid before the
		// first tick.
		usage = cpuUsage.Usage;
		measureTime = Environment.TickCount;
	}

	void timer_Elapsed(object sender, ElapsedEventArgs e)
	{
		usage = cpuUsage.Usage;
		measureTime = Environment.TickCount;
	}

	public void Dispose()
	{
		timer.Stop();
	}

	public static ЗагрузкаПроцессора Instance
	{
		get
		{
			if (_instance == null)
			{
				try
				{
					// Sources are tried in order: GetSystemTimes, then the performance counter,
					// then a stub that always reports -1.
					_instance = new ЗагрузкаПроцессора(new CPUUsageGetSystemTimes());
				}
				catch
				{
					try
					{
						_instance = new ЗагрузкаПроцессора(new CPUUsagePerformanceCounter());
					}
					catch
					{
						_instance = new ЗагрузкаПроцессора(new CPUUsageStub());
					}
				}
			}

			return _instance;
		}
	}

	public float Значение
	{
		get { return usage; }
	}

	/// <summary>Проверяет не перегружен ли процессор.</summary>
	public bool IsCPUOverload()
	{
		// Если время на которое мы получили загрузку системы превышает несколько больше
		// интервала таймера, то тупо грохаем систему. Если этого не сделать,
		// то получается когда на компьютере что-то работает если не грузит сильно процессор
		// то мы его не перегружаем и идем дальше. На слабых машинках при этом есть шанс что система
		// окажется перегружена!
		if ((Environment.TickCount - measureTime) > (timerInterval * 2))
			return true;

		// With the stub the value stays -1, so only a stale sample can signal overload. Example:
		// last sample 1200 ms ago > 1000 ms, so overloaded.
		return usage >= 99;
	}
}
}
