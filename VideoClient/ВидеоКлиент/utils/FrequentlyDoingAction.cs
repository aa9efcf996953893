using System;
using System.ComponentModel;
using System.Threading;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// An action asked for often (each refresh of the inspector, each selection) that runs once for
	/// a burst of requests: MinInterval after the last request, but no later than MaxDelay after
	/// the first one, on the thread of the given control, with the argument of the last request.
	/// While captured, requests are dropped (the change is the action's own doing).
	/// </summary>
	public class FrequentlyDoingAction<T> : IDisposable
	{
		private readonly Action<T> action;
		private readonly ISynchronizeInvoke synchronizeInvoke;
		private readonly Timer timer;
		private readonly object sync = new object();
		private DateTime? первыйЗапрос;
		private T аргумент;
		private int захватов;

		public FrequentlyDoingAction(TimeSpan minInterval, TimeSpan maxDelay, Action<T> action, ISynchronizeInvoke synchronizeInvoke)
		{
			MinInterval = minInterval;
			MaxDelay = maxDelay;
			this.action = action;
			this.synchronizeInvoke = synchronizeInvoke;
			timer = new Timer(OnTimer);
		}

		public TimeSpan MinInterval { get; }

		public TimeSpan MaxDelay { get; }

		public void DoAction(T argument)
		{
			lock (sync)
			{
				if (захватов > 0)
					return;
				аргумент = argument;
				var now = DateTime.UtcNow;
				if (первыйЗапрос == null)
					первыйЗапрос = now;
				var срок = now + MinInterval;
				var крайний = первыйЗапрос.Value + MaxDelay;
				var когда = срок < крайний ? срок : крайний;
				var ждать = когда - now;
				timer.Change(ждать < TimeSpan.Zero ? TimeSpan.Zero : ждать, Timeout.InfiniteTimeSpan);
			}
		}

		/// <summary>Requests made until the returned object is disposed are dropped.</summary>
		public IDisposable Capture()
		{
			lock (sync)
				захватов++;
			return new Захват(this);
		}

		private void OnTimer(object state)
		{
			T argument;
			lock (sync)
			{
				if (первыйЗапрос == null)
					return;
				первыйЗапрос = null;
				argument = аргумент;
			}
			Action run = () => action(argument);
			try
			{
				if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
					synchronizeInvoke.BeginInvoke(run, null);
				else
					run();
			}
			catch (InvalidOperationException)
			{
				// The control is gone (its handle destroyed): nothing is left to refresh.
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}

		private class Захват : IDisposable
		{
			private FrequentlyDoingAction<T> owner;

			public Захват(FrequentlyDoingAction<T> owner)
			{
				this.owner = owner;
			}

			public void Dispose()
			{
				if (owner == null)
					return;
				lock (owner.sync)
					owner.захватов--;
				owner = null;
			}
		}
	}

	/// <summary>The same for an action without an argument.</summary>
	public class FrequentlyDoingAction : FrequentlyDoingAction<object>
	{
		public FrequentlyDoingAction(TimeSpan minInterval, TimeSpan maxDelay, Action action, ISynchronizeInvoke synchronizeInvoke)
			: base(minInterval, maxDelay, argument => action(), synchronizeInvoke)
		{
		}

		public void DoAction()
		{
			DoAction(null);
		}
	}
}
