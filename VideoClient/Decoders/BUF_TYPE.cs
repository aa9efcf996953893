namespace Decoders
{
    /// <summary>
    /// Buffers of a stream player port, for PlayM4_ResetBuffer.
    /// </summary>
    public enum BUF_TYPE
    {
        BUF_VIDEO_SRC = 1,
        BUF_AUDIO_SRC = 2,
        BUF_VIDEO_RENDER = 3,
        BUF_AUDIO_RENDER = 4,
    }
}
