namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, so SystemMemory is the zero default.
    /// </summary>
    public enum SurfacesAllocation
    {
        SystemMemory,
        VideoMemory,
        SystemLikeAGP,
        Subtitled,
    }
}
