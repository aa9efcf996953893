/*
 * Declares a grid-type enumeration and a video panel contract that creates, destroys and times a
 * virtual surface, and raises an event with a raw data pointer and row pitch when that surface is
 * invalidated.
 */
using System.Drawing;

namespace Cells
{
    public enum EGridType
    {
        gtGrid = 0,
        gt15 = 1,
        gt17 = 2,
        gt34 = 3,
        gt28 = 4,
        gt1C = 5
    }

    public delegate void VirtualSurfaceInvalidatedHandler(System.IntPtr data, int pitch);

    public interface IVideoPanel
    {
        void ResetVirtualSurfaceTime();

        void createVirtualSurface(bool forServer, Size resolutionForServer);
        void destroyVirtualSurface();
        ulong VirtualSurfaceTime { get;}
        event VirtualSurfaceInvalidatedHandler VirtualSurfaceInvalidated;
    }
}
