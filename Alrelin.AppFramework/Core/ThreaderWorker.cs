/*
 * Runs a callback on the thread pool while keeping one run in flight at a time and collapsing
 * bursts of requests. DoEvent either queues a work item or, while one is pending, parks the state
 * in a single slot that later calls overwrite. The worker loop takes that slot under the same lock
 * before it clears the busy flag, so only the latest parked state is processed and any states in
 * between are dropped.
 */
using System;
using System.Threading;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Extentions.Loging;

namespace Alrelin.AppFramework.Core
{
    public class ThreaderWorker
    {
        private NamedObject _sync;
        private bool _onWaiting;
        private WaitCallback _Event;
        private object _nextState;

        public ThreaderWorker(WaitCallback Event)
        {
            _sync = new NamedObject("ThreaderWorker Lock");
            _onWaiting = false;
            _Event = Event;
            _nextState = null;
        }

        public void DoEvent(object state)
        {
            using (TimedLock.Lock(_sync))
            {
                // While a run is pending, the new state replaces any parked one; a null state here
                // empties the slot, so no follow-up run happens.
                if (_onWaiting)
                {
                    _nextState = state;
                    return;
                }
                if (state == null)
                    return;
                _onWaiting = ThreadPool.QueueUserWorkItem(DoEventInternal, state);
            }
        }

        private void DoEventInternal(object state)
        {
            try
            {
                object st = state;
                while (st != null)
                {
                    _Event(st);
                    // Cleared before taking the lock, so the loop ends unless another state was
                    // parked while the callback ran.
                    st = null;
                    using (TimedLock.Lock(_sync))
                    {
                        if (_nextState != null)
                        {
                            st = _nextState;
                            _nextState = null;
                        }
                        else
                        {
                            _onWaiting = false;
                        }
                    }
                }
            }
            catch (Net.NetSocketException)
            {
                _onWaiting = false;
            }
            catch (Exception ex)
            {
                Log.AddLog(ex,
                    "DoEventInternal, перехват в " + _Event.Target.ToString());
                _onWaiting = false;
                throw;
            }
        }
    }
}
