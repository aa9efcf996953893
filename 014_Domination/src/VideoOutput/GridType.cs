namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, 0 to 5. Reordering changes any stored number.
    /// </summary>
    public enum GridType
    {
        RowsByColumns,
        Grid_15,
        Grid_17,
        Grid_34,
        Grid_28,
        Grid_1C,
    }
}
