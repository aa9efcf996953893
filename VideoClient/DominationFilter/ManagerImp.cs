using System;
using System.Runtime.InteropServices;
using DominationFilter;

/// <summary>
/// The native writer object behind FilterManager. Its first int is the last status code (read by
/// FilterManager.HResult); the AVI file it writes is held through a GCHandle.
/// </summary>
public struct ManagerImp
{
    public int hr;
    public IntPtr writer;
}

/// <summary>The native bodies FilterManager calls (allocation and the writer's methods).</summary>
internal static unsafe partial class Module1
{
    const int NO_IMPLEMENTATION_OBJECT = -1, NO_ERROR_ = 0, NO_DATA_ = 2, SET_FILE_NAME_ERROR = 7;

    internal static void* @new (uint size)
    {
        return Marshal.AllocHGlobal ((int)Math.Max (size, (uint)sizeof (ManagerImp))).ToPointer ();
    }

    internal static void delete (void* p)
    {
        Marshal.FreeHGlobal ((IntPtr)p);
    }

    internal static ManagerImp* ManagerImpConstruct (ManagerImp* imp)
    {
        imp->hr = 0;
        imp->writer = IntPtr.Zero;
        return imp;
    }

    static AviWriter Writer (ManagerImp* imp)
    {
        return imp->writer == IntPtr.Zero ? null : (AviWriter)GCHandle.FromIntPtr (imp->writer).Target;
    }

    /// <summary>pushImage: one 32-bit frame, top row first, rows pitch bytes apart.</summary>
    internal static int ManagerImpPushImage (ManagerImp* imp, void* data, int pitch, uint time)
    {
        AviWriter w = Writer (imp);
        if (w == null) return NO_IMPLEMENTATION_OBJECT;
        if (data == null) return NO_DATA_;
        w.WriteFrame ((IntPtr)data, pitch);
        return NO_ERROR_;
    }

    /// <summary>pushWave: 16-bit PCM samples of the sound track.</summary>
    internal static int ManagerImpPushWave (ManagerImp* imp, void* data, int size, uint time)
    {
        AviWriter w = Writer (imp);
        if (w == null) return NO_IMPLEMENTATION_OBJECT;
        if (data == null || size <= 0) return NO_DATA_;
        w.WriteWave ((IntPtr)data, size);
        return NO_ERROR_;
    }

    /// <summary>start: opens the AVI file. Without a compressor filter the frames are kept uncompressed.</summary>
    internal static int ManagerImpStart (ManagerImp* imp, char* file, IBaseFilter* codec, int width, int height)
    {
        ManagerImpStop (imp);
        try {
            imp->writer = GCHandle.ToIntPtr (GCHandle.Alloc (new AviWriter (new string (file), width, height)));
            imp->hr = 0;
            return NO_ERROR_;
        } catch (Exception e) {
            imp->hr = Marshal.GetHRForException (e);
            return SET_FILE_NAME_ERROR;
        }
    }

    /// <summary>startMKV: this writer has no Matroska muxer (ЗаписьMKV hands MKV export to mkvmerge).</summary>
    internal static int ManagerImpStartMKV (ManagerImp* imp, char* file)
    {
        return NO_IMPLEMENTATION_OBJECT;
    }

    /// <summary>stop: writes the index and the final counts, closes the file.</summary>
    internal static void ManagerImpStop (ManagerImp* imp)
    {
        AviWriter w = Writer (imp);
        if (w != null) {
            w.Close ();
            GCHandle.FromIntPtr (imp->writer).Free ();
            imp->writer = IntPtr.Zero;
        }
    }
}
