/*
 * Shows a PTZ on/off checkbox and PTZ velocity settings for an ONVIF camera, and reports changes
 * through caller-supplied callbacks. The constructor wires the checkbox, binds the velocity
 * settings as DataContext and starts a background load. That load reads device date/time, then
 * camera settings. A continuation on the UI thread hides the loading image and signals that
 * loading finished. It then either enables the PTZ controls or disables them and reports PTZ as
 * off.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

namespace WpfCustomControlLibrary.Controls
{
    /// <summary>
    /// Interaction logic for OnvifPTZEnableEditor.xaml
    /// </summary>
    public partial class OnvifPTZEnableEditor : UserControl
    {
        private readonly IOnvifManager _onvifCameraManager;
        private readonly Action<bool> _onPTZEnabledChange;
        /// <summary>
        /// Either callback may be null, and each call site checks for null first.
        /// </summary>
        private readonly Action _onOnvifSettingsLoaded;

        public OnvifPTZEnableEditor(bool ptzEnabled,
            IOnvifManager onvifCameraManager,
            Action<bool> onPTZEnabledChange,
            Action onOnvifSettingsLoaded,
            IPTZVelocitySettings ptzVelocitySettings)
        {
            _onOnvifSettingsLoaded = onOnvifSettingsLoaded;
            _onPTZEnabledChange = onPTZEnabledChange;
            _onvifCameraManager = onvifCameraManager;

            InitializeComponent();

            OnvifPTZEnabled.IsChecked = ptzEnabled;
            // Both events are subscribed only after the initial IsChecked is set, so the starting
            // value does not fire the callback. Checked and Unchecked share one handler.
            OnvifPTZEnabled.Checked += OnvifPTZEnabled_Checked;
            OnvifPTZEnabled.Unchecked += OnvifPTZEnabled_Checked;

            DataContext = ptzVelocitySettings;

            // The controls are disabled up front from whatever IsPTZ says before loading. The load
            // continuation sets the final state.
            if (!onvifCameraManager.IsPTZ)
                PTZSettingsWrapper.IsEnabled = false;

            LoadOnvifPTZSettings();
        }

        private void OnvifPTZEnabled_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast requires IsChecked to be non-null, meaning the checkbox is never in its
            // indeterminate state.
            if (_onPTZEnabledChange != null) _onPTZEnabledChange((bool) OnvifPTZEnabled.IsChecked);
        }

        internal void LoadOnvifPTZSettings()
        {
            // This is captured on the calling thread, so the method must run on the UI thread for
            // the continuation to touch controls.
            System.Threading.Tasks.TaskScheduler uiTaskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();

            // StartNew with an async lambda yields Task<Task>. Unwrap makes the continuation wait
            // for both awaited calls, not just for the lambda to reach its first await.
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                await _onvifCameraManager.OnvifDeviceManager.FillSystemDateAndTimeAsync();
                await _onvifCameraManager.FillCameraSettingsAsync(true);
            }).Unwrap().ContinueWith(t =>
            {
                // This runs on success and on failure alike.
                if (_onOnvifSettingsLoaded != null) _onOnvifSettingsLoaded();
                LoadPanelImage.Visibility = System.Windows.Visibility.Hidden;
                // An exception from either awaited call lands here and leaves PTZ disabled and
                // reported as off.
                if (t.IsFaulted)
                {
                    LoadPanelText.Content = "Управление PTZ недоступно.";
                    PTZSettingsWrapper.IsEnabled = false;
                    if (_onPTZEnabledChange != null) _onPTZEnabledChange(false);
                    return;
                }

                // IsPTZ is read again after FillCameraSettingsAsync, so it reflects the loaded
                // settings.
                if (_onvifCameraManager.IsPTZ)
                {
                    LoadPanel.Visibility = System.Windows.Visibility.Hidden;
                    OnvifPTZEnabled.Visibility = System.Windows.Visibility.Visible;
                    PTZSettingsWrapper.IsEnabled = true;
                }
                else
                {
                    LoadPanelText.Content = "Управление PTZ недоступно.";
                    PTZSettingsWrapper.IsEnabled = false;
                    if (_onPTZEnabledChange != null) _onPTZEnabledChange(false);
                }
            }, uiTaskScheduler);
        }
    }
}
