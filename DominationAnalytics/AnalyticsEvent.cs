using System;
using System.Windows.Media.Imaging;
using DominationAnalytics.Utils;
using ВидеоКлиент.Imp;
using WpfCustomControlLibrary;

namespace DominationAnalytics
{
    /// <summary>
    /// One analytics event as the events panel shows it: its time, type and camera, the picture of
    /// the moment (it may come later: OverwriteLabel) and, for a people counter, its in/out figures.
    /// </summary>
    public class AnalyticsEvent : NotifyObject
    {
        // kept as object: the event's other members are used without WPF's assemblies (a picture is only put and shown by the views)
        private object _image;
        private bool _isValid;

        public AnalyticsEvent(DateTime time, KnownEventType eventType, Видеовход camera, string id)
        {
            Time = time;
            EventType = eventType;
            Camera = camera;
            Id = id;
        }

        public DateTime Time { get; }

        public KnownEventType EventType { get; }

        public string EventName => commonUtils.Utils.GetEnumDescription(EventType);

        /// <summary>The client's camera of the event; null for an event of the archive search.</summary>
        public Видеовход Camera { get; }

        public string CameraName => Camera?.ToString();

        /// <summary>The object the event is about (the same face or object keeps its id).</summary>
        public string Id { get; }

        public PeopleCounterData Counter { get; set; }

        public BitmapSource Image
        {
            get => (BitmapSource)_image;
            private set => RaisePropertyChanged(ref _image, value);
        }

        /// <summary>The event has its picture: it can be picked (a click rewinds the view to it).</summary>
        public bool IsValid
        {
            get => _isValid;
            private set => RaisePropertyChanged(ref _isValid, value);
        }

        /// <summary>The picture of the event: set when it comes, later than the event.</summary>
        public void OverwriteLabel(BitmapSource image)
        {
            Image = image;
            ValidMediaCheck();
        }

        /// <summary>Tells again whether the event's picture is there (the view asks when the mouse comes over it).</summary>
        public void ValidMediaCheck()
        {
            IsValid = _image != null;
        }

        public override string ToString() => $"{Time:G} {EventName} {CameraName}";
    }
}
