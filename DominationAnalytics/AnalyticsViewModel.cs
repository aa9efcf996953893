using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using DominationAnalytics.Utils;
using ВидеоКлиент.Imp;
using WpfCustomControlLibrary;

namespace DominationAnalytics
{
    /// <summary>
    /// The analytics events panel: in real time it takes the events handed to AddEvent and has the
    /// analytics servers stream the active sources' events; for a camera of the archive it loads the
    /// camera's events from its server's archive, a batch at a time from StartDateTime on. The types
    /// shown are chosen in EventTypes; picking an event hands it to SelectAnalyticsItem.
    /// </summary>
    public class AnalyticsViewModel : NotifyObject, IDisposable
    {
        private readonly IConfiguration _configuration;
        private readonly Action<List<FilterEventSettings>> _updateServersFilters;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private IAnalyticsGetter _getter;
        private bool _isLoading;
        private DateTime _startDateTime;
        private int _framesToLoadCount = 50;

        public AnalyticsViewModel(IServersManager serversManager, IConfiguration configuration,
            Action<List<FilterEventSettings>> updateServersFilters, bool isRealtime = true)
        {
            _configuration = configuration;
            _updateServersFilters = updateServersFilters;
            IsRealtime = isRealtime;
            ChangeViewCommand = new RelayCommand(() => ChangeView?.Invoke());
            ClearCommand = new RelayCommand(Clear);
            GetMoreEventsCommand = new RelayCommand(GetMoreEvents, () => !IsRealtime && !IsLoading);
            if (IsRealtime && _configuration != null)
            {
                _configuration.ActiveAnalyticsSources.CollectionChanged += ActiveSourcesChanged;
                UpdateServersFilters();
            }
        }

        public bool IsRealtime { get; }

        /// <summary>The events taken, newest first.</summary>
        public ObservableCollection<AnalyticsEvent> Events { get; } = new ObservableCollection<AnalyticsEvent>();

        /// <summary>The events of the types chosen in EventTypes.</summary>
        public ObservableCollection<AnalyticsEvent> ShownEvents { get; } = new ObservableCollection<AnalyticsEvent>();

        /// <summary>One filter per event type seen, with its count.</summary>
        public ObservableCollection<EventTypeShowFilter> EventTypes { get; } = new ObservableCollection<EventTypeShowFilter>();

        public Action<AnalyticsEvent> SelectAnalyticsItem { get; set; }

        public Action ChangeView { get; set; }

        public RelayCommand ChangeViewCommand { get; }

        public RelayCommand ClearCommand { get; }

        public RelayCommand GetMoreEventsCommand { get; }

        // the camera of the archive search: its server, the user, the camera and where the search starts
        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public int CamNo { get; set; }

        public DateTime StartDateTime
        {
            get => _startDateTime;
            set => RaisePropertyChanged(ref _startDateTime, value);
        }

        public int[] FramesToLoadCountChoices { get; } = { 10, 20, 50, 100, 200 };

        /// <summary>How many frames with events one load of the archive search brings.</summary>
        public int FramesToLoadCount
        {
            get => _framesToLoadCount;
            set => RaisePropertyChanged(ref _framesToLoadCount, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set => RaisePropertyChanged(ref _isLoading, value);
        }

        public void OnSelectItem(AnalyticsEvent analyticsEvent)
        {
            SelectAnalyticsItem?.Invoke(analyticsEvent);
        }

        public void AddEvent(AnalyticsEvent analyticsEvent)
        {
            Events.Insert(0, analyticsEvent);
            var filter = EventTypes.FirstOrDefault(f => f.EventType == analyticsEvent.EventType);
            if (filter == null)
            {
                filter = new EventTypeShowFilter(analyticsEvent.EventType);
                filter.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(EventTypeShowFilter.IsChecked))
                        RefreshShownEvents();
                };
                EventTypes.Add(filter);
            }
            else
                filter.EventCount++;
            if (filter.IsChecked)
                ShownEvents.Insert(0, analyticsEvent);
        }

        public void Clear()
        {
            Events.Clear();
            ShownEvents.Clear();
            EventTypes.Clear();
        }

        private void RefreshShownEvents()
        {
            var shown = new HashSet<KnownEventType>(EventTypes.Where(f => f.IsChecked).Select(f => f.EventType));
            ShownEvents.Clear();
            foreach (var ev in Events.Where(e => shown.Contains(e.EventType)))
                ShownEvents.Add(ev);
        }

        private void ActiveSourcesChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateServersFilters();

        /// <summary>The analytics servers stream the events of the active sources' channels.</summary>
        private void UpdateServersFilters()
        {
            _updateServersFilters?.Invoke(_configuration.ActiveAnalyticsSources
                .GroupBy(s => s.ConnectionInfo)
                .Select(g => new FilterEventSettings { ServerConnectionInfo = g.Key, Channels = g.Select(s => s.Index).ToList() })
                .ToList());
        }

        /// <summary>The next batch of the camera's archive events, from StartDateTime or after the last one loaded.</summary>
        private async void GetMoreEvents()
        {
            IsLoading = true;
            try
            {
                if (_getter == null)
                {
                    var getter = new AnalyticsGetter(ServerIp, ServerPort, Login, Password, CamNo,
                        (KnownEventType[])Enum.GetValues(typeof(KnownEventType)));
                    getter.OnNewEventAction += ev => OnContext(() => AddEvent(ev));
                    getter.NewEventsReceived += evs => OnContext(() =>
                    {
                        if (evs.Length > 0)
                            StartDateTime = evs.Max(ev => ev.Time).AddSeconds(1);
                        IsLoading = false;
                    });
                    _getter = getter;
                    await getter.Initialize();
                }
                _getter.FramesToLoadCount = FramesToLoadCount;
                _getter.FromTime = StartDateTime;
                _getter.StartGetEventsImages();
            }
            catch (Exception)
            {
                IsLoading = false;
                throw;
            }
        }

        private void OnContext(Action action)
        {
            if (_context == null)
                action();
            else
                _context.Post(s => action(), null);
        }

        public void Dispose()
        {
            if (IsRealtime && _configuration != null)
                _configuration.ActiveAnalyticsSources.CollectionChanged -= ActiveSourcesChanged;
            _getter?.Dispose();
            _getter = null;
        }
    }
}
