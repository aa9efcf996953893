/*
 * Pan-tilt and zoom speed settings, both held as integers.
 */
namespace ВидеоКлиент.Imp.Onvif
{
    public interface IPTZVelocitySettings
    {
        int PTZPanTiltVelocity { get; set; }
        int PTZZoomVelocity { get; set; }
    }
}
