/*
 * Queues delegates from any thread so they can later run on one chosen owning thread. Execute and
 * BeginInvoke called off that thread add an entry to a concurrent queue. Process runs the queued
 * entries and completes any AsyncResult attached to them.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections.Concurrent;
namespace commonUtils
{
    public class InvokationList : ISynchronizeInvoke
    {
        Thread ownThreead;
        ConcurrentQueue<InvokeData> invokationList = new ConcurrentQueue<InvokeData>();        
        public InvokationList(string threadName, Thread ownThreead)
        {
			this.ownThreead = ownThreead;           
        }
        /// <summary>
        /// Only queues; nothing runs until Process is called.
        /// </summary>
        public void Execute(Delegate d, object[] args = null, AsyncResult<object> asyncResult = null)
        {
            invokationList.Enqueue(new InvokeData(d, args, asyncResult));
        }
        /// <summary>
        /// Drains the queue in FIFO order, including entries added while it runs. A throwing
        /// delegate does not stop the loop: its exception is handed to the result, or dropped if
        /// there is none.
        /// </summary>
        public void Process()
        {
            InvokeData inv;
            while (invokationList.TryDequeue(out inv))
            {
                try
                {
                    var result = inv.d.DynamicInvoke(inv.args);
                    if (inv.result != null)
                        ((AsyncResult<object>)inv.result).SetAsCompleted(result, false);
                }
                catch (Exception e)
                {
                    if (inv.result != null)
                        ((AsyncResult<object>)inv.result).SetAsCompleted(e, false);
                }
            }
        }
        #region ISynchronizeInvoke implementation
        /// <summary>
        /// Holds one queued call: the delegate, its arguments and an optional result to complete.
        /// </summary>
        class InvokeData
        {
            public Delegate d;
            public object[] args;
			public AsyncResult<object> result;
            public InvokeData(Delegate d, object[] args, AsyncResult<object> result)
            {
                this.d = d;
                this.args = args;
                this.result = result;
            }
        }
        /// <summary>
        /// Off the owning thread the call is queued. On the owning thread it runs at once and the
        /// result is completed with true as the second argument, whereas Process passes false.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var res = new AsyncResult<object>(null, null);
            if (InvokeRequired)
                Execute(method, args, res);
            else
            {
                try
                {
                    res.SetAsCompleted(method.DynamicInvoke(args), true);
                }
                catch (Exception e)
                {
                    res.SetAsCompleted(e, true);
                }
            }
            return res;
        }
        public object EndInvoke(IAsyncResult result)
        {
            return ((AsyncResult<object>)result).EndInvoke();
        }
        /// <summary>
        /// Returns whatever EndInvoke of the result yields. A call from another thread therefore
        /// relies on Process running on the owning thread.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            return EndInvoke(BeginInvoke(method, args));
        }
        #endregion
        public bool InvokeRequired
        {
            get
            {
                return Thread.CurrentThread == ownThreead ? false : true;
            }
        }
        /// <summary>
        /// A snapshot only, since other threads may enqueue right after the check.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return invokationList.Count == 0;
            }
        }
    }
}
