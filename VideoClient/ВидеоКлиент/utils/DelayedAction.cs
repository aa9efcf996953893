using System;
using System.ComponentModel;
using System.Timers;

namespace ВидеоКлиент.utils
{
    /// <summary>
    /// Runs an action once, a fixed delay after the last DoAction (a new DoAction postpones it),
    /// on the synchronizing object's thread when one is given. Reset drops a pending run.
    /// </summary>
    public class DelayedAction : IDisposable
    {
        private readonly Timer timer;
        private readonly Action action;

        public DelayedAction(TimeSpan delay, Action action, ISynchronizeInvoke synchronizeInvoke = null)
        {
            this.action = action;
            timer = new Timer(delay.TotalMilliseconds) { AutoReset = false, SynchronizingObject = synchronizeInvoke };
            timer.Elapsed += timer_Elapsed;
        }

        /// <summary>True while a run is scheduled and has not happened yet.</summary>
        public bool IsActionInvoked
        {
            get { return timer.Enabled; }
        }

        public void DoAction()
        {
            timer.Stop();
            timer.Start();
        }

        public void Reset()
        {
            timer.Stop();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            action();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// DelayedAction whose action takes the argument of the last DoAction.
    /// </summary>
    public class DelayedAction<T> : IDisposable
    {
        private readonly DelayedAction delayed;
        private readonly Action<T> action;
        private T argument;

        public DelayedAction(TimeSpan delay, Action<T> action, ISynchronizeInvoke synchronizeInvoke = null)
        {
            this.action = action;
            delayed = new DelayedAction(delay, () => this.action(argument), synchronizeInvoke);
        }

        public bool IsActionInvoked
        {
            get { return delayed.IsActionInvoked; }
        }

        public void DoAction(T argument)
        {
            this.argument = argument;
            delayed.DoAction();
        }

        public void Reset()
        {
            delayed.Reset();
        }

        public void Dispose()
        {
            delayed.Dispose();
        }
    }
}
