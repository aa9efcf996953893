using System;
using System.Threading.Tasks;
using Onvif.Services;
using vi;
using ВидеоКлиент.Imp.Onvif;

namespace Onvif.Imp
{
    /// <summary>
    /// Класс для настройки параметров целевой камеры - фокус, диафрагма, резкость и пр.
    /// </summary>
    public class OnvifImagingSettingsManager : IOnvifImagingSettingsManager
    {
        private readonly ImagingPort _imagingPort;
        private readonly string _xAddr;
        private readonly string _videoSourceToken;
        private readonly ILogSystem _logSystem;

        /// <summary>
        /// Настройки изображения активного видео источника.
        /// </summary>
        public ImagingSettings20 ImagingSettings { get; set; }

        /// <summary>
        /// Возможные значения настроек видео источника.
        /// </summary>
        public ImagingOptions20 ImagingOptions { get; set; }

        /// <summary>
        /// Параметры управления фокусировкой объектива камер
        /// </summary>
        public MoveOptions20 MoveOptions { get; set; }

        /// <summary>
        /// Создать объект <see cref="OnvifImagingSettingsManager"/> для управления настройками целевой ONVIF-камеры.
        /// </summary>
        /// <param name="camInteraction">Объект для взаимодействия с целевой камерой.</param>
        /// <param name="xAddr">Адрес конечной точки получения изображения с целевой камеры.</param>
        /// <param name="videoSourceToken">Токен видео источника.</param>
        public OnvifImagingSettingsManager(OnvifServerCameraInteractionManager camInteraction, string xAddr,
            string videoSourceToken, ILogSystem logSystem)
        {
            _logSystem = logSystem;
            _xAddr = xAddr;
            _videoSourceToken = videoSourceToken;
            // All requests go to the given endpoint address with the camera's account; the
            // camera's clock and request posting are passed from the interaction object.
            _imagingPort = Proxy<ImagingPort>.Create(camInteraction.Uri, camInteraction.Account, xAddr,
                                                     camInteraction.GetCameraDateTime, camInteraction.PostRequest);
        }

