/*
 * Runs an action once after a delay on the calling thread's dispatcher, using a DispatcherTimer
 * that stops itself on its first tick.
 */
using System;
using System.Windows.Threading;

namespace ВидеоКлиент.Логика.ПроверкаHotSwap
{
    public static class ActionExtensions
    {
        public static void Run(Action action, TimeSpan afterSpan)
        {
            action.RunAfter(afterSpan);
        }

        public static void RunAfter(this Action action, TimeSpan span)
        {
            var timer = new DispatcherTimer { Interval = span };
            timer.Tick += (sender, args) =>
                          {
                              var timera = sender as DispatcherTimer;
                              if (timera != null)
                              {
                                  // Stopping before invoking limits the action to a single run,
                                  // even if it throws.
                                  timera.Stop();
                              }
                              action.Invoke();
                          };
            timer.Start();
        }
    }
}
