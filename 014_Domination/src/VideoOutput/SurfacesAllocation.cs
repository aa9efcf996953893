namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, so SystemRGB is the zero default.
    /// </summary>
    public enum SurfacesAllocation
    {
        SystemRGB,
        VideoRGB,
        VideoYV12,
    }
}
