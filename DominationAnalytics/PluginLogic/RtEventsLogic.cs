/*
 * Connects video-analytics event sources to two event panels: a realtime panel built once during
 * Init, and a player panel opened from the camera context menu in the player. Incoming events are
 * converted by AnalyticsEventsTransformer and added to the realtime panel on the UI thread
 * captured at construction. Picking an event rewinds a player to PlayerShiftTime seconds before
 * it; for realtime events the camera's recording timeshift is subtracted as well. Init must run
 * after construction; Dispose detaches the menu handler and event subscriptions and closes both
 * panels.
 */
using IДиалогManager = CommonControls.Dialogs.IДиалогManager;
using CommonControls.Interfaces;
using commonUtils;
using DominationAnalytics.View;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using vi;
using IServiceProvider = System.IServiceProvider;
using CommonControls.Dialogs;
using MyMenu;
using Domination.Net;
using Domination.VideoOutput;
using packetParser;
using NetVideo.Analytics.SDK;


namespace DominationAnalytics.PluginLogic
{
    public class RtEventsLogic : IDisposable, IObserver<VideoAnalyticsEvent>
    {
        /// <summary>
        /// Created once by ShowAnalyticsRtView and read by OnNext and the re-login handler.
        /// </summary>
        private ControlShowerManager _realtimeCsm; 
        /// <summary>
        /// Created lazily on the first player request and reused for later ones.
        /// </summary>
        private ControlShowerManager _playerCsm; 
        private readonly ContextMenuExtender _contextMenuExtender;
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        private AnalyticsViewModel _analyticsViewModel;
        private IServersManager _serversManager;
        private DominationAnalytics.Utils.IConfiguration _configuration;
        private IДиалогManager _dialogManager;
        private IViewManager _viewManager;
        private ILoginManager _loginManager;
        private ILogSystem _logSystem;
        private IPlayerView _playerView;
        private IXmlStorage _project;
        /// <summary>
        /// Holds the rewind target between SelectAnalyticsItemFromRealtime and the asynchronous
        /// AddCameraToPlayerViewCallback.
        /// </summary>
        private DateTime _frameTime;
        private bool _analyticsRtViewInitialized;
        private AnalyticsEventsTransformer _eventsTransformer;        
        private IServiceProvider _serviceProvider;
        private Action<List<FilterEventSettings>> _updateServersFilters;
        private readonly TaskFactory _dispatcher;

        public RtEventsLogic(ContextMenuExtender contextMenuExtender)
        {
            // Captures the synchronization context of the constructing thread, so the constructor
            // must run on a thread that has one, such as the UI thread.
            // FromCurrentSynchronizationContext throws when there is none.
            _dispatcher = new TaskFactory(TaskScheduler.FromCurrentSynchronizationContext());
            _contextMenuExtender = contextMenuExtender;
            contextMenuExtender.OnIPCameraOnPlayerGetAnalytics += ShowAnalyticsView;
        }

        public void Init(IServiceProvider serviceProvider, DominationAnalytics.Utils.IConfiguration configuration, 
            Func<IEnumerable<IAnalyticsServer>> getAnalyticsServersFunc, 
            Action<List<FilterEventSettings>> updateServersFilters, params IVideoAnalyticsSource[] eventsSources)
        {
            _updateServersFilters = updateServersFilters;
            _configuration = configuration;
            _serviceProvider = serviceProvider;
            
            // The chain short-circuits: if any service is missing, Init returns before creating
            // the transformer, subscribing to sources, hooking re-login or building the realtime
            // view. Services already found stay assigned.
            if (!commonUtils.Utils.GetService(serviceProvider, out _serversManager) ||
                !commonUtils.Utils.GetService(serviceProvider, out _viewManager) ||
                !commonUtils.Utils.GetService(serviceProvider, out _loginManager) ||
                !commonUtils.Utils.GetService(serviceProvider, out _dialogManager) ||
                !commonUtils.Utils.GetService(serviceProvider, out _project) ||
                !commonUtils.Utils.GetService(serviceProvider, out _logSystem))
            {
                return;
            }
            _eventsTransformer = new AnalyticsEventsTransformer(_serversManager, getAnalyticsServersFunc);

            foreach (var source in eventsSources)
            {
                // Each subscription is kept so Dispose can release it.
                _subscriptions.Add(source.Subscribe(this));
            }

            _loginManager.OnReLogin += LoginManagerOnReLogin;

            ShowAnalyticsRtView();
        }

