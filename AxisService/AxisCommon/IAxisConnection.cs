using System;

namespace AxisCommon
{
    /// <summary>
    /// A connection to an Axis camera's PTZ over HTTP: moves, presets, camera info and the control
    /// queue, each as a Begin/End pair.
    /// </summary>
    public interface IAxisConnection
    {
        string Host { get; }

        IAsyncResult BeginPanTilt(int direction, int speed, AsyncCallback callback, object state);
        IAsyncResult BeginZoom(int direction, int speed, AsyncCallback callback, object state);
        IAsyncResult BeginFocus(int direction, int speed, AsyncCallback callback, object state);
        IAsyncResult BeginGotoPreset(int presetNo, AsyncCallback callback, object state);
        IAsyncResult BeginSetPreset(int presetNo, AsyncCallback callback, object state);
        void EndNoResultOperation(IAsyncResult asyncResult);

        IAsyncResult BeginGetInfo(AsyncCallback callback, object state);
        AxisCameraInfo EndGetInfo(IAsyncResult asyncResult);

        IAsyncResult BeginRequestPTZ(AsyncCallback callback, object state);
        PTZQueryResult EndRequestPTZ(IAsyncResult asyncResult);
        void ReleasePTZ();
    }
}
