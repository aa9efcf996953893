using System;
using DirectShow;

namespace DominationFilter {
    public unsafe partial class FilterManager {
        /// <summary>
        /// Calls callback(name, codec) for each video compressor of the machine; the callback is any
        /// delegate of that form (the callers pass their own delegate type).
        /// </summary>
        public static void EnumFilters (Delegate callback)
        {
            foreach (var filter in VideoCompressorCategory.Enumerate ()) {
                callback.DynamicInvoke (filter.Key, filter.Value);
            }
        }

        public static bool filterConfigAvailable (IntPtr codec)
        {
            return codec != IntPtr.Zero && VideoCompressorCategory.HasPropertyPages (codec);
        }

        public static void ShowFilterConfigDialog (IntPtr codec, IntPtr hwnd)
        {
            if (codec != IntPtr.Zero) {
                VideoCompressorCategory.ShowPropertyPages (codec, hwnd);
            }
        }
    }
}