        private void LoginManagerOnReLogin()
        {
            // Null when the realtime view or its control does not exist yet, in which case there
            // is nothing to clear.
            var control = _realtimeCsm?.GetAnalyticsShowerControl();
            if (control == null) return;
            control.ClearCollection();
        }

        private void ShowAnalyticsRtView()
        {
            if (_analyticsRtViewInitialized)
            {
                return;
            }

            var project = (XMLProject)_project;

            // The flag is set before the manager is built, so a second call returns early.
            _analyticsRtViewInitialized = true;
            _realtimeCsm = new ControlShowerManager(_serviceProvider, _dialogManager.Handle, project.Settings);
            // Unlike the player panel, this view model gets no server, credentials or camera, and
            // it uses the constructor's default fourth argument.
            _analyticsViewModel = new AnalyticsViewModel(_serversManager, _configuration, _updateServersFilters)
            {
                SelectAnalyticsItem = SelectAnalyticsItemFromRealtime,
                ChangeView = ChangeRealtimeTabView
            };

            ShowEventControl();
        }

        private void ChangeRealtimeTabView()
        {
            _realtimeCsm.IsInWindowMode = !_realtimeCsm.IsInWindowMode;
        }

        private void ShowEventControl()
        {
            var project = (XMLProject)_project;
            var control = new AnalyticsShowerControl { DataContext = _analyticsViewModel };
            // Each slider change is written straight into project settings, and the window mode is
            // restored from them below.
            control.ImageSizeSlider.ValueChanged += (sender, args) =>
            {
                project.Settings.AnalitycsWindowSliderValue = control.ImageSizeSlider.Value;
            };
            _realtimeCsm.SetControl(control);
            _realtimeCsm.IsInWindowMode = project.Settings.IsAnalitycsInWindowMode;
        }

        /// <summary>
        /// Seconds of lead time before an event when rewinding.
        /// </summary>
        private const int PlayerShiftTime = 3;
        private void ShowAnalyticsView(ВидеоВПлеере camera)
        {
            _playerView = _viewManager.CurrentView as IPlayerView;
            // The request is ignored unless the current view is a player.
            if (_playerView == null) return;
            _playerView.Closing += PlayerViewOnClosing;

            var time = _playerView.Now;
            var name = _loginManager.Name;
            var password = _loginManager.Password;
            var camNo = camera.ПорядковыйНомер;
            var netAddress = (NetAddress)camera.Сервер.Host;

            // Seeded with the camera's server address, the current login and the player's current
            // time, so the panel is tied to this camera and moment.
            var analyticsViewModel = new AnalyticsViewModel(_serversManager, _configuration, _updateServersFilters, false)
            {
                ServerIp = netAddress.Host,
                ServerPort = netAddress.Port,
                Login = name,
                Password = password,
                StartDateTime = time,
                CamNo = camNo,
                ChangeView = () => { },
                SelectAnalyticsItem = SelectAnalyticsItemFromPlayer
            };

            var control = new AnalyticsShowerControl { DataContext = analyticsViewModel }; 
            // The same manager is reused, and SetControl swaps in the new control.
            if (_playerCsm == null)
            {
                _playerCsm = new ControlShowerManager(_serviceProvider, _dialogManager.Handle);
            }
            _playerCsm.SetControl(control);
            _playerCsm.SetCameraName(camera.ToString());

            // Both handlers are declared first so that each lambda can pass both to
            // ClosePlayerAnalyticsView for unsubscription.
            ВыборДняHandler onDateChanged = null;
            Action<IВидеовход> onCameraRemoved = null;
            onDateChanged = date => ClosePlayerAnalyticsView(onDateChanged, onCameraRemoved);
            onCameraRemoved = removedCam =>
            {
                // Only the exact camera instance the panel was opened for closes it.
                if (ReferenceEquals(removedCam, camera))
                {
                    ClosePlayerAnalyticsView(onDateChanged, onCameraRemoved);
                }
            };
            _playerView.DateChanged += onDateChanged;
            _playerView.CameraRemoved += onCameraRemoved;
        }

