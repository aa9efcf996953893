using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using DominationAnalytics.PluginLogic;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;

namespace DominationAnalytics
{
    /// <summary>
    /// Makes the panel's AnalyticsEvent of an event of the video servers or analytics servers: only
    /// the start of an event, the client's camera of it, its picture, a people counter's figures in
    /// the camera's direction, each face once.
    /// </summary>
    public class AnalyticsEventsTransformer
    {
        private readonly IServersManager _serversManager;
        private readonly Func<IEnumerable<IAnalyticsServer>> _getAnalyticsServers;
        private readonly FaceIDManager _faceIds = new FaceIDManager();
        private readonly HashSet<string> _seenFaces = new HashSet<string>();

        public AnalyticsEventsTransformer(IServersManager serversManager, Func<IEnumerable<IAnalyticsServer>> getAnalyticsServers)
        {
            _serversManager = serversManager;
            _getAnalyticsServers = getAnalyticsServers;
        }

        /// <summary>
        /// Events of analytics servers are taken as they come. When false, an analytics server's event is
        /// taken only while one of the servers still has an enabled channel for its camera.
        /// </summary>
        public bool UseAnalyticsServerEvents { get; set; }

        /// <summary>The panel's event, or null when the event is not one to show.</summary>
        public AnalyticsEvent Process(VideoAnalyticsEvent vaEvent)
        {
            if (vaEvent == null || !vaEvent.IsStart)
                return null;
            if (vaEvent is AnalyticsServerEvent && !UseAnalyticsServerEvents && !IsAnalysedByServer(vaEvent))
                return null;
            if (vaEvent is DominationFaceEvent face && !FilterFace(face))
                return null;

            var camera = GetCamera(vaEvent);
            var result = new AnalyticsEvent(vaEvent.Timestamp, (KnownEventType)(int)vaEvent.EventType, camera, _faceIds.GetID(vaEvent))
            {
                Counter = vaEvent.PeopleCounterData(InvertCounterDirection(camera))
            };
            var image = GetEventBaseImage(vaEvent);
            if (image != null)
                result.OverwriteLabel(image);
            return result;
        }

        private bool IsAnalysedByServer(VideoAnalyticsEvent vaEvent)
        {
            var servers = _getAnalyticsServers?.Invoke() ?? Enumerable.Empty<IAnalyticsServer>();
            return servers.SelectMany(s => s.AnalyticsChannels ?? Enumerable.Empty<IAnalyticsChannel>().ToList().AsReadOnly())
                .Any(ch => ch.IsEnabled && Equals(ch.RealHost, vaEvent.Host) && ch.RealIndex == vaEvent.ChannelID);
        }

        /// <summary>The event's own picture, when it came with the event.</summary>
        protected virtual BitmapSource GetEventBaseImage(VideoAnalyticsEvent vaEvent)
        {
            return vaEvent.Image?.ConvertToBitmapSource();
        }

        /// <summary>A people counter counts upwards as in when its server's counter direction is Up.</summary>
        protected virtual bool InvertCounterDirection(Видеовход camera)
        {
            return camera?.Сервер is Сервер server && server.AnalyticsSettings.Direction == PeopleCounterDirection.Up;
        }

        /// <summary>The client's camera of the event's server address and channel.</summary>
        protected virtual Видеовход GetCamera(VideoAnalyticsEvent vaEvent)
        {
            if (_serversManager == null || vaEvent.Host == null)
                return null;
            var marker = new МаркерИсточника(vaEvent.Host, vaEvent.ChannelID, ТипИсточникаEnum.video);
            return Helpers.найтиОбъектПоМаркеру(_serversManager, (ДиспетчерХранилищ)null, marker, false) as Видеовход;
        }

        /// <summary>A face is shown once: later events of the same face are dropped.</summary>
        protected virtual bool FilterFace(DominationFaceEvent face)
        {
            lock (_seenFaces)
                return _seenFaces.Add(face.Host + "/" + face.ChannelID + "/" + face.ObjectID);
        }
    }
}
