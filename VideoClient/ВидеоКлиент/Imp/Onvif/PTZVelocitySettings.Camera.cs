/*
 * Ties both speeds to the camera's OnvifPTZ properties, so each read or write goes straight to the
 * camera.
 */
namespace ВидеоКлиент.Imp.Onvif
{
    public partial class PTZVelocitySettings
    {
        public PTZVelocitySettings(IPКамера camera)
            : this(() => camera.OnvifPTZPanVelocity, value => camera.OnvifPTZPanVelocity = value,
                   () => camera.OnvifPTZZoomVelocity, value => camera.OnvifPTZZoomVelocity = value)
        {
        }
    }
}
