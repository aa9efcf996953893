// Stand-in for DirectShow (the filter graph under DominationFilter's FilterManager): the video compressors
// registered on the machine (CLSID_VideoCompressorCategory) and their property pages. No
// compressor filters are registered here, so the enumeration finds none and exports are written
// uncompressed.
using System;
using System.Collections.Generic;

/// <summary>A DirectShow filter, as the native code passes it (a raw COM pointer).</summary>
public struct IBaseFilter { }

namespace DirectShow {
  public static class VideoCompressorCategory {
    static readonly List<KeyValuePair<string, IntPtr>> registered = new List<KeyValuePair<string, IntPtr>>();

    /// <summary>The registered compressors: friendly name and filter.</summary>
    public static IEnumerable<KeyValuePair<string, IntPtr>> Enumerate() { return registered.ToArray(); }

    /// <summary>Whether the filter has property pages (ISpecifyPropertyPages).</summary>
    public static bool HasPropertyPages(IntPtr filter) { return false; }

    public static void ShowPropertyPages(IntPtr filter, IntPtr owner) { }
  }
}
