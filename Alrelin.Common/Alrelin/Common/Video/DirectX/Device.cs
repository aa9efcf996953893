/*
 * Creates a DirectDraw 7 object for one display adapter at normal windowed cooperation, reports
 * whether the adapter lacks usable video memory, and exposes the COM interface internally so
 * Clipper and the surface wrapper can create their objects from it. Dispose releases that COM
 * object and clears the field. Static helpers pack and unpack four-character codes, and an adapter
 * enumeration entry point is imported from ddraw.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alrelin.Common.Video.DirectX
{
    /// <summary>
    /// The device object represents the display device.  It also acts as the primary
    /// interface for creating DirectX objects.
    /// </summary>
    public class Device : IDisposable
    {
        private DirectDrawInterfaces.IDirectDraw7 directDraw;

        [Flags]
        public enum DirectDrawEnumerateFlags : uint
        {
            ATTACHEDSECONDARYDEVICES = 0x00000001,
            DETACHEDSECONDARYDEVICES = 0x00000002,
            NONDISPLAYDEVICES = 0x00000004,
        }
        public delegate bool DDENUMCALLBACKEX(ref System.Guid guid, string driverDescription, string driverName,
                                              IntPtr context, IntPtr hMonitor);

        [DllImport("ddraw.dll", EntryPoint = "DirectDrawEnumerateEx")]
        public static extern uint DirectDrawEnumerateEx(DDENUMCALLBACKEX lpCallback, IntPtr lpContext,
                                                        DirectDrawEnumerateFlags dwFlags);

        public static readonly int YV12 = MakeFourCC('Y', 'V', '1', '2');

        internal DirectDrawInterfaces.IDirectDraw7 internalDevice { get { return directDraw; } }

        /// <summary>
        /// An empty or null guid selects the default display adapter; useEmulation tells that the
        /// adapter has no video memory, so DirectDraw works in software.
        /// </summary>
        public Device(string guid, IntPtr parentWindowHandle, out bool useEmulation)
        {
            directDraw = (DirectDrawInterfaces.IDirectDraw7)new DirectDrawInterfaces.DirectDraw7();
            Guid directDrawGuid = string.IsNullOrEmpty(guid) ? Guid.Empty : new Guid(guid);
            // A failing HRESULT from either call becomes an exception, so the constructor never
            // returns a device that skipped initialization or cooperative-level setup.
            Marshal.ThrowExceptionForHR((int)directDraw.Initialize(ref directDrawGuid));
            Marshal.ThrowExceptionForHR((int)directDraw.SetCooperativeLevel(parentWindowHandle, DirectDrawInterfaces.CooperativeLevel.NORMAL));

            DirectDrawInterfaces.DDSCAPS2 caps = new DirectDrawInterfaces.DDSCAPS2();
            caps.dwCaps = DirectDrawInterfaces.DirectDrawSurfaceCapsFlags.VIDEOMEMORY;
            uint total, free;
            // A failed memory query is treated the same as zero total video memory, so both cases
            // set emulation.
            useEmulation = directDraw.GetAvailableVidMem(ref caps, out total, out free) != 0 || total == 0;
        }

        public void Dispose()
        {
            // Free managed objects.
            if (directDraw != null)
            {
                Marshal.ReleaseComObject(directDraw);
                directDraw = null;
            }
        }

        internal static int MakeFourCC(char ch0, char ch1, char ch2, char ch3)
        {
            byte[] codes = Encoding.ASCII.GetBytes(new[] { ch0, ch1, ch2, ch3 });
            // The first character goes into the lowest byte: 'Y','V','1','2' gives bytes 0x59,
            // 0x56, 0x31, 0x32 from least to most significant.
            return codes[0] <<  0 | codes[1] << 8 |
                   codes[2] << 16 | codes[3] << 24;
        }

        internal static string getFourCC(int fourCCCode)
        {
            // Reverses MakeFourCC by turning the int's bytes back into ASCII characters in machine
            // byte order, which matches MakeFourCC's layout on little-endian systems.
            return Encoding.ASCII.GetString(BitConverter.GetBytes(fourCCCode));
        }
    }
}
