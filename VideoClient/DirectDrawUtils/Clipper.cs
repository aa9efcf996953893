/*
 * Wraps a DirectDraw clipper created on a Device; Surface attaches it through internalClipper, and
 * Dispose releases it once and then nulls it so later calls do nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectDrawUtils
{
	public class Clipper:IDisposable
	{
		DirectDrawInterfaces.IDirectDrawClipper clipper;

		internal DirectDrawInterfaces.IDirectDrawClipper internalClipper
		{
			get
			{
				return clipper;
			}
		}

		public Clipper(Device device)
		{
			clipper = null;
			Marshal.ThrowExceptionForHR((int)device.internalDevice.CreateClipper(0, ref clipper, IntPtr.Zero));
		}

		public IntPtr WindowHandle
		{
			set
			{
				// Ignored after Dispose.
				if (clipper != null)
				{
					clipper.SetHWnd(0, value);
				}
			}
		}

		public void Dispose()
		{
			if (clipper != null)
			{
				if (Marshal.IsComObject(clipper))
					Marshal.ReleaseComObject(clipper);
				clipper = null;
			}
		}
	}
}
