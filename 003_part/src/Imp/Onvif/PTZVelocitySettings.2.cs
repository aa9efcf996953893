namespace ВидеоКлиент.Imp.Onvif
{
    public partial class PTZVelocitySettings
    {
        /// <summary>
        /// The speeds kept in the camera's settings "ptz.onvif.pantilt.velocity" and
        /// "ptz.onvif.zoom.velocity" (percent, 50 when not set).
        /// </summary>
        public PTZVelocitySettings(IPКамера камера)
            : this(() => камера.получитьНастройкуInt("ptz.onvif.pantilt.velocity", 50),
                   value => камера.изменитьНастройку("ptz.onvif.pantilt.velocity", value),
                   () => камера.получитьНастройкуInt("ptz.onvif.zoom.velocity", 50),
                   value => камера.изменитьНастройку("ptz.onvif.zoom.velocity", value))
        {
        }
    }
}
