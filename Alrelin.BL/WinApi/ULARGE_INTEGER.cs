/*
 * Interop struct laid out sequentially: LowPart, then HighPart, both UInt64.
 */
using System;
using System.Runtime.InteropServices;

namespace Alrelin.BL.WinApi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ULARGE_INTEGER
    {
        public UInt64 LowPart;
        public UInt64 HighPart;
    }
}
