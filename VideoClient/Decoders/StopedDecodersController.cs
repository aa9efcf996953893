/*
 * Restarts MPEG4 decoders that stay registered too long. Add arms an 8-tick countdown for a
 * decoder, and adding it again rearms the countdown. Remove disarms it. A 500 ms timer counts
 * every armed decoder down, and at zero it logs the decoder, calls its Clear and drops it. A
 * decoder not removed within about 4 seconds is therefore restarted. Dahua decoders are ignored,
 * and the stub ignores every call.
 */
using System;
using System.Collections;
using System.Timers;
using vi;

namespace Decoders
{
	public class StopedDecodersControllerStub : IStopedDecodersController, IDisposable
	{
		#region IStopedDecodersController Members

		public void Add(MPEG4AsyncDecoderBase decoder) 
		{ }

		public void Remove(MPEG4AsyncDecoderBase decoder)
		{ }

		public void Add(DahuaAsyncDecoderBase decoder)
		{ }

		public void Remove(DahuaAsyncDecoderBase decoder)
		{ }

		#endregion

		#region IDisposable Members

		public void Dispose() { } 

		#endregion
	}

    public class StopedDecodersController : IStopedDecodersController, IDisposable
	{
		private const int WAIT_TIME = 8;
		private readonly NamedObject SyncRoot = new NamedObject("StopedDecodersController.SyncRoot");
		private Hashtable decoders = new Hashtable();
		private ILogSystem logSystem;
		private Timer timer;

		public StopedDecodersController(ILogSystem logSystem)
		{
			this.logSystem = logSystem;
			timer = new Timer();
			timer.BeginInit();
			// System.Timers.Timer raises Elapsed on a pool thread, which is why the dictionary is
			// touched only under SyncRoot.
			timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
			timer.AutoReset = true;
			timer.Interval = 500;
			timer.EndInit();
			timer.Start();
		}

		public void Dispose()
		{
			timer.Stop();
			timer.Dispose();
		}

		public void Add(DahuaAsyncDecoderBase decoder) { }
		public void Remove(DahuaAsyncDecoderBase decoder) { }

		public void Add(MPEG4AsyncDecoderBase decoder)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				decoders[decoder] = WAIT_TIME;
			}
		}

		public void Remove(MPEG4AsyncDecoderBase decoder)
		{
			using (TimedLock.Lock(SyncRoot))
			{
				decoders.Remove(decoder);
			}
		}

		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			ArrayList deleting = null;
			using (TimedLock.Lock(SyncRoot))
			{
				// The keys are copied first because entries are reassigned inside the loop, and
				// changing a Hashtable while enumerating its own Keys throws. Expired decoders are
				// removed only after the loop, for the same reason.
				foreach (MPEG4AsyncDecoderBase decoder in new ArrayList(decoders.Keys))
				{
					int counter = (int)decoders[decoder];
					--counter;
					if (counter <= 0)
					{
						string msg = "Перезапущен зависший декодер : " + decoder.DebugInfo();
						logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.ОшибкаВСистеме));
						decoder.Clear();
						if (deleting == null)
							deleting = new ArrayList();
						deleting.Add(decoder);
					}
					else
						decoders[decoder] = counter;
				}
				if (deleting != null)
					foreach (MPEG4AsyncDecoderBase decoder in deleting)
						decoders.Remove(decoder);
			}
		}
	}
}
