/*
 * Adapts an ONVIF manager for binding: capability flags and sub-managers pass straight through to
 * it, while digital input and relay settings appear as a list of pin view models. The list is
 * rebuilt from the device's current configs at construction, whenever an input or relay count
 * changes, and through the FrequentlyDoingAction set up with 500 ms intervals and the caller's
 * synchronizing invoker. SetGPIOAsync reads the edited configs back from the pins, writes them to
 * the device, logs any failure as an alarm event, and hands them to the camera. Each pin view
 * model holds one input or relay and rebuilds its config object on demand.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using commonUtils;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils;
using vi;

namespace WpfCustomControlLibrary.Dialogs
{
    public class OnvifCameraSettingsViewModel : NotifyObject, IDisposable
    {
        private readonly ВидеоКлиент.Imp.IPКамера camera;
        private readonly IOnvifManager onvifCameraManager;

        public IOnvifDeviceManager OnvifDeviceManager
        {
            get { return onvifCameraManager.OnvifDeviceManager; }
        }
        public int[] RelaysPossibleCounts { get; }
        private int _relaysCount;
        public int RelaysCount { get { return _relaysCount; } set { SetProperty(ref _relaysCount, value); } }

        public int[] DigitalInputsPossibleCounts { get; }
        private int _digitalInputsCount;
        public int DigitalInputsCount { get { return _digitalInputsCount; } set { SetProperty(ref _digitalInputsCount, value); } }

        public bool IsPTZ { get { return onvifCameraManager.IsPTZ; } set { onvifCameraManager.IsPTZ = value; } }
        public bool IsVideo { get { return onvifCameraManager.IsVideo; } set { onvifCameraManager.IsVideo = value; } }
        public bool IsImaging { get { return onvifCameraManager.IsImaging; } set { onvifCameraManager.IsImaging = value; } }
        public bool FocusMovementSupported { get { return onvifCameraManager.FocusMovementSupported; } set { onvifCameraManager.FocusMovementSupported = value; } }
        public bool IsVideoAnalytics { get { return onvifCameraManager.IsVideoAnalytics; } set { onvifCameraManager.IsVideoAnalytics = value; } }

        public IOnvifAnalyticsManager OnvifAnalyticsManager
        {
            get { return onvifCameraManager.OnvifAnalyticsManager; }
            set { onvifCameraManager.OnvifAnalyticsManager = value; }
        }

        public IOnvifMediaManager OnvifMediaManager
        {
            get { return onvifCameraManager.OnvifMediaManager; }
            set { onvifCameraManager.OnvifMediaManager = value; }
        }

        public IOnvifImagingSettingsManager OnvifImagingSettingsManager
        {
            get { return onvifCameraManager.OnvifImagingSettingsManager; }
            set { onvifCameraManager.OnvifImagingSettingsManager = value; }
        }

        public IOnvifPTZManager OnvifPTZManager
        {
            get { return onvifCameraManager.OnvifPTZManager; }
            set { onvifCameraManager.OnvifPTZManager = value; }
        }

        private readonly ObservableCollection<PinViewModel> pins;
        public ReadOnlyObservableCollection<PinViewModel> Pins { get; }

        public ICommand SetGPIOAction { get; }

        private readonly FrequentlyDoingAction detectPins;

        private vi.ILogSystem LogSystem
        {
            // Requires the camera to also be a Видеовход; the cast throws otherwise.
            get { return ((ВидеоКлиент.Imp.Видеовход)camera).Сервер.СистемныеОбъекты.logSystem; }
        }

        public OnvifCameraSettingsViewModel(ВидеоКлиент.Imp.IPКамера camera, ВидеоКлиент.Imp.Onvif.IOnvifManager onvifCameraManager, System.ComponentModel.ISynchronizeInvoke syncronizeInvoke)
        {
            this.camera = camera;
            this.onvifCameraManager = onvifCameraManager;

            // Range(0, n + 1) lists every count from none to all reported: four inputs give [0, 1,
            // 2, 3, 4], and a null array gives [0].
            DigitalInputsPossibleCounts = Enumerable.Range(0, (onvifCameraManager.OnvifDeviceManager.DigitalInputs?.Length ?? 0) + 1).ToArray();
            RelaysPossibleCounts = Enumerable.Range(0, (onvifCameraManager.OnvifDeviceManager.Relays?.Length ?? 0) + 1).ToArray();
            
            // Created before the counts are set below, because a count change reaches UpdatePins,
            // which clears this collection.
            pins = new ObservableCollection<PinViewModel>();
            Pins = new ReadOnlyObservableCollection<PinViewModel>(pins);

            DigitalInputsCount = camera.GPIO.NumInPins;
            RelaysCount = camera.GPIO.NumOutPins;

            // The command is enabled only when the device reports pull-point event support, the
            // same condition SetGPIOAsync checks.
            SetGPIOAction = new RelayCommand(SetGPIOAsync, () => OnvifDeviceManager.Events_PullPointSupport);

            // Builds the list even when the count assignments above raised no change.
            UpdatePins();

          
            detectPins = new FrequentlyDoingAction(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500), UpdatePins, syncronizeInvoke);
        }

        public void Dispose()
        {
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // A count change replaces every pin view model with fresh ones read from the device,
            // so the list length follows the chosen counts.
            if (propertyName == nameof(RelaysCount) || propertyName == nameof(DigitalInputsCount))
            {
                UpdatePins();
            }

            base.OnPropertyChanged(propertyName);
        }

        private void UpdatePins()
        {
            // Clearing first leaves the list empty when the device lacks pull-point support.
            pins.Clear();

            if (!OnvifDeviceManager.Events_PullPointSupport)
                return;

            var digitalInputs = onvifCameraManager.OnvifDeviceManager.DigitalInputs;
            if (digitalInputs != null)
            {
                // The loop bound caps the chosen count at what the device reports: a count of 3
                // with 2 reported inputs yields 2 pins.
                for (int i = 0; i < Math.Min(DigitalInputsCount, digitalInputs.Length); i++)
                {
                    // A configured pin whose ПорядковыйНомер matches the index supplies the name;
                    // otherwise a numbered default is used.
                    var name = camera.GPIO?.InPins.FirstOrDefault(p => p.ПорядковыйНомер == i)?.ToString();
                    if (name == null)
                        name = "Вход " + i;
                    // Inputs are added before relays; SetGPIOAsync separates them again by type.
                    pins.Add(new InPinViewModel(i, name, digitalInputs[i]));
                }
            }

            var relays = onvifCameraManager.OnvifDeviceManager.Relays;
            if (relays != null)
            {
                for (int i = 0; i < Math.Min(RelaysCount, relays.Length); i++)
                {
                    var name = camera.GPIO?.OutPins.FirstOrDefault(p => p.ПорядковыйНомер == i)?.ToString();
                    if (name == null)
                        name = "Выход " + i;
                    pins.Add(new OutPinViewModel(i, name, relays[i]));
                }
            }
        }

        public async void SetGPIOAsync()
        {
            if (OnvifDeviceManager.Events_PullPointSupport)
            {
                // Both config arrays are taken before the first await, so edits made while the
                // writes run are not sent.
                var digitalInputsConfig = pins.OfType<InPinViewModel>().Select(p => p.Config).ToArray();
                var relaysConfig = pins.OfType<OutPinViewModel>().Select(p => p.Config).ToArray();
                // Inputs and relays are written in separate try blocks, so a failure on inputs
                // still lets the relay write run.
                try
                {
                    await onvifCameraManager.OnvifDeviceManager.SetDigitalInputsConfigsAsync(digitalInputsConfig);
                }
                catch (OnvifCameraNotSupportedException)
                {
                    var message = $"Ошибка конфигурации входных контактов камеры '{camera}': камера не поддерживает конфигурацию входных контактов.";
                    LogSystem.log_добавитьСобытие(new vi.Событие(message, ТипСобытияEnum.ТревогаВСистеме, camera.Маркер));
                }
                catch (Exception ex)
                {
                    var message = $"Ошибка конфигурации входных контактов камеры '{camera}': {ex.Message}";
                    LogSystem.log_добавитьСобытие(new vi.Событие(message, ТипСобытияEnum.ТревогаВСистеме, camera.Маркер));
                }

                try
                {
                    await onvifCameraManager.OnvifDeviceManager.SetRelaysConfigsAsync(relaysConfig);
                }
                catch (OnvifCameraNotSupportedException)
                {
                    var message = $"Ошибка конфигурации выходных контактов камеры '{camera}': камера не поддерживает конфигурацию выходных контактов.";
                    LogSystem.log_добавитьСобытие(new vi.Событие(message, ТипСобытияEnum.ТревогаВСистеме, camera.Маркер));
                }
                catch (Exception ex)
                {
                    var message = $"Ошибка конфигурации выходных контактов камеры '{camera}': {ex.Message}";
                    LogSystem.log_добавитьСобытие(new vi.Событие(message, ТипСобытияEnum.ТревогаВСистеме, camera.Маркер));
                }

                // Runs after both writes whether or not either failed, storing the same configs on
                // the camera.
                camera.GrabOnvifGPIO(digitalInputsConfig, relaysConfig);
            }
        }
    }

    /// <summary>
    /// Index, Name and Token are fixed at construction; only IdleState, plus mode and delay for
    /// relays, can be edited.
    /// </summary>
    public abstract class PinViewModel : NotifyObject
    {
        public string Token { get; }
        public string Name { get; }

        private IdleState _idleState;
        public IdleState IdleState { get { return _idleState; } set { SetProperty(ref _idleState, value); } }

        public int Index { get; }

        public IdleState[] SupportedStates { get; }

        protected PinViewModel(int index, string name, PinConfig config, IdleState[] supportedStates)
        {
            Index = index;
            Name = name;
            Token = config.Token;
            IdleState = config.IdleState;
            SupportedStates = supportedStates;
        }
    }

    public class InPinViewModel : PinViewModel
    {
        /// <summary>
        /// Builds a new config on every read from the current Token and IdleState, so it reflects
        /// the latest edit.
        /// </summary>
        public DigitalInputConfig Config { get { return new DigitalInputConfig(Token, IdleState); } }

        public InPinViewModel(int index, string name, DigitalInputConfig config)
            : base(index, name, config, config.SupportedOptions.SupportedIdleStates)
        {
        }
    }

    public class OutPinViewModel : PinViewModel
    {
        /// <summary>
        /// Like the input config, it is rebuilt on each read; DelayTime goes back as the delay that
        /// was read from DelaySeconds.
        /// </summary>
        public RelayConfig Config { get { return new RelayConfig(Token, IdleState, Mode, DelayTime); } }

        private IsRelayMonostable _mode;

        public IsRelayMonostable Mode { get { return _mode; } set { SetProperty(ref _mode, value); } }

        public IsRelayMonostable[] SupportedModes { get; }

        private int _delayTime;

        public int DelayTime { get { return _delayTime; } set { SetProperty(ref _delayTime, value); } }

        public bool IsReturningToIdleStateSupported { get { return SupportedModes.Length != 0; } }

        /// <summary>
        /// Relays always offer both idle states, while inputs take theirs from the device's
        /// supported options.
        /// </summary>
        public OutPinViewModel(int index, string name, RelayConfig config)
            : base(index, name, config, new[] { IdleState.Разомкнут, IdleState.Замкнут })
        {
            Mode = config.Mode;
            DelayTime = config.DelaySeconds;
            // Guarantees Да is offered: reported modes [Нет] become [Да, Нет], while [Да, Нет] is
            // used as is.
            SupportedModes = !config.SupportedOptions.Modes.Contains(IsRelayMonostable.Да)
                ? Enumerable.Repeat(IsRelayMonostable.Да, 1).Concat(config.SupportedOptions.Modes).ToArray()
                : config.SupportedOptions.Modes;
        }
    }
    
}
