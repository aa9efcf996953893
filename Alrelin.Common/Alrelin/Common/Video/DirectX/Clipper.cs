/*
 * Wraps a DirectDraw clipper made from a Device's COM interface; setting WindowHandle binds it to
 * a window so a surface that uses it draws only inside that window, and Dispose releases the COM
 * object once, clearing the field so a second call does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Alrelin.Common.Video.DirectX
{
    public class Clipper : IDisposable
    {
        private DirectDrawInterfaces.IDirectDrawClipper clipper;

        internal DirectDrawInterfaces.IDirectDrawClipper internalClipper
        {
            get
            {
                return clipper;
            }
        }

        public Clipper(Device device)
        {
            clipper = null; device.internalDevice.CreateClipper(0, ref clipper, IntPtr.Zero);
        }

        public IntPtr WindowHandle
        {
            set
            {
                clipper.SetHWnd(0, value);
            }
        }

        public void Dispose()
        {
            // Free managed objects.
            if (clipper != null)
            {
                Marshal.ReleaseComObject(clipper);
                clipper = null;
            }
        }
    }
}
