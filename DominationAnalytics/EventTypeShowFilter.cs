/*
 * View-model item for one event type in a filter list. It shows the type's enum description with a
 * count, as "Name : 3", along with a check state. It starts checked with a count of 1, and both
 * settable properties raise change notifications through RaisePropertyChanged.
 */
using commonUtils;
using WpfCustomControlLibrary;

namespace DominationAnalytics
{
    public class EventTypeShowFilter : NotifyObject
    {
        private int _eventCount;
        private bool _isChecked;

        public string Name { get; }

        public string TextToShow
        {
            get
            {
                return string.Format("{0} : {1}", Name, EventCount);
            }
        }


        public KnownEventType EventType { get; }


        public bool IsChecked
        {
            get { return _isChecked; }
            set { RaisePropertyChanged(ref _isChecked, value); }
        }

        public int EventCount
        {
            get { return _eventCount; }
            set { RaisePropertyChanged(ref _eventCount, value); }
        }



        public EventTypeShowFilter(KnownEventType eventType)
        {
            EventType = eventType;
            Name = commonUtils.Utils.GetEnumDescription(eventType);
            IsChecked = true;
            EventCount = 1;
        }

        /// <summary>
        /// TextToShow depends on EventCount, so a count change also raises TextToShow for bound
        /// views.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(EventCount))
            {
                OnPropertyChanged(nameof(TextToShow));
            }
        }
    }
}
