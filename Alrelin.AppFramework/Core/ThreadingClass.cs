/*
 * Base for a dedicated worker thread that calls the subclass's ThatThreadMustDo over and over,
 * sleeping between passes when a nonzero sleep time is set. A subclass must call Initialization
 * before StartThread. BeforeEnter runs once on the new thread before the loop, and AfterExit runs
 * in a finally when the loop ends. Stop raises a volatile exit flag and, when called from a
 * different thread, also aborts the thread.
 */
using System;
using System.Threading;

namespace Alrelin.AppFramework.Core
{
    public abstract class ThreadingClass
    {
        private Thread _thread;
        private int _sleepTime;
        /// <summary>
        /// Volatile so that the loop on the worker thread sees the value Stop writes from another
        /// thread.
        /// </summary>
        private volatile bool _needExit;

        protected abstract void ThatThreadMustDo();

        private void MainFuncOfThread()
        {
            try
            {
                BeforeEnter();
                while (!_needExit)
                {
                    ThatThreadMustDo();
                    if (_sleepTime != 0)
                        Thread.Sleep(_sleepTime);
                }
            }
            catch (ThreadAbortException)
            {
                // Cancels the abort, so the thread leaves through the finally block instead of the
                // exception being rethrown at the end of the catch.
                Thread.ResetAbort();
            }
            finally
            {
                AfterExit();
            }
        }
        
        protected virtual void BeforeEnter()
        {
            
        }

        protected virtual void AfterExit()
        {
            
        }

        protected void Initialization(string name, ThreadPriority priority, int sleepTime)
        {
            _sleepTime = sleepTime;
            _needExit = false;
            _thread = new Thread(MainFuncOfThread);
            _thread.Name = name;
            _thread.Priority = priority;
        }

        public virtual void StartThread()
        {
            if (_thread == null)
                throw new ApplicationException("Не выполнена инициализация потока");
            if (_thread.IsAlive)
                throw new ApplicationException("Поток уже стартовал");
            _thread.Start();
        }

        public virtual void Stop()
        {
            _needExit = true;
            if (_thread.IsAlive && (Thread.CurrentThread != _thread))
                _thread.Abort();
        }

        protected string ThreadName
        {
            get
            {
                if (_thread == null)
                    return null;
                return _thread.Name;
            }
        }

        public bool IsAlive
        {
            get
            {
                return ((_thread != null) && _thread.IsAlive);
            }
        }

        protected Thread Thread
        {
            get { return _thread; }
        }
    }
}
