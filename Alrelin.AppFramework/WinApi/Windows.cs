/*
 * Exposes user32's ShowWindow with a CmdShow enum of show-state codes; the call returns true when
 * the window was visible before it.
 */
using System;
using System.Runtime.InteropServices;

namespace Alrelin.AppFramework.WinApi
{
    /// <summary>
    /// Окна Windows (user32)
    /// </summary>
    public static class Windows
    {
        public enum CmdShow
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            /// <summary>
            /// The enum skips 7 and 8, so SW_RESTORE keeps its Win32 value 9.
            /// </summary>
            SW_RESTORE = 9,
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, CmdShow nCmdShow);
    }
}
