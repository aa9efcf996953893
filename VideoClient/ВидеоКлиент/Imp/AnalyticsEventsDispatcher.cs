/*
 * Routes each video-analytics event raised by the server to the IP camera in the group whose
 * ordinal number equals the event's channel ID. The constructor subscribes to the server event,
 * and Dispose unsubscribes.
 */
using System.Linq;
using Clients;
using vi;

namespace ВидеоКлиент.Imp
{
    class AnalyticsEventsDispatcher
    {
        private readonly TServer server;
        private readonly ГруппаКамер cams;

        public AnalyticsEventsDispatcher(TServer server, ГруппаКамер cams)
        {
            this.server = server;
            this.cams = cams;
            server.VideoAnalytics += ServerOnOnRtVideoAnalyticEvent;
        }

        /// <summary>
        /// If no IP camera has a matching ordinal number, the event is dropped without error.
        /// </summary>
        private void ServerOnOnRtVideoAnalyticEvent(Connections.IClient client, VideoAnalyticsEvent ev)
        {
            (cams.OfType<IPКамера>().FirstOrDefault(_cam => _cam.ПорядковыйНомер == ev.ChannelID))?.CheckAnalitycsEvent(ev);
        }

        public void Dispose()
        {
            server.VideoAnalytics -= ServerOnOnRtVideoAnalyticEvent;
        }
    }
}
