/*
 * Per-model PTZ settings read from the descriptions file: speed lists for zoom, pan-tilt and
 * focus, with optional increment intervals.
 */
namespace vi
{
    public class PTZBehaviorSettings
    {
        public bool ContinuesPTZ;
        public int[] ZoomSpeeds;
        public int[] PanTiltSpeeds;
        public int[] FocusSpeeds;
        public int? ZoomIncrementInterval;
        public int? PanTiltIncrementInterval;
        public int? FocusIncrementInterval;
    }
}
