namespace ВидеоКлиент.Imp.Onvif
{
    public partial class PTZVelocitySettings
    {
        /// <summary>
        /// The speeds kept in the camera's settings "OnvifPTZPanVelocity" and
        /// "OnvifPTZZoomVelocity" (percent, 50 when not set).
        /// </summary>
        public PTZVelocitySettings(IPКамера камера)
            : this(() => камера.получитьНастройкуInt("OnvifPTZPanVelocity", 50),
                   value => камера.изменитьНастройку("OnvifPTZPanVelocity", value),
                   () => камера.получитьНастройкуInt("OnvifPTZZoomVelocity", 50),
                   value => камера.изменитьНастройку("OnvifPTZZoomVelocity", value))
        {
        }
    }
}
