/*
 * Read-only report of a panel's YV12 support, hardware settings and device identity.
 */
namespace Domination.VideoOutput
{
    public interface IVideoPanelDiagnosticInfo
    {
        bool SupportYV12 { get; }
        IVideoPanelHardwareSettings HardwareSettings { get; }
        DeviceIdentifier DeviceIdentifier { get; }
    }
}
