namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Pan/tilt and zoom speeds of a camera in percent of the ONVIF velocity range; they are kept in
    /// the camera's own settings.
    /// </summary>
    public class PTZVelocitySettings : IPTZVelocitySettings
    {
        private readonly IPКамера camera;

        public PTZVelocitySettings(IPКамера camera)
        {
            this.camera = camera;
        }

        public int PTZPanTiltVelocity
        {
            get { return camera.OnvifPTZPanVelocity; }
            set { camera.OnvifPTZPanVelocity = value; }
        }

        public int PTZZoomVelocity
        {
            get { return camera.OnvifPTZZoomVelocity; }
            set { camera.OnvifPTZZoomVelocity = value; }
        }
    }
}
