using System;
using System.Net;
using System.Threading;
using System.Windows;
using Domination.PTZ;
using vi;

namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Factory for the ONVIF parts; each manager it returns is built for one server, camera or
    /// dialog.
    /// </summary>
    public interface IOnvifDependencyResolver
    {
        /// <summary>
        /// Returns the interaction manager bound to the given server; requests made through it go
        /// to that server.
        /// </summary>
        IOnvifServerInteractionManager GetOnvifServerInteractionManager(Сервер server);

        /// <summary>
        /// Встроенный механизм обнаружения устройств по протоколу Onvif
        /// </summary>
        /// <param name="interactionManager">Данные о подключении</param>
        /// <param name="awaitingTime">Ожидание ответа</param>
        /// <param name="cancellationToken">Токен отмены</param>
        /// <param name="onNextResponse">Действие на обнаружение устройства </param>
        IDiscoverySession StartDiscovery(IOnvifServerInteractionManager interactionManager, TimeSpan awaitingTime, CancellationToken cancellationToken, Action<string, Uri> onNextResponse);

        /// <summary>
        /// Конфигуратор встроенных Onvif моелей
        /// </summary>
        UIElement GetOnvifPTZEnableEditor(
            bool ptzEnabled,
            IOnvifManager onvifCameraManager,
            Action<bool> onPTZEnabledChange,
            Action onOnvifSettingsLoaded,
            IPTZVelocitySettings ptzVelocitySettings);

        /// <summary>
        /// Builds the manager for one camera; порядковыйНомер identifies the camera in requests
        /// made through the interaction manager.
        /// </summary>
        IOnvifManager GetOnvifCameraManager(IOnvifServerInteractionManager serverInteractionManager, NetworkCredential account, ILogSystem logSystem, Uri uri, int порядковыйНомер, PTZVelocitySettings ptzVelocitySettings);

        /// <summary>
        /// Links a camera manager with the command transmitter so its settings can be restored from
        /// and saved to the server.
        /// </summary>
        IOnvifManagerDataCacher GetOnvifManagerDataCacher(
            IOnvifManager onvifCameraManager,
            ПередатчикКомманды transmitter,
            ILogSystem logSystem);

        /// <summary>
        /// ipКамераМожемНастраивать controls whether presets may be edited; onPresetsChanged is
        /// called after a change.
        /// </summary>
        Window GetOnvifPresetsDialog(IOnvifPTZManager onvifPTZManager, bool ipКамераМожемНастраивать, Action onPresetsChanged);

        /// <summary>
        /// Конфигурация настроек изображения камеры
        /// </summary>
        /// <param name="onvifCameraManager">Механизм Onvif</param>
        /// <param name="camera">Камера</param>
        ViewWrapper GetOnvifCameraSettingsEditorView(IOnvifManager onvifCameraManager, IPКамера camera, System.ComponentModel.ISynchronizeInvoke synchronizeInvoke);
    }
}
