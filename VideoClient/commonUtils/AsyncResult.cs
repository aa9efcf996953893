/*
 * Implements IAsyncResult for an operation finished elsewhere by SetAsCompleted. Completion is
 * decided once, under a lock: complete stores the outcome and moves completedState away from
 * pending, and only the caller that wins runs signal. signal sets the wait handle, if one exists,
 * and calls the callback. EndInvoke blocks until completion, then rethrows a stored exception;
 * AsyncResult<TResult> adds the stored result. The ManualResetEvent is created only when
 * AsyncWaitHandle or a blocking EndInvoke asks for it.
 */
using System;
using System.Threading;

namespace commonUtils
{
    /// <summary>
    /// An IAsyncResult completed by SetAsCompleted; EndInvoke waits for it and throws the
    /// exception the operation ended with.
    /// </summary>
    public class AsyncResultNoResult : IAsyncResult
    {
        private readonly AsyncCallback asyncCallback;
        private readonly object asyncState;
        /// <summary>
        /// completedState holds one of these three values. Pending is 0, so a new instance starts
        /// pending.
        /// </summary>
        private const int statePending = 0;
        private const int stateCompletedSynchronously = 1;
        private const int stateCompletedAsynchronously = 2;
        private int completedState = statePending;
        /// <summary>
        /// Created lazily by AsyncWaitHandle; null when no one has waited.
        /// </summary>
        private ManualResetEvent asyncWaitHandle;
        private Exception exception;
        private readonly object sync = new object();

        public AsyncResultNoResult(AsyncCallback asyncCallback, object state)
        {
            this.asyncCallback = asyncCallback;
            this.asyncState = state;
        }

        /// <summary>
        /// The first completion counts; a later one (a caller that completes again after a
        /// failure) is ignored.
        /// </summary>
        public void SetAsCompleted(Exception exception, bool completedSynchronously)
        {
            // The lambda stores the exception only if this call wins completion.
            if (complete(() => this.exception = exception, completedSynchronously))
                signal();
        }

        /// <summary>
        /// Stores the outcome and marks the operation done, unless it was done already.
        /// </summary>
        protected bool complete(Action store, bool completedSynchronously)
        {
            // The lock makes the pending check, the store and the state change one step, so two
            // completers cannot both store.
            lock (sync)
            {
                if (completedState != statePending)
                    return false;
                store();
                // The state is written after the outcome, so a thread that sees IsCompleted also
                // sees the stored exception or result.
                Thread.VolatileWrite(ref completedState,
                    completedSynchronously ? stateCompletedSynchronously : stateCompletedAsynchronously);
            }
            // Only one caller ever gets true, so signal runs once.
            return true;
        }

        protected void signal()
        {
            // The callback runs on the completing thread, after any waiter is released.
            if (asyncWaitHandle != null)
                asyncWaitHandle.Set();

            if (asyncCallback != null)
                asyncCallback(this);
        }

        public void EndInvoke()
        {
            // Waits only when not yet done; the handle is then closed and dropped, and a later
            // AsyncWaitHandle read makes a new, already-set one.
            if (!IsCompleted)
            {
                AsyncWaitHandle.WaitOne();
                AsyncWaitHandle.Close();
                asyncWaitHandle = null;
            }
            if (exception != null)
                throw exception;
        }

        public object AsyncState { get { return asyncState; } }

        public bool CompletedSynchronously
        {
            get { return Thread.VolatileRead(ref completedState) == stateCompletedSynchronously; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (asyncWaitHandle == null)
                {
                    // The event starts set if the operation is already done.
                    bool done = IsCompleted;
                    var mre = new ManualResetEvent(done);
                    // Only the first thread to install its event wins; a losing thread closes its
                    // own event and returns the winner's.
                    if (Interlocked.CompareExchange(ref asyncWaitHandle, mre, null) != null)
                        mre.Close();
                    else if (!done && IsCompleted)
                        asyncWaitHandle.Set();
                }
                return asyncWaitHandle;
            }
        }

        public bool IsCompleted
        {
            get { return Thread.VolatileRead(ref completedState) != statePending; }
        }
    }

    /// <summary>
    /// AsyncResultNoResult that also carries the operation's result.
    /// </summary>
    public class AsyncResult<TResult> : AsyncResultNoResult
    {
        /// <summary>
        /// Written only inside complete, through the lambda in SetAsCompleted.
        /// </summary>
        private TResult result = default(TResult);

        public AsyncResult(AsyncCallback asyncCallback, object state)
            : base(asyncCallback, state)
        {
        }

        public void SetAsCompleted(TResult result, bool completedSynchronously)
        {
            if (complete(() => this.result = result, completedSynchronously))
                signal();
        }

        public new TResult EndInvoke()
        {
            // The base waits and throws on failure, so the result is returned only after a
            // successful completion.
            base.EndInvoke();
            return result;
        }
    }
}
