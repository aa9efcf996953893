/*
 * An immutable result of a surface lock. Data points at the first row, and each row starts Pitch
 * bytes after the previous one; Pitch can be larger than the visible row.
 */
using System;

namespace Alrelin.Common.Video.DirectX
{
	public struct LockedData
        {
            public readonly System.IntPtr Data;
            public readonly int Pitch;
            public readonly int Width;
            public readonly int Height;
            public LockedData(System.IntPtr data, int pitch, int width, int height)
            {
                Data = data;
                Pitch = pitch;
                Width = width;
                Height = height;
            }
        }
}
