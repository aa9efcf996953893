using System;

namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// Pan/tilt and zoom speeds of a camera in percent of the ONVIF velocity range; they are read
    /// from and written to the camera's own settings (the constructor taking the camera).
    /// </summary>
    public partial class PTZVelocitySettings : IPTZVelocitySettings
    {
        private readonly Func<int> _getPanTilt;
        private readonly Action<int> _setPanTilt;
        private readonly Func<int> _getZoom;
        private readonly Action<int> _setZoom;

        private PTZVelocitySettings(Func<int> getPanTilt, Action<int> setPanTilt, Func<int> getZoom, Action<int> setZoom)
        {
            _getPanTilt = getPanTilt;
            _setPanTilt = setPanTilt;
            _getZoom = getZoom;
            _setZoom = setZoom;
        }

        public int PTZPanTiltVelocity
        {
            get { return _getPanTilt(); }
            set { _setPanTilt(value); }
        }

        public int PTZZoomVelocity
        {
            get { return _getZoom(); }
            set { _setZoom(value); }
        }
    }
}
