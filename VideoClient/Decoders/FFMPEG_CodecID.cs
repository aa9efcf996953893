namespace Decoders
{
    /// <summary>
    /// Codec ids handed to the ffmpeg wrapper (Domination.VideoDecoder): the values of ffmpeg's
    /// AVCodecID (libavcodec 59), under the names its callers use.
    /// </summary>
    public enum FFMPEG_CodecID
    {
        AV_CODEC_ID_MJPEG = 7,
        AV_CODEC_ID_H264 = 27,
        AV_CODEC_ID_HEVC = 173,
        Mjpeg = AV_CODEC_ID_MJPEG,
        H264 = AV_CODEC_ID_H264,
        H265 = AV_CODEC_ID_HEVC,
    }
}
