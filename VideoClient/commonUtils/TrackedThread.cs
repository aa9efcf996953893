using System;
using System.Collections.Generic;
using System.Threading;

namespace commonUtils
{
    /// <summary>
    /// A worker thread that runs its procedure with its own InvokationList, so other threads can
    /// queue calls to it; it is listed in ThreadsTracker while it lives.
    /// </summary>
    public class TrackedThread
    {
        private readonly Thread thread;
        private readonly Action<InvokationList> procedure;

        public TrackedThread(Action<InvokationList> procedure, string name, ThreadPriority priority)
        {
            this.procedure = procedure;
            thread = new Thread(run);
            thread.Name = name;
            thread.Priority = priority;
            thread.IsBackground = true;
            InvokationList = new InvokationList(name, thread);
        }

        public InvokationList InvokationList { get; private set; }

        public ThreadState ThreadState { get { return thread.ThreadState; } }

        public bool IsCurrent { get { return Thread.CurrentThread == thread; } }

        public void Start()
        {
            thread.Start();
        }

        public void Join()
        {
            if (!IsCurrent && (thread.ThreadState & ThreadState.Unstarted) == 0)
                thread.Join();
        }

        public bool Join(int millisecondsTimeout)
        {
            return Join(TimeSpan.FromMilliseconds(millisecondsTimeout));
        }

        public bool Join(TimeSpan timeout)
        {
            if (IsCurrent || (thread.ThreadState & ThreadState.Unstarted) != 0)
                return true;
            return thread.Join(timeout);
        }

        private void run()
        {
            ThreadsTracker.Observe(thread.Name, InvokationList);
            procedure(InvokationList);
        }
    }

    /// <summary>
    /// What the threads dialog shows of one tracked thread.
    /// </summary>
    public class ThreadInfo
    {
        internal readonly Thread Thread;
        internal readonly InvokationList InvokationList;

        internal ThreadInfo(Thread thread, string name, InvokationList invokationList)
        {
            Thread = thread;
            Name = name;
            InvokationList = invokationList;
        }

        public string Name { get; private set; }
        public int ManagedID { get { return Thread.ManagedThreadId; } }
        public ThreadPriority Priority { get { return Thread.IsAlive ? Thread.Priority : ThreadPriority.Normal; } }
        public ThreadState State { get { return Thread.ThreadState; } }
        public bool IsThreadPoolThread { get { return Thread.IsThreadPoolThread; } }
        public bool IsBackground { get { return Thread.IsAlive && Thread.IsBackground; } }
    }

    /// <summary>
    /// The list of the program's worker threads: each registers itself with Observe.
    /// </summary>
    public static class ThreadsTracker
    {
        private static readonly List<ThreadInfo> threads = new List<ThreadInfo>();

        /// <summary>
        /// Registers the calling thread under the name; invokationList (may be null) lets ForEach
        /// run code on it.
        /// </summary>
        public static void Observe(string name, InvokationList invokationList)
        {
            lock (threads)
            {
                threads.RemoveAll(t => t.Thread == Thread.CurrentThread);
                threads.Add(new ThreadInfo(Thread.CurrentThread, name, invokationList));
            }
        }

        public static IEnumerable<ThreadInfo> ThreadList
        {
            get
            {
                lock (threads)
                    return threads.ToArray();
            }
        }

        /// <summary>
        /// Queues the action on every living tracked thread that has an invokation list.
        /// </summary>
        public static void ForEach(Action action)
        {
            foreach (var t in ThreadList)
                if (t.InvokationList != null && t.Thread.IsAlive)
                    t.InvokationList.Execute(action);
        }

        public static void CollectDeadThreads()
        {
            lock (threads)
                threads.RemoveAll(t => !t.Thread.IsAlive);
        }
    }
}