        private void ClosePlayerAnalyticsView(ВыборДняHandler onDateChanged, Action<IВидеовход> onCameraRemoved)
        {
            _playerCsm.Close();
            if (_playerView != null)
            {
                _playerView.DateChanged -= onDateChanged;
                _playerView.CameraRemoved -= onCameraRemoved;
            }            
        }

        private void PlayerViewOnClosing(IView view)
        {
            // Closes the panel and drops the player reference, so SelectAnalyticsItemFromPlayer
            // depends on the player still being open.
            _playerCsm?.Close();

            if (_playerView != null)
            {
                _playerView.Closing -= PlayerViewOnClosing;
                _playerView = null;
            }
        }

        private void SelectAnalyticsItemFromPlayer(AnalyticsEvent evt)
        {
            _playerView.StopPlayer();
            // Example: an event at 12:00:10 rewinds to 12:00:07.
            _playerView.Rewind(evt.Time.AddSeconds(-PlayerShiftTime));
            _playerView.Play();
        }

        private void SelectAnalyticsItemFromRealtime(AnalyticsEvent evt)
        {
            var cam = evt?.Camera;
            if (cam == null) return;

            // Example: with a timeshift of 5, an event at 12:00:10 gives a _frameTime of 12:00:02.
            var timeShift = cam.получитьНастройкуInt("va_rec_timeshift");
            _frameTime = evt.Time.AddSeconds(-timeShift).AddSeconds(-PlayerShiftTime);
            // A one-by-one standard grid opened as a virtual view to host just this camera.
            var newView = new ВидType(GridType.Стандартный, string.Empty, false, 1, 1, string.Empty);
            
            _viewManager.открытьВиртуальныйВид(newView);

            // The rewind happens in the callback, after the camera has been added.
            _viewManager.добавитьКамеруВВиртуальныйВид(cam.Host, cam.ПорядковыйНомер, AddCameraToPlayerViewCallback);
        }

        private void AddCameraToPlayerViewCallback(ErrorCodes result)
        {
            // On failure or when no player is current, the player stays unrewound.
            if (result != ErrorCodes.NO_ERROR) return;
            var playerView = _viewManager.CurrentView as IPlayerView;
            if (playerView == null) return;

            var mainForm = _viewManager as главнаяФорма;
            if (mainForm != null)
            {
                // This flag on the main form is switched off before rewinding whenever the view
                // manager is the main form.
                mainForm.ВключенМеханизмПереходаКПоследнейЗаписи = false;
            }

            playerView.Rewind(_frameTime);
            playerView.Play();
        }

        public void Dispose()
        {
            _contextMenuExtender.OnIPCameraOnPlayerGetAnalytics -= ShowAnalyticsView;

            foreach (var subscription in _subscriptions)
            {
                subscription.Dispose();
            }
            // Clearing the list keeps a second Dispose from disposing the subscriptions again.
            _subscriptions.Clear();
           _playerCsm?.Close();
            _realtimeCsm?.Close();
        }

        public void OnNext(VideoAnalyticsEvent vaEvent)
        {
            // Sources may call OnNext from any thread, so all panel work is posted to the captured
            // UI scheduler.
            _dispatcher.StartNew(() =>
            {
                var current = vaEvent;
                var eventsControl = _realtimeCsm.GetAnalyticsShowerControl();
                if (eventsControl == null) return;

                var newEvent = _eventsTransformer.Process(current);
                // The transformer can drop an event by returning null, and then nothing is shown.
                if (newEvent == null) return;

                // The image can arrive after the event is shown; the handler is attached before
                // AddEvent and replaces the label on the UI thread.
                current.ImageRecieved += (analyticsEvent) =>
                {
                    _dispatcher.StartNew(() =>
                    {
                        newEvent.OverwriteLabel(BitmapToBitmapSource.ConvertToBitmapSource(analyticsEvent.Image));
                    });
                };
                eventsControl.AddEvent(newEvent);
            });
        }

        public void OnError(Exception error)
        {
            // Only the exception message is logged, as an error event.
            _logSystem.log_добавитьСобытие(new Событие(error.Message, ТипСобытияEnum.Ошибка));
        }

        /// <summary>
        /// Completion of a source needs no action; its subscription is released in Dispose.
        /// </summary>
        public void OnCompleted()
        {
        }
    }
}
