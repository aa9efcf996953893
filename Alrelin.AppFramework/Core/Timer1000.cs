using System.Windows.Forms;

namespace Alrelin.AppFramework.Core
{
    public class Timer1000
    {
        private static object _lockObj = new object();
        private const int TimerInterval = 1000;
        private static Timer _timer;

        /// <summary>
        /// Lazily creates one shared Windows Forms timer on the first read, and returns that same
        /// running instance on every later read.
        /// </summary>
        public static Timer Instance
        {
            get
            {
                // The lock stops two concurrent first reads from each creating a timer.
                lock (_lockObj)
                {
                    if (_timer != null)
                    {
                        return _timer;
                    }
                    _timer = new Timer();
                    // The interval is in milliseconds, so Tick handlers run about once a second.
                    _timer.Interval = TimerInterval;
                    _timer.Start();
                    _timer.Enabled = true;
                    return _timer;
                }
            }
        }
    }
}
