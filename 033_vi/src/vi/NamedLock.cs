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

        WriteLock(NamedReaderWriterLock RWlock)
        {
            this.RWlock = RWlock;
        }

        public void Dispose()
        {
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

		public override string ToString()
        {
            return "NamedReaderWriterLock(" + name + ")";
        }
    }
}
