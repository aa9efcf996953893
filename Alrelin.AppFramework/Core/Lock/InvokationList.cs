/*
 * Queues delegate calls from any thread so that one thread runs them later, in order, when it
 * calls process. beginInvoke only adds an entry and returns. invoke adds an entry with its own
 * InvokeResult and polls it every millisecond until process has run that entry, then returns the
 * delegate's return value. Every touch of the queue takes SyncRoot through TimedLock, so each add
 * or drain waits up to the default timeout and otherwise throws LockTimeoutException.
 */
using System;
using System.Collections;

namespace Alrelin.AppFramework.Core.Lock
{
	public  class InvokationList 
	{
		NamedObject SyncRoot;

		public InvokationList(string threadName)
		{
			// The name shows up in LockTimeoutException messages; a threadName of "ui" gives
			// "NamedObject(ui.InvokationList.SyncRoot)".
			SyncRoot  = new NamedObject(threadName+".InvokationList.SyncRoot");
		}

        /// <summary>
        /// Shared between a waiting invoke caller and the thread in process; process writes Result
        /// before it sets IsCompleted, and a call that throws leaves Result null.
        /// </summary>
        class InvokeResult
        {
            private bool isCompleted = false;
            private object result;

            public bool IsCompleted
            {
                get { return isCompleted; }
                set { isCompleted = value; }
            }
            public object Result
            {
                get { return result; }
                set { result = value; }
            }
        }
        /// <summary>
        /// One queued call; constructors without args pass an empty array so DynamicInvoke gets
        /// zero arguments, and those without a result make one that no caller waits on.
        /// </summary>
        struct InvokeData
        {
            public Delegate d;
            public object[] args;
            public InvokeResult result;
            public InvokeData(Delegate d, object[] args, InvokeResult result)
            {
                this.d = d;
                this.args = args;
                this.result = result;
            }
            public InvokeData(Delegate d, InvokeResult result)
                : this(d, new object[] { }, result)
            { }
            public InvokeData(Delegate d, object[] args)
                : this(d, args, new InvokeResult())
            { }
            public InvokeData(Delegate d)
                : this(d, new object[] { }, new InvokeResult())
            { }
        }

        private ArrayList invokationList = new ArrayList();

        public void beginInvoke(Delegate d, object[] args)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                invokationList.Add(new InvokeData(d, args));
            }
        }

        public void beginInvoke(Delegate d)
        {
            using (TimedLock.Lock(SyncRoot))
            {
                invokationList.Add(new InvokeData(d));
            }
        }

        public object invoke(Delegate d)
        {
            InvokeResult result = new InvokeResult();
            using (TimedLock.Lock(SyncRoot))
            {
                invokationList.Add(new InvokeData(d, result));
            }
            // Waits until process marks this entry done; if process is never called on this list,
            // this loop does not end.
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }
            return result.Result;
        }

        public object invoke(Delegate d, object[] args)
        {
            InvokeResult result = new InvokeResult();
            using (TimedLock.Lock(SyncRoot))
            {
                invokationList.Add(new InvokeData(d, args, result));
            }
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }
            return result.Result;
        }

        /// <summary>
        /// Runs queued calls oldest first while holding SyncRoot the whole time, so a beginInvoke
        /// or invoke from another thread blocks until the queue is empty or its lock timeout runs
        /// out.
        /// </summary>
        public void process()
        {
            using (TimedLock.Lock(SyncRoot))
            {
                while (invokationList.Count > 0)
                {
                    // The entry stays at the head until its call returns or throws.
                    InvokeData data = (InvokeData)invokationList[0];
                    try
                    {
                        data.result.Result = data.d.DynamicInvoke(data.args);
                    }
                    finally
                    {
                        // In finally so a throwing delegate still releases its waiting caller and
                        // leaves the queue; the exception then ends this process call, and later
                        // entries wait for the next one.
                        data.result.IsCompleted = true;
                        invokationList.RemoveAt(0);
                    }
                }
            }
        }
    }
}
