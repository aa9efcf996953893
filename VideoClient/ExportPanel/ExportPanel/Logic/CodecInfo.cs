/*
 * Pairs a codec's display name with its COM interface pointer; ToString supplies the name for list
 * display, and ReleaseCodec calls Marshal.Release once and then zeroes the field, which in this
 * struct affects only the copy it is called on.
 */
using System;
using System.Runtime.InteropServices;
using Domination.VideoOutput;
using MyMenu;
using NLog;
using DominationFilter;

namespace ExportPanel.ExportPanel.Logic
{
    public struct CodecInfo
    {
        public string name;
        public IntPtr codec;

        public CodecInfo(string name, IntPtr codec)
        {
            this.name = name;
            this.codec = codec;
        }

        public override string ToString()
        {
            return name;
        }

        public void ReleaseCodec()
        {
            if (codec != IntPtr.Zero)
            {
                Marshal.Release(codec);
                codec = IntPtr.Zero;
            }
        }
    }
}
