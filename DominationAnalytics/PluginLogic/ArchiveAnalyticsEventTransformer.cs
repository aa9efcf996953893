/*
 * Assigns identifiers to analytics events and adapts the base event transformer for archive data,
 * where events carry no camera. Callers set CurrentImage and CounterInvertDirection before events
 * are transformed, and the overrides read those values in place of per-camera settings.
 */
using System;
using System.Windows.Media.Imaging;
using DominationAnalytics.Utils;
using ВидеоКлиент.Imp;
using vi;

namespace DominationAnalytics.PluginLogic
{
    class FaceIDManager
    {
        /// <summary>
        /// Server events keep their string ID and face events have their ID turned into text. Any
        /// other event gets a fresh random ID on every call, so two calls for the same such event
        /// never match.
        /// </summary>
        public string GetID(VideoAnalyticsEvent vaEvent)
        {
            var serverEvent = vaEvent as AnalyticsServerEvent;
            if (serverEvent != null)
            {
                return serverEvent.ObjectID;
            }
            var dEvent = vaEvent as DominationFaceEvent;
            if (dEvent != null)
            {
                return dEvent.ObjectID.ToString();
            }
            return NewID();
        }

        static string NewID()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }
    }

    class ArchiveAnalyticsEventsTransformer : AnalyticsEventsTransformer
    {
        public ArchiveAnalyticsEventsTransformer()
            : base(null,null)
        {
            UseAnalyticsServerEvents = true;
        }

        public bool CounterInvertDirection { get; set; }

        public BitmapSource CurrentImage { get; set; }

        protected override BitmapSource GetEventBaseImage(VideoAnalyticsEvent vaEvent)
        {
            if (vaEvent is DominationFaceEvent)
            {
                // Face events get no base image. All others share whatever frame was last assigned
                // to CurrentImage.
                return null;
            }
            return CurrentImage;
        }

        protected override bool InvertCounterDirection(Видеовход camera)
        {
            // The camera argument is ignored, so one flag applies to every counter event.
            return CounterInvertDirection;
        }

        protected override Видеовход GetCamera(VideoAnalyticsEvent vaEvent)
        {
            return null;
        }

        protected override bool FilterFace(DominationFaceEvent face)
        {
            // Every face passes this filter.
            return true;
        }
    }
}
