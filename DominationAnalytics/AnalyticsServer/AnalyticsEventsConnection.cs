/*
 * Runs an SDK event-stream reader on a background task and reports when it ends. Start launches
 * the reader with a token from the shared cancellation source and exposes its finish as
 * Completion. Stop and Dispose cancel that same source, and once the task has begun, its finally
 * block raises Disconnected whether the stream stopped, was cancelled or failed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using NetVideo.Analytics.SDK;

namespace DominationAnalytics.AnalyticsServer
{
    public class AnalyticsEventsConnection : EventsStreamReader, IDisposable
    {
        /// <summary>
        /// Raised on whichever pool thread finishes the stream, not on the thread that called
        /// Start.
        /// </summary>
        public event EventHandler Disconnected;
        /// <summary>
        /// Null until Start is called.
        /// </summary>
        public Task Completion { get; private set; }
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public AnalyticsEventsConnection(Uri uri, ServerUser credentials, EventsStreamFilter filter) : base(uri, credentials, filter)
        {
        }

        public void Start()
        {
            // StartNew with an async lambda yields Task<Task>. Completion is the unwrapped inner task,
            // which finishes when the stream ends. If cancelled before
            // it runs, Disconnected is never raised.
            Completion = Task.Factory.StartNew(async () =>
            {
                try
                {
                    await StartAsync(_cts.Token).ConfigureAwait(false);
                    Trace.WriteLine("Event stream stopped.");
                }
                catch (TaskCanceledException)
                {
                    Trace.WriteLine("Event stream cancelled.");
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                }
                finally
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }
            }, _cts.Token).Unwrap();
        }
        public void Stop()
        {
            // The check lets Stop be called again without cancelling twice; Cancel(true) rethrows
            // the first exception from a registered callback at once.
            if (!_cts.IsCancellationRequested)
                _cts.Cancel(true);
        }
        public void Dispose()
        {
            Stop();
            _cts.Dispose();
        }
    }
}
