using System;
using System.Threading;

namespace vi
{
	public struct ReadLock : IDisposable
	{
		NamedReaderWriterLock RWlock;

		ReadLock(NamedReaderWriterLock RWlock)
		{
			this.RWlock = RWlock;
		}

        public void Dispose()
        {
            RWlock.InternalLock.ReleaseReaderLock();
        }

		public static ReadLock Lock(NamedReaderWriterLock RWlock)
		{
			return Lock(RWlock, TimeSpan.FromSeconds(10));
		}

        public static ReadLock Lock(NamedReaderWriterLock RWlock, TimeSpan timeout)
        {
            RWlock.InternalLock.AcquireReaderLock(timeout);
            return new ReadLock(RWlock);
        }
    }

	public struct WriteLock : IDisposable 
    {
		NamedReaderWriterLock RWlock;
        bool upgraded;
        LockCookie cookie;

        WriteLock(NamedReaderWriterLock RWlock)
        {
            this.RWlock = RWlock;
            upgraded = false;
            cookie = default(LockCookie);
        }

        /// <summary>
        /// A write lock got by upgrading a read lock; Dispose goes back to reading.
        /// </summary>
        internal WriteLock(NamedReaderWriterLock RWlock, LockCookie cookie)
        {
            this.RWlock = RWlock;
            upgraded = true;
            this.cookie = cookie;
        }

        public void Dispose()
        {
            if (upgraded)
                RWlock.InternalLock.DowngradeFromWriterLock(ref cookie);
            else
                RWlock.InternalLock.ReleaseWriterLock();
        }

		public static WriteLock Lock(NamedReaderWriterLock RWlock)
		{
			return Lock(RWlock, TimeSpan.FromSeconds(10));
		}

        public static WriteLock Lock(NamedReaderWriterLock RWlock, TimeSpan timeout)
        {
            RWlock.InternalLock.AcquireWriterLock(timeout);
            return new WriteLock(RWlock);
        }
    }

	public class LockTimeoutException : ApplicationException
	{
		public LockTimeoutException(object target) : 
            base("Deadlock: target = " + target) {}

		public LockTimeoutException(object target, Exception innerException) : 
            base("Deadlock: target = " + target, innerException) { }
	}

	public class NamedObject
	{
		string name;

		public NamedObject(string name)
		{ 
            this.name = name;	
        }

		public override string ToString()
		{
			return "NamedObject(" + name + ")";
		}
	}

    public class NamedReaderWriterLock 
    {
		string name;
        ReaderWriterLock readerWriterLock;

		public System.Threading.ReaderWriterLock InternalLock
		{
			get
			{
                return readerWriterLock;
            }
		}

		public NamedReaderWriterLock(string name)
		{
            readerWriterLock = new System.Threading.ReaderWriterLock();
            this.name = name;
        }

        /// <summary>
        /// supportsRecursion: whether a thread may take the lock again while it holds it, which
        /// the underlying ReaderWriterLock always allows.
        /// </summary>
		public NamedReaderWriterLock(string name, bool supportsRecursion)
            : this(name)
		{
        }

        /// <summary>
        /// Held by the one thread that has an upgradeable read lock, so that two of them cannot
        /// both decide to write on what they read.
        /// </summary>
        internal readonly object UpgradeableRoot = new object();

		public override string ToString()
        {
            return "NamedReaderWriterLock(" + name + ")";
        }
    }

    /// <summary>
    /// A read lock that may be turned into a write lock: only one thread at a time holds it
    /// (plain readers go on beside it).
    /// </summary>
    public struct UpgradeableReadLock : IDisposable
    {
        NamedReaderWriterLock RWlock;

        UpgradeableReadLock(NamedReaderWriterLock RWlock)
        {
            this.RWlock = RWlock;
        }

        public static UpgradeableReadLock Lock(NamedReaderWriterLock RWlock)
        {
            return Lock(RWlock, TimeSpan.FromSeconds(10));
        }

        public static UpgradeableReadLock Lock(NamedReaderWriterLock RWlock, TimeSpan timeout)
        {
            if (!Monitor.TryEnter(RWlock.UpgradeableRoot, timeout))
                throw new LockTimeoutException(RWlock);
            try
            {
                RWlock.InternalLock.AcquireReaderLock(timeout);
            }
            catch
            {
                Monitor.Exit(RWlock.UpgradeableRoot);
                throw;
            }
            return new UpgradeableReadLock(RWlock);
        }

        public WriteLock UpgradeToWrite()
        {
            return UpgradeToWrite(TimeSpan.FromSeconds(10));
        }

        public WriteLock UpgradeToWrite(TimeSpan timeout)
        {
            return new WriteLock(RWlock, RWlock.InternalLock.UpgradeToWriterLock(timeout));
        }

        public void Dispose()
        {
            RWlock.InternalLock.ReleaseReaderLock();
            Monitor.Exit(RWlock.UpgradeableRoot);
        }
    }

    /// <summary>
    /// A read lock taken without the deadlock timeout: it waits as long as it takes.
    /// </summary>
    public struct ImmediatelyReadLock : IDisposable
    {
        NamedReaderWriterLock RWlock;

        public static ImmediatelyReadLock Lock(NamedReaderWriterLock RWlock)
        {
            RWlock.InternalLock.AcquireReaderLock(Timeout.Infinite);
            return new ImmediatelyReadLock { RWlock = RWlock };
        }

        public void Dispose()
        {
            RWlock.InternalLock.ReleaseReaderLock();
        }
    }

    /// <summary>
    /// A write lock taken without the deadlock timeout: it waits as long as it takes.
    /// </summary>
    public struct ImmediatelyWriteLock : IDisposable
    {
        NamedReaderWriterLock RWlock;

        public static ImmediatelyWriteLock Lock(NamedReaderWriterLock RWlock)
        {
            RWlock.InternalLock.AcquireWriterLock(Timeout.Infinite);
            return new ImmediatelyWriteLock { RWlock = RWlock };
        }

        public void Dispose()
        {
            RWlock.InternalLock.ReleaseWriterLock();
        }
    }
}
