/*
 * Watches operations by counting down each registered entry on a one-second timer. A caller calls
 * Add on the thread to be watched and Remove once the operation finishes. An entry whose count
 * runs out is logged as Critical, its thread is aborted, and it is dropped from the list. For
 * example, a timeout of 3 is acted on at the fourth tick, about four seconds after Add.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using vi;
using commonUtils;
using System.Collections;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Прерывает зависшие на долгое время потоки.
	/// </summary>
	public class HungThreadController
	{
		private ILogSystem logSystem;
		private Timer timer;
		private ArrayList threads = new ArrayList();
		private NamedObject threads_SyncRoot = new NamedObject("HungThreadController.threads_SyncRoot");

		public HungThreadController(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			// The first tick comes after one second, then one every second.
			timer = new Timer(tick, this, 1000, 1000);
		}

		public void Dispose()
		{
			timer.Dispose();
			threads.Clear();
		}

		public MonitoringInfo Add(string actionDescription, int timeOut)
		{
			// timeOut is a number of one-second ticks. The entry records the calling thread, so
			// Add must be called on the thread to be watched.
			MonitoringInfo info = new MonitoringInfo(actionDescription, timeOut);
			using (TimedLock lock1 = TimedLock.Lock(threads_SyncRoot))
			{
				threads.Add(info);
			}

			return info;
		}

		public void Remove(MonitoringInfo info)
		{
			using (TimedLock lock1 = TimedLock.Lock(threads_SyncRoot))
			{
				threads.Remove(info);
			}
		}

		private void tick(object state)
		{
			using (TimedLock lock1 = TimedLock.Lock(threads_SyncRoot))
			{
				List<MonitoringInfo> needRemove = new List<MonitoringInfo>();
				foreach (MonitoringInfo info in threads)
				{
					// Post-decrement means a count of 3 is seen as 3, 2, 1 and then 0, so the
					// entry fires on the fourth tick.
					if (info.counter-- <= 0)
					{
						String msg = "Долгое ожидание во время операции : " + info.description;
						logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Critical));
						info.thread.Abort();

						needRemove.Add(info);
					}
				}

				// Expired entries are removed after the loop because the ArrayList cannot be
				// changed while it is being enumerated.
				commonUtils.Utils.RemoveItems(threads, needRemove);
			}
			
		}

		public class MonitoringInfo
		{
			public string description;
			public int counter;
			public Thread thread;

			public MonitoringInfo(string description, int counter)
			{
				this.description = description;
				this.counter = counter;
				this.thread = Thread.CurrentThread;
			}
		}	
	}
}
