using System;

namespace Alrelin.AppFramework.WinApi
{
    /// <summary>Packing of window message parameters.</summary>
    public static class WndProcHelper
    {
        /// <summary>The LPARAM of a mouse message: x in the low word, y in the high word.</summary>
        public static IntPtr MakeLParam(int low, int high)
        {
            return (IntPtr)((high << 16) | (low & 0xFFFF));
        }
    }
}
