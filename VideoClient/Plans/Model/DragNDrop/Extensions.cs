using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Plans.Model.DragNDrop
{
    /// <summary>
    /// Window helpers of the drag image: extended window styles and the mouse position on screen.
    /// </summary>
    public static class Extensions
    {
        private const int GWL_EXSTYLE = -20;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>Sets (or clears) the given extended style bits of the window.</summary>
        public static void SetNativeExtendedWindowStyle(this Window window, int style, bool set)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var current = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, set ? current | style : current & ~style);
        }

        public static Point? GetMouseCursorPosition()
        {
            POINT point;
            if (!GetCursorPos(out point))
                return null;
            return new Point(point.X, point.Y);
        }
    }
}