        /// <summary>
        /// Достаточно ли данных для отпраки команд фсоусировки?
        /// </summary>
        public bool ReadyToMoveFocus
        {
            get
            {
                // Focus commands need the continuous speed range from FillMoveOptionsAsync, the
                // video source token and a non-empty endpoint address.
                if ((MoveOptions == null) ||
                    (MoveOptions.Continuous == null) ||
                    (MoveOptions.Continuous.Speed == null) ||
                    (_videoSourceToken == null) ||
                    String.IsNullOrEmpty(_xAddr))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Достаточно ли данных в камере чтобы выполнить редактирование параметров изображения (отдельно от фокуса)
        /// </summary>
        public Boolean CanEditImagingSettings
        {
            get
            {
                // Both the current settings and the allowed ranges must be read from the camera
                // before the settings can be edited.
                if ((_videoSourceToken == null) ||
                    (_xAddr == null) ||
                    (ImagingOptions == null) ||
                    (ImagingSettings == null))
                {
                    return false;
                }
                return true;
            }
            // Assignments are ignored; the value always comes from the getter.
            set
            {
            }
        }

        /// <summary>
        /// Заполнить настройки изображения целевой камеры.
        /// </summary>
        /// <exception cref="System.Net.WebException" />
        public async Task FillImagingSettingsAsync()
        {
            var request = new GetImagingSettingsRequest
            {
                VideoSourceToken = _videoSourceToken
            };
            var response = await _imagingPort.GetImagingSettingsAsync(request).ConfigureAwait(false);
            // With no response the previously read settings are kept.
            if (response != null)
            {
                ImagingSettings = response.ImagingSettings;
            }
        }

        /// <summary>
        /// Заполнить возможные значения настроек видео источника целевой камеры.
        /// </summary>
        /// <exception cref="System.Net.WebException" />
        public async Task FillImagingOptionsAsync()
        {
            var request = new GetOptionsRequest
            {
                VideoSourceToken = _videoSourceToken
            };
            var response = await _imagingPort.GetOptionsAsync(request).ConfigureAwait(false);
            if (response != null)
            {
                ImagingOptions = response.ImagingOptions;
            }
        }

        /// <summary>
        /// Запустить непрерывная фокусировка объектива целевой камеры.
        /// </summary>
        /// <param name="velocity">Скорость фокусировки-расфокусировки (нормировано ±1).</param>
        /// <exception cref="System.Net.WebException" />
        public Task ContinuousMoveAsync(float velocity)
        {
            // формируем параметры фокусировки, скорости и направления
            var focusMove = new FocusMove
                {
                    Continuous = new ContinuousFocus
                        {
                            Speed = (float) velocity
                        }
                };

            var request = new MoveRequest
                {
                    Focus = focusMove,
                    VideoSourceToken = _videoSourceToken
                };
            return _imagingPort.MoveAsync(request);
        }

        /// <summary>
        /// Остановить ручную фокусировку по любой оси.
        /// </summary>
        /// <exception cref="System.Net.WebException" />
        public Task StopAsync()
        {
            var request = new StopRequest
            {
                VideoSourceToken = _videoSourceToken
            };
            return _imagingPort.StopAsync(request);
        }

        /// <summary>
        /// Расфокусировать объектив целевой камеры относительно текущих установок.
        /// </summary>
        /// <param name="velocityPerCent">Значение расфокусировки в процентах.</param>
        /// <exception cref="System.Net.WebException" />
        public Task RelativeMoveAsync(float velocityPerCent)
        {
            // пересчитываем процент фокусировки в диапазоне допустимых значений
            if ((MoveOptions == null) ||
                (MoveOptions.Relative == null) ||
                (MoveOptions.Relative.Distance == null))
            {
                throw new OnvifCameraException("Недостаточно информации по камере для управления фокусом");
            }
            float val = MoveOptions.Relative.Distance.Max * velocityPerCent / 100;

            // формируем параметры фокусировки, скорости и направления
            var focusMove = new FocusMove
                {
                    Relative = new RelativeFocus
                        {
                            Distance = val
                        }
                };

            var request = new MoveRequest
                {
                    Focus = focusMove,
                    VideoSourceToken = _videoSourceToken
                };
            return _imagingPort.MoveAsync(request);
        }

        /// <summary>
        /// Заполнить возможные значения настроек фокусировки видеокамеры.
        /// </summary>
        /// <exception cref="System.Net.WebException" />
        public async Task FillMoveOptionsAsync()
        {
            var request = new GetMoveOptionsRequest
                {
                    VideoSourceToken = _videoSourceToken
                };

            var response = await _imagingPort.GetMoveOptionsAsync(request).ConfigureAwait(false);
            if (response != null)
            {
                MoveOptions = response.MoveOptions;
            }
        }

        /// <summary>
        /// Передать в видеокамеру установленные настройки изображения.
        /// </summary>
        /// <exception cref="System.Net.WebException" />
        public Task SaveCameraSettingsAsync()
        {
            // Settings must be read with FillImagingSettingsAsync before they can be saved.
            if (ImagingSettings == null)
            {
                throw new OnvifCameraException("В камере отстутствуют настройки изображения");
            }
            // The change is not asked to persist, so the camera may drop it after a restart.
            var request = new SetImagingSettingsRequest
                {
                    ForcePersistence = false,
                    ImagingSettings = ImagingSettings,
                    VideoSourceToken = _videoSourceToken
                };
            return _imagingPort.SetImagingSettingsAsync(request);
        }

        public async Task ExecuteAsync(Domination.PTZ.PTZCommand cmd)
        {

            // A zero speed is taken as a release of the focus control: it always sends Stop and
            // never a move, whatever the direction.
            if (cmd.Speed == 0) 
            {
                await StopAsync().ConfigureAwait(false);
                return;
            }

            try
            {
                float v = 0;
                if (v == 0 && MoveOptions != null && MoveOptions.Continuous != null && MoveOptions.Continuous.Speed != null)
                { 
                    // Direction 1 focuses at the camera's maximum continuous speed; any other
                    // direction value uses the minimum, so the sign comes from the camera's own
                    // range rather than from the command.
                    v = cmd.Direction == 1 ?  MoveOptions.Continuous.Speed.Max : MoveOptions.Continuous.Speed.Min;
                }
                // Zero here means the move options were never filled or lack a continuous speed
                // range, or the camera reports zero for the chosen end; no move is sent then and
                // only an event is logged.
                if (v != 0)
                {
                    try
                    {
                        await ContinuousMoveAsync(v).ConfigureAwait(false);
                    }
                    catch (OnvifCameraException) { }
                }
                else 
                {
                    _logSystem.log_добавитьСобытие(new Событие("Недостаточно информации по камере для управления фокусом", ТипСобытияEnum.ОшибкаВСистеме));
                }
            }
            catch (Exception) {
                _logSystem.log_добавитьСобытие(new Событие("Камера не выполнила управление фокусом", ТипСобытияEnum.ОшибкаВСистеме));
            }
            
        }
    }

}
