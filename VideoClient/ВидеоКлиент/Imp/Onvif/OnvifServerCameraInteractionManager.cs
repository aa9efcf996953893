/*
 * Fetches the camera's clock once through the supplied delegate and then serves later reads by
 * adding the local time elapsed since that reply. Concurrent first callers share one in-flight
 * task guarded by a lock. A failed fetch clears the shared task and rethrows, so the next call
 * retries. PostRequest forwards a request to the server manager with this camera's index and Uri.
 */
using System;
using System.Net;
using System.Threading.Tasks;


namespace ВидеоКлиент.Imp.Onvif
{
    public class OnvifServerCameraInteractionManager
    {
        Task<DateTime> getTimeTask;
        DateTime replyTimeStamp;
        readonly IOnvifServerInteractionManager serverInteractionManager;
        readonly Func<Task<DateTime>> acquireCameraTime;

        public Uri Uri { get; }

        public NetworkCredential Account { get; }

        public int CamIndex { get; }

        public async Task<DateTime> GetCameraDateTime()
        {
            if (cameraDateTime == DateTime.MinValue)
            {
                Task<DateTime> task;
                lock (getTimeTask_SyncRoot)
                {
                    // Only the first caller starts the fetch; others await the same task, so the
                    // camera is queried once.
                    if (getTimeTask == null)
                        getTimeTask = acquireCameraTime();

                    task = getTimeTask;
                }

                try
                {
                    var t = await task.ConfigureAwait(false);

                    // Stamped when the reply arrives; later reads extrapolate from this moment.
                    replyTimeStamp = DateTime.Now;
                    cameraDateTime = t;
                }
                catch (Exception)
                {
                    // stop caching a faulted task
                    lock (getTimeTask_SyncRoot)
                        getTimeTask = null;
                    throw;
                }
            }

            var delta = DateTime.Now - replyTimeStamp;
            // Example: camera reported 10:00:00 and the reply came 5 s ago, so this returns
            // 10:00:05.
            return cameraDateTime.Add(delta);
        }

        object getTimeTask_SyncRoot = new object();
        DateTime cameraDateTime = DateTime.MinValue;



        public OnvifServerCameraInteractionManager(IOnvifServerInteractionManager serverInteractionManager, Uri uri, NetworkCredential account, int camIndex, Func<Task<DateTime>> acquireCameraTime)
        {
            this.CamIndex = camIndex;
            this.Account = account;
            // A null server manager or time delegate is rejected; uri and account are stored
            // unchecked.
            this.serverInteractionManager = serverInteractionManager ?? throw new ArgumentException();
            this.acquireCameraTime = acquireCameraTime ?? throw new ArgumentException();
            Uri = uri;
        }

        public Task<string> PostRequest(string request)
        {
            return serverInteractionManager.PostRequest(CamIndex, Uri, request);
        }

   
    }
}
