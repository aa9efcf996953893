using System;
using System.Net;
using vi;
using ВидеоКлиент.Imp.Onvif;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The ONVIF side of an IP camera: its camera manager (built over the server's ONVIF channel
    /// from the camera's address, ONVIF port and account, or set by the ONVIF search), with the
    /// manager's data restored from and saved to the camera's settings.
    /// </summary>
    public class OnvifCameraDispatcher
    {
        private readonly IPКамера камера;
        private IOnvifManager onvifCameraManager;
        private IOnvifManagerDataCacher cacher;

        public OnvifCameraDispatcher(IPКамера камера)
        {
            this.камера = камера;
        }

        /// <summary>The camera's ONVIF manager; null while the camera is no ONVIF camera.</summary>
        public IOnvifManager OnvifCameraManager
        {
            get
            {
                if (onvifCameraManager == null && (камера.MediaType.IsKindOfOnvif() || камера.Enabled_IPPTZ.IsKindOfOnvif()))
                    OnvifCameraManager = создатьМенеджер();
                return onvifCameraManager;
            }
            set
            {
                onvifCameraManager = value;
                if (value == null)
                {
                    cacher = null;
                    return;
                }
                cacher = OnvifDependencyResolver.Instance.GetOnvifManagerDataCacher(value, камера, камера.Сервер.LogSystem);
                cacher.InitializeOnvifCameraManagerBasedOnSavedData();
            }
        }

        private IOnvifManager создатьМенеджер()
        {
            var resolver = OnvifDependencyResolver.Instance;
            var uri = new UriBuilder("http", камера.IP.ToString(), камера.PortOnvif, "onvif/device_service").Uri;
            var account = new NetworkCredential(камера.УчётнаяЗапись.Имя, камера.УчётнаяЗапись.ПолучитьПароль());
            return resolver.GetOnvifCameraManager(resolver.GetOnvifServerInteractionManager(камера.Сервер), account,
                камера.Сервер.LogSystem, uri, камера.ПорядковыйНомер, new PTZVelocitySettings(камера));
        }

        /// <summary>Saves the manager's data (profiles, capabilities) into the camera's settings.</summary>
        public void SaveOnvifManagerToServer()
        {
            if (cacher != null)
                cacher.SaveOnvifManagerToServer();
        }
    }
}
