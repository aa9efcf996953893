/*
 * A settable bag of one panel's diagnostic values: YV12 support, hardware settings and device
 * identifier.
 */
using Domination.VideoOutput;

namespace Cells
{
    public class VideoPanelDiagnosticInfo : IVideoPanelDiagnosticInfo
    {
		public bool SupportYV12 { get; set; }
		public IVideoPanelHardwareSettings HardwareSettings { get; set; }
		public DeviceIdentifier DeviceIdentifier { get; set; }
    }
}
