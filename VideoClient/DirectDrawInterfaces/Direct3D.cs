/*
 * Declares a RECT with the Win32 four-int layout, used by the DirectDraw wrappers for blit
 * rectangles. Also provides a small Direct3D 9 helper that creates the d3d9 root object and reads
 * the largest texture size reported for adapter 0's hardware device.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectDrawInterfaces
{
	[ StructLayout( LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode )]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Converts edges, not sizes: Right and Bottom are X+Width and Y+Height, so a 10x5
        /// Rectangle at (2,3) becomes left 2, top 3, right 12, bottom 8.
        /// </summary>
        public RECT(Rectangle rect)
            : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
        {
        }
	}

	public class Direct3D
	{
		public const uint D3DADAPTER_DEFAULT = 0;
		private const uint D3D_SDK_VERSION = 31;

		[ DllImport( "d3d9.dll", CallingConvention = CallingConvention.StdCall ) ]
		[ return: MarshalAs( UnmanagedType.Interface ) ]
		private static extern IDirect3D9 Direct3DCreate9( uint sdkVersion );

		public static IDirect3D9 Create()
		{
			return Direct3DCreate9( D3D_SDK_VERSION );
		}

        public static Size GetMaxTextureSize()
        {
            IDirect3D9 direct3d = Create();

            D3DCAPS9 deviceCaps = new D3DCAPS9();
            Marshal.ThrowExceptionForHR(direct3d.GetDeviceCaps(0, D3DDEVTYPE.D3DDEVTYPE_HAL, ref deviceCaps));

            return new Size((int)deviceCaps.MaxTextureWidth, (int)deviceCaps.MaxTextureHeight);
        }
	}
}
