/*
 * Sequential layout matching a native RECT, which stores edges rather than sizes; the Rectangle
 * constructor converts, so (10, 20, 30, 40) becomes left 10, top 20, right 40, bottom 60.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectDrawInterfaces
{
    [StructLayout(LayoutKind.Sequential)]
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

        public RECT(Rectangle rect)
            : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
        {
        }
    }
}
