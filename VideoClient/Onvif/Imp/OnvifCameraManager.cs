/*
 * Manages ONVIF access to one camera. The constructor builds a shared camera-interaction object
 * and a device manager. FillCameraSettingsAsync loads the device capabilities first and the media
 * part next, then PTZ, network, imaging, analytics and GPIO; each sub-manager is created only when
 * the capabilities list its service. The Is* and FocusMovementSupported properties combine those
 * capabilities with the state of the sub-managers. PTZ and focus commands pass through a
 * lock-guarded slot: while one runs, a newly arriving command replaces any pending one, and the
 * pending one starts when the running one finishes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Onvif.Services;
using Onvif.OnvifInterfaces;
using vi;
using ВидеоКлиент.Imp.Onvif;

using System.Net;
using Domination.PTZ;
using ВидеоКлиент.Imp;

namespace Onvif.Imp
    {
    public class OnvifCameraManager : IOnvifManager
        {
        private readonly ILogSystem _logSystem;

        private readonly NetworkCredential _onvifAccount;
        public bool CameraIsOnvif { get; set; }

        public UriBuilder Uri
            {
            get { return _uri; }
            set { _uri = value; }
            }

        public NetworkCredential OnvifAccount { get { return _onvifAccount; } }

        public bool Authorized { get; set; }

        /// <summary>
        /// The setter ignores its value. The result depends on an imaging manager having been
        /// created through the OnvifImagingSettingsManager property.
        /// </summary>
        public bool FocusMovementSupported
            {
            get 
                { 
                if (_onvifImagingSettingsManager == null)
                    return false;
                return OnvifImagingSettingsManager.ReadyToMoveFocus; 
                }
            set { }
            }


        /// <summary>
        /// The setter ignores its value. Imaging counts as available only when the device lists an
        /// imaging service and the imaging manager allows editing.
        /// </summary>
        public bool IsImaging
            {
            get
                {
                if (_onvifDeviceManager.Capabilities.Imaging == null)
                    return false;
                if (_onvifImagingSettingsManager == null)
                    return false;
                return OnvifImagingSettingsManager.CanEditImagingSettings;
                }
            set {}
            }

        /// <summary>
        /// The setter ignores its value. Every check must pass: the device lists analytics, the
        /// media manager holds an analytics token, and at least one loaded analytics configuration
        /// has a motion detector.
        /// </summary>
        public bool IsVideoAnalytics
            {
            get
                {
                if (_onvifDeviceManager.Capabilities.Analytics == null)
                    return false;
                if (_onvifMediaManager == null)
                    return false;
                if (string.IsNullOrEmpty(_onvifMediaManager.VideoAnalyticsToken))
                    return false;
                if (_onvifAnalyticsManager == null)
                    return false;

                if (_onvifAnalyticsManager.VideoAnalytics == null)
                    return false;
                if (!_onvifAnalyticsManager.VideoAnalytics.Any(va => va.MotionDetector.HasDetector))
                    return false;
                
                return true;
                }
            set { }
            }

        private readonly NLog.Logger _logger = LogManager.GetLogger("Onvif");
        private UriBuilder _uri = new UriBuilder();

        public IOnvifDeviceManager OnvifDeviceManager { get { return _onvifDeviceManager; } }

        /// <summary>
        /// The setter ignores its value. The media capability and the media manager's Ready flag
        /// are both required.
        /// </summary>
        public bool IsVideo
            {
            get
                {
                if (_onvifDeviceManager.Capabilities.Media == null)
                    return false;
                if (_onvifMediaManager == null)
                    return false;
                return OnvifMediaManager.Ready;
                }
            set { }
            }

        /// <summary>
        /// The setter ignores its value. The execution path requires this to be true before sending
        /// any non-focus command to the PTZ manager.
        /// </summary>
        public bool IsPTZ
            {
            get
                {
                if (_onvifDeviceManager.Capabilities.PTZ == null)
                    return false;
                if (_onvifPTZManager == null)
                    return false;

                return OnvifPTZManager.ReadyToExecutePTZCommand;
                }
            set { }
            }

        public IOnvifPTZManager OnvifPTZManager
            {
            get { return _onvifPTZManager; }
            // The explicit cast throws InvalidCastException for any other IOnvifPTZManager
            // implementation. The media and analytics setters behave the same way.
            set { _onvifPTZManager = (OnvifPTZManager)value; }
            }

        public IOnvifMediaManager OnvifMediaManager
            {
            get { return _onvifMediaManager; }
            set { _onvifMediaManager = (OnvifMediaManager) value; }
            }

        public IOnvifImagingSettingsManager OnvifImagingSettingsManager
            {
            get { return _onvifImagingSettingsManager; }
            // Unlike the other setters, this one uses 'as', so a different implementation is
            // stored as null, and FocusMovementSupported and IsImaging then report false.
            set { _onvifImagingSettingsManager = value as OnvifImagingSettingsManager; }
            }

        public IOnvifAnalyticsManager OnvifAnalyticsManager
            {
            get { return _onvifAnalyticsManager; }
            set { _onvifAnalyticsManager = (OnvifAnalyticsManager) value; }
            }

        public bool ProfilesLoaded { get; set; }
        public bool DeviceInformationLoaded { get; set; }
        public bool NetworkProtocolsLoaded { get; set; }

        private readonly ВидеоКлиент.Imp.Onvif.OnvifServerCameraInteractionManager _onvifServerCameraInteraction;
        private readonly ВидеоКлиент.Imp.Onvif.PTZVelocitySettings _ptzVelocitySettings;
        private readonly IServerOnvifPacketsInteractionManager onvifPacketSender;
        /// <summary>
        /// Guards _panTiltTask and _nextCmd together, so that checking the slot and queuing a
        /// command happen as one step.
        /// </summary>
        private readonly object _panTiltSyncRoot = new object();
        /// <summary>
        /// Starts at DateTime.MinValue, so the first unsupported-focus message is always logged.
        /// </summary>
        private DateTime _timeOfFocusNotSupportedMessage;
        internal readonly OnvifDeviceManager _onvifDeviceManager;
        internal OnvifPTZManager _onvifPTZManager;
        internal OnvifMediaManager _onvifMediaManager;
        internal OnvifImagingSettingsManager _onvifImagingSettingsManager;
        private OnvifAnalyticsManager _onvifAnalyticsManager;
        public System.Tuple<DateTime, DateTime> CameraTime;

        private Task _panTiltTask;
        /// <summary>
        /// Holds at most one pending command; each newer arrival overwrites it.
        /// </summary>
        private PTZCommand _nextCmd;

        public OnvifCameraManager(ВидеоКлиент.Imp.Onvif.IOnvifServerInteractionManager serverInteractionManager,
            NetworkCredential account, 
            ILogSystem logSystem, 
            Uri uri,
            int camNo,
            ВидеоКлиент.Imp.Onvif.PTZVelocitySettings ptzVelocitySettings,
            IServerOnvifPacketsInteractionManager onvifPacketSender)
            {
            _ptzVelocitySettings = ptzVelocitySettings;
            this.onvifPacketSender = onvifPacketSender;
            _logSystem = logSystem;
            _onvifAccount = account;

            // Only the host and port are taken from uri. The scheme and path keep the builder's
            // defaults, so any path in uri is dropped.
            Uri.Host = uri.Host;
            Uri.Port = uri.Port;

            // The system-time lambda is only passed along here, not called; it posts through
            // serverInteractionManager for camNo.
            _onvifServerCameraInteraction = new ВидеоКлиент.Imp.Onvif.OnvifServerCameraInteractionManager(serverInteractionManager, Uri.Uri, _onvifAccount, camNo,
                () => Onvif.Imp.OnvifDeviceManager.GetSystemDateAndTimeAsync(Uri.Uri, _onvifAccount, request => serverInteractionManager.PostRequest(camNo, Uri.Uri, request)));
            // The device service path is given relative to the camera base address built above.
            _onvifDeviceManager = new OnvifDeviceManager(_onvifServerCameraInteraction, "/onvif/device_service", Uri.Uri);
            }

        public async Task FillCameraSettingsAsync(bool onlyPTZ = false)
            {
            _logger.Trace("Начинаем заполнение возможностей камеры...");
            // Capabilities must be loaded first, because every Fill and Create method below reads
            // Capabilities.
            await OnvifDeviceManager.FillCapabilitiesAsync().ConfigureAwait(false);
            _logger.Trace("Заполнение возможностей камеры выполнено");

            _logger.Trace("FillMedia...");
            // Media runs before the rest because the PTZ, imaging and analytics managers take
            // tokens and configurations from the media manager. Its exceptions are not wrapped, so
            // they reach the caller in both modes.
            await FillMedia().ConfigureAwait(false);
            _logger.Trace("FillMedia success!");

            // In PTZ-only mode, an OnvifCameraException from FillPTZ is swallowed silently, while
            // any other exception propagates.
            if (onlyPTZ)
                try { await FillPTZ().ConfigureAwait(false); }
                catch (OnvifCameraException)
                    {
                    }
            else
                {
                _logger.Trace("Получение всех настроек...");

                // Each step runs through InvokeInternal, so a failure is logged and the next step
                // still runs. An authorization failure instead aborts the remaining steps.
                await InvokeInternal(FillPTZ, "настроек PTZ").ConfigureAwait(false);
                await InvokeInternal(OnvifDeviceManager.FillNetworkInterfacesAsync, "сетевого интерфейса").ConfigureAwait(false);
                await InvokeInternal(OnvifDeviceManager.FillNetworkProtocolsAsync, "сетевых протоколов").ConfigureAwait(false);
                await InvokeInternal(FillImagingAsync, "настроек изображения").ConfigureAwait(false);
                await InvokeInternal(FillAnalytics, "аналитики").ConfigureAwait(false);
                await InvokeInternal(OnvifDeviceManager.FillGPIO, "настроек реле и сигнальных контактов").ConfigureAwait(false);

                _logger.Trace("Получение всех настроек выполнено!");
                }
            }

        /// <summary>
        /// Rethrows an authorization failure as a new exception whose message is extended with
        /// desc; no inner exception is attached. Any other exception is logged at Debug level and
        /// swallowed, so the awaiting caller continues.
        /// </summary>
        private async Task InvokeInternal(Func<Task> action, string desc)
            {
            try
                {
                await action().ConfigureAwait(false);
                }
            catch (OnvifAuthorizeException ae)
                { throw new OnvifAuthorizeException(ae.Message + Environment.NewLine + "(при получении " + desc + ")"); }
            catch (Exception ex)
                {
                string errMes = "Неверный ответ камеры " + _onvifServerCameraInteraction.Uri + " при получении " + desc + "; " + Environment.NewLine + ex.Message;
                _logger.Debug(errMes);
                }
            }

        private async Task FillMedia()
            {
            // Without a media capability, no media manager is created and IsVideo reports false.
            if (_onvifDeviceManager.Capabilities.Media != null)
                {
                CreateOnvifMediaManager();
                await OnvifMediaManager.FillVideoSourcesAsync();
                await OnvifMediaManager.FillVideoEncodersAsync();
                await OnvifMediaManager.FillProfilesAsync();

                // A camera that lists analytics but fails to return its configurations is only
                // logged, so media loading still completes.
                if (_onvifDeviceManager.Capabilities.Analytics != null)
                    try { await OnvifMediaManager.FillVideoAnalyticsConfigurations(); }
                    catch (OnvifCameraException ex)
                        {
                        _logger.Debug(ex, "Камера " + Uri + " не вернула VideoAnalyticsConfigurations");
                        }
                }
            }

        private async Task FillImagingAsync()
            {
            if (_onvifDeviceManager.Capabilities.Imaging != null)
                {
                // This needs the media manager's VideoSourceToken, so FillMedia must have run
                // first.
                CreateOnvifImagingSettingsManager();
                await OnvifImagingSettingsManager.FillImagingSettingsAsync();
                await OnvifImagingSettingsManager.FillImagingOptionsAsync();
                await OnvifImagingSettingsManager.FillMoveOptionsAsync();
                }
            }

        /// <summary>
        /// Each call replaces the current PTZ manager. The profile token comes from the media
        /// manager, and the capability's XAddr is turned into an absolute URI.
        /// </summary>
        public void CreateOnvifPTZManager()
            {
            OnvifPTZManager = new OnvifPTZManager(OnvifMediaManager.GetPTZProfileToken(), _onvifServerCameraInteraction, UriUtils.GetAbsoluteUri(_onvifDeviceManager.Capabilities.PTZ.XAddr), _ptzVelocitySettings, onvifPacketSender);
            }

        /// <summary>
        /// The analytics manager is bound to the media manager's analytics token and to the
        /// configurations passed in.
        /// </summary>
        public void CreateOnvifAnalyticsManager(VideoAnalyticsConfiguration[] videoAnalyticsConfigurations)
            {
            OnvifAnalyticsManager = new OnvifAnalyticsManager(OnvifMediaManager.VideoAnalyticsToken, videoAnalyticsConfigurations, _onvifServerCameraInteraction, UriUtils.GetAbsoluteUri(_onvifDeviceManager.Capabilities.Analytics.XAddr));
            }

        public void CreateOnvifMediaManager()
            {
            OnvifMediaManager = new OnvifMediaManager(_onvifServerCameraInteraction, UriUtils.GetAbsoluteUri(_onvifDeviceManager.Capabilities.Media.XAddr));
            }

        public void CreateOnvifImagingSettingsManager()
            {
            OnvifImagingSettingsManager = new OnvifImagingSettingsManager(_onvifServerCameraInteraction, UriUtils.GetAbsoluteUri(_onvifDeviceManager.Capabilities.Imaging.XAddr), _onvifMediaManager.VideoSourceToken, _logSystem);
            }

        public async Task FillPTZ()
            {
            // With no PTZ capability or an empty profile token, no manager is created, and IsPTZ
            // stays false unless one already exists.
            if (_onvifDeviceManager.Capabilities.PTZ != null && !String.IsNullOrEmpty(_onvifMediaManager.GetPTZProfileToken()))
                {
                CreateOnvifPTZManager();
                await OnvifPTZManager.FillPTZNodesAsync();
                }
            }

        public async Task FillAnalytics()
            {
            // Uses the analytics configurations that FillMedia loaded, so it only has data after
            // media loading.
            if (_onvifMediaManager.AnalyticsSupported && _onvifDeviceManager.Capabilities.Analytics != null)
                {
                CreateOnvifAnalyticsManager(_onvifMediaManager.VideoAnalyticsConfigurations);
                await _onvifAnalyticsManager.FillCapabilitiesAsync();
                }
            }

        /// <summary>
        /// Example: while A runs, B arrives and is stored as pending, and A's task is returned; C
        /// then overwrites B. When A finishes, C starts and B never runs. A caller whose command
        /// was queued gets the running task rather than one for its own command.
        /// </summary>
        public Task ExecutePTZCommand(PTZCommand cmd)
            {
            lock (_panTiltSyncRoot)
                {
                if (_panTiltTask == null)
                    {
                    var task = ExecutePTZCommandInternal(cmd);
                    // A task that completed synchronously is not stored, so the slot stays empty.
                    // Its finally block already ran on this thread, and the lock is reentrant.
                    if (task.IsCompleted)
                        return task;
                    // This runs before the internal method's finally block can clear the slot. A
                    // finally block running on another thread waits on the lock held here.
                    _panTiltTask = task;
                    }
                else
                    {
                    _nextCmd = cmd;
                    }
                return _panTiltTask;
                }
            }

        private async Task ExecutePTZCommandInternal(PTZCommand cmd)
            {
            PTZCommand next = null;
            try
                {
                switch (cmd.Command)
                    {
                    // Focus goes to the imaging manager, not to the PTZ manager.
                    case PTZCommands.Focus:
                        if (FocusMovementSupported)
                            await OnvifImagingSettingsManager.ExecuteAsync(cmd).ConfigureAwait(false);
                        else
                            {
                            // This limits the warning to one per two seconds. Example: focus
                            // requests at 0.0 s, 1.5 s and 2.5 s log at 0.0 s and 2.5 s only.
                            if ((DateTime.Now - _timeOfFocusNotSupportedMessage).TotalSeconds > 2)
                                {
                                _timeOfFocusNotSupportedMessage = DateTime.Now;
                                _logSystem.log_добавитьСобытие(new vi.Событие(
                                    "Управление фокусом onvif невозможно. Проверьте программные Onvif настройки камеры.",
                                    vi.ТипСобытияEnum.ОшибкаВСистеме,
                                    null, null));
                                }
                            }
                        break;
                    default:
                        if (IsPTZ)
                            {
                            // A PTZ failure is caught and logged, so it does not fault the
                            // returned task.
                            try { await OnvifPTZManager.ExecuteAsync(cmd).ConfigureAwait(false); }
                            catch (Exception ex)
                                {
                                // A failed PTZ command is written to the event log with the
                                // exception message (this command set has no absolute move).
                                _logSystem.log_добавитьСобытие(new vi.Событие(
                                    "Невозможно осуществить управления PTZ, проверьте программные настройки камеры Onvif. Внутренняя ошибка: " + ex.Message, vi.ТипСобытияEnum.ОшибкаВСистеме,
                                    null, null));
                                }
                            }
                        else
                            {
                            var errMes = "Невозможно выполнить управление PTZ. Проверьте программные настройки камеры Onvif.";
                            _logSystem.log_добавитьСобытие(new vi.Событие(
                                errMes,
                                vi.ТипСобытияEnum.ОшибкаВСистеме,
                                null, null));
                            return;
                            }
                        break;
                    }
                }
            finally
                {
                // The slot is cleared and the pending command taken under the same lock. A
                // concurrent ExecutePTZCommand therefore either queues its command before this
                // pickup or finds the slot empty and starts itself.
                lock (_panTiltSyncRoot)
                    {
                    _panTiltTask = null;
                    next = _nextCmd;
                    _nextCmd = null;
                    }
                }
            // The pending command goes back through ExecutePTZCommand, so it occupies the slot
            // again. The original task completes only after the whole chain finishes.
            if (next != null)
                await ExecutePTZCommand(next).ConfigureAwait(false);
            }

        public Task SaveImagingSettingsAsync()
            {
            if (_onvifDeviceManager.Capabilities.Imaging != null && _onvifImagingSettingsManager != null && _onvifImagingSettingsManager.ImagingSettings != null)
                return OnvifImagingSettingsManager.SaveCameraSettingsAsync();
            // When imaging settings were never loaded, this returns a completed task and sends
            // nothing.
            return Task.FromResult(0);
            }

        public async Task SetAnalyticsConfigurationAsync()
            {
            // This pushes nothing unless the camera passes every IsVideoAnalytics check.
            if (IsVideoAnalytics)
                {
                var analyticConfigurations = _onvifMediaManager.VideoAnalyticsConfigurations;
                foreach (VideoAnalyticsConfiguration analyticConfiguration in analyticConfigurations)
                    {
                    // For each configuration, the rules are written before the analytics modules,
                    // one request at a time.
                    await _onvifAnalyticsManager.ModifyRules(analyticConfiguration.RuleEngineConfiguration.Rule);
                    await _onvifAnalyticsManager.ModifyEngine(analyticConfiguration.AnalyticsEngineConfiguration.AnalyticsModule);
                    }
                }
            }

        public async Task SetVideoEncoderConfigurationAsync()
            {
            // Encoder configurations are written in order. An exception stops the loop and reaches
            // the caller, and the stream URIs are then not refreshed.
            foreach (var videoEncoder in _onvifMediaManager.VideoEncoders)
                await _onvifMediaManager.SetVideoEncoderConfigurationAsync(videoEncoder.VideoEncoderConfiguration).ConfigureAwait(false);

            try
                {
                // Stream URIs are re-read after the encoder changes. A failure here is ignored, so
                // the method still succeeds.
                await OnvifMediaManager.TryGetStreamsUrisAsync();
                }
            catch (Exception)
                {
                }
            }
        }
    }
