using System;

namespace Codecs
{
    /// <summary>
    /// A JPEG compressor with a settable quality, which CompressionManager releases on Dispose.
    /// </summary>
    public interface IJLCompressor : IDisposable
    {
        int Quality { get; set; }
    }
}
