/*
 * Wraps Monitor and ReaderWriterLock acquisition in disposable structs, so a using block takes a
 * lock with a timeout and releases it when the block ends.
 */
using System;
using System.Threading;

namespace Alrelin.AppFramework.Core.Lock
{
	public struct TimedLock : IDisposable 
	{
		/// <summary>
		/// In seconds: the Lock overloads without a timeout pass TimeSpan.FromSeconds(10).
		/// </summary>
		public const int DefaultTimeout = 10;
		
		private TimedLock(Object o)
		{
			target = o;
		}

		public static TimedLock Lock(NamedObject o)
		{
			return Lock(o, TimeSpan.FromSeconds(DefaultTimeout));
		}

		public static TimedLock Lock(NamedObject o, TimeSpan timeout)
		{
			// On timeout nothing is held and no TimedLock is returned to dispose; the exception
			// text comes from NamedObject.ToString.
			if (!Monitor.TryEnter(o, timeout))
				throw new LockTimeoutException(o);
			return new TimedLock(o);
		}

		public void Dispose()
		{
			// Must run on the thread that called Lock, since Monitor ownership belongs to the
			// entering thread.
			Monitor.Exit(target);
		}

		private Object target;
	}

	public struct ReadLock : IDisposable
	{
		private ReadLock(ReaderWriterLock RWlock)
		{
			this.RWlock = RWlock;
		}

		public static ReadLock Lock(ReaderWriterLock RWlock)
		{
			return Lock(RWlock, TimeSpan.FromSeconds(TimedLock.DefaultTimeout));
		}

		public static ReadLock Lock(ReaderWriterLock RWlock, TimeSpan timeout)
		{
			// On timeout ReaderWriterLock throws its own ApplicationException here, not
			// LockTimeoutException.
			RWlock.AcquireReaderLock(timeout);
			return new ReadLock(RWlock);
		}

		public void Dispose()
		{
			RWlock.ReleaseReaderLock();
		}

		private ReaderWriterLock RWlock;
	}

	public struct WriteLock : IDisposable
	{
		private WriteLock(ReaderWriterLock RWlock)
		{
			this.RWlock = RWlock;
		}

		public static WriteLock Lock(ReaderWriterLock RWlock)
		{
			return Lock(RWlock, TimeSpan.FromSeconds(TimedLock.DefaultTimeout));
		}

		public static WriteLock Lock(ReaderWriterLock RWlock, TimeSpan timeout)
		{
			RWlock.AcquireWriterLock(timeout);
			return new WriteLock(RWlock);
		}

		public void Dispose()
		{
			RWlock.ReleaseWriterLock();
		}

		private ReaderWriterLock RWlock;
	}

	public class LockTimeoutException: ApplicationException 
	{
		public LockTimeoutException(Object target) : base("Deadlock: target = " + target) { }
		public LockTimeoutException(Object target, Exception innerException) : base("Deadlock: target = " + target, innerException) { }
	}

	/// <summary>
	/// Lock target whose name makes timeout messages readable, as in "Deadlock: target =
	/// NamedObject(ui.InvokationList.SyncRoot)".
	/// </summary>
	public class  NamedObject 
	{
		public  NamedObject(string name)
		{
			this.name = name;
		}

		private string name;

		public override string ToString()
		{
			return "NamedObject(" + name + ")";
		}
	}
}
