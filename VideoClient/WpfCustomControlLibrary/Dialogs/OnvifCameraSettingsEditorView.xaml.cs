/*
 * Builds the ONVIF settings panel for one IP camera. It fills two stream pickers with the camera's
 * H264 stream URIs, binds the rest of the panel to an OnvifCameraSettingsViewModel, and passes
 * button clicks to the ONVIF manager. Grabbing settings copies the chosen URIs and the view
 * model's pin counts into the camera, then pushes the pin configuration to the device.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;

namespace WpfCustomControlLibrary.Dialogs
{
    /// <summary>
    /// Interaction logic for OnvifCameraSettingsEditorView.xaml
    /// </summary>
    public partial class OnvifCameraSettingsEditorView : UserControl, System.IDisposable
    {
        private readonly IOnvifManager _onvifCameraManager;
        private readonly ВидеоКлиент.Imp.IPКамера _camera;
        private readonly OnvifCameraSettingsViewModel viewModel;

        public OnvifCameraSettingsEditorView(IOnvifManager onvifCameraManager, ВидеоКлиент.Imp.IPКамера camera, System.ComponentModel.ISynchronizeInvoke syncronizeInvoke)
        {
            _onvifCameraManager = onvifCameraManager;
            _camera = camera;

            InitializeComponent();

            // Only H264 streams are offered, and the first picker has no off entry, so it always
            // names one of them when any exist.
            StreamUriDescriptor[] uriDescriptors = onvifCameraManager.OnvifMediaManager.StreamsUris.Where(item => item.VideoEncoding == VideoEncoding.H264).ToArray();
            // The second picker gets an extra leading "Выкл" entry with an empty URI, so the
            // second stream can be switched off.
            StreamUriDescriptor[] uriDescriptorsExtended = Enumerable.Repeat(new StreamUriDescriptor("Выкл", "", VideoEncoding.H264), 1).Concat(uriDescriptors).ToArray();
            ComboBoxUrl1.ItemsSource = uriDescriptors;
            if (uriDescriptors.Length > 0)
                ComboBoxUrl1.SelectedIndex = 0;

            ComboBoxUrl2.ItemsSource = uriDescriptorsExtended;
            // Indices count the leading off entry: with three streams the list is [Выкл, s0, s1,
            // s2] and index 2 picks s1, the second stream; with one stream index 1 picks s0, the
            // same stream as the first picker.
            if (uriDescriptors.Length > 1)
                ComboBoxUrl2.SelectedIndex = 2;
            else
                ComboBoxUrl2.SelectedIndex = 1;
            
            DataContext = viewModel = new OnvifCameraSettingsViewModel(camera, onvifCameraManager, syncronizeInvoke);

        }

        public void Dispose()
        {
            viewModel.Dispose();
        }
       
        private void Button_Reboot_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(async () => {
                await _onvifCameraManager.OnvifDeviceManager.RebootAsync();
            });
        }

        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Сделать сброс настроек!");
        }

        private void AutotuneVideoButton_OnClick(object sender, RoutedEventArgs e)
        {
            VideoTab.IsEnabled = false;
            // Unwrap makes the continuation wait for the async autotune itself rather than for the
            // outer task that starts it; the continuation runs on the UI context and re-enables
            // the tab whether autotune succeeded or failed.
            Task.Factory.StartNew(async () =>
            {
                await _onvifCameraManager.OnvifMediaManager.AutotuneVideoEncoderConfigurations();
            }).Unwrap().ContinueWith(_ =>
            {
                VideoTab.Items.Refresh();
                VideoTab.IsEnabled = true;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void Button_GrabSettings_Click(object sender, RoutedEventArgs e)
        {
            var urlDescriptor1 = (StreamUriDescriptor)ComboBoxUrl1.SelectedItem;
            var urlDescriptor2 = (StreamUriDescriptor)ComboBoxUrl2.SelectedItem;
            // Null-conditional access passes a null URI when a picker has no selection.
            _camera.GrabOnvifSettings(urlDescriptor1?.Uri, urlDescriptor2?.Uri, viewModel.DigitalInputsCount, viewModel.RelaysCount, _onvifCameraManager);

            viewModel.SetGPIOAsync();
        }
    }
}
