using System.Collections.Generic;

namespace AxisCommon
{
    /// <summary>
    /// What a camera's PTZ reports of itself: which commands it allows, its presets in the camera's
    /// order with their hold times from its preset sequence, and the sequence's order mode.
    /// </summary>
    public class AxisCameraInfo
    {
        public bool AllowGoToPreset { get; set; }
        public bool AllowPresetInfo { get; set; }

        /// <summary>
        /// The camera has no readable preset sequence, so it tours on its own guard tour.
        /// </summary>
        public bool NoPresetsSequence { get; set; }

        /// <summary>
        /// The sequence visits its presets in random order.
        /// </summary>
        public bool RandomPresets { get; set; }

        public IList<AxisCameraPreset> Presets { get; set; } = new List<AxisCameraPreset>();
    }
}
