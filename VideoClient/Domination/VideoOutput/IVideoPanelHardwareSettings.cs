/*
 * Read-only hardware choices for a panel: where surfaces are allocated, the largest texture size,
 * and the system-memory and safe-drawing switches.
 */
using System.Drawing;

namespace Domination.VideoOutput
{
    public interface IVideoPanelHardwareSettings
    {
        SurfacesAllocation SurfacesAllocation { get; }
        Size MaxTextureSize { get; }
        bool UseSystemMemory { get; }
        bool UseSafeDrawRectangle { get; }
        bool UseSafeYUVConvertion { get; }
    }
}
