namespace Domination.VideoOutput
{
    /// <summary>
    /// Values follow member order, 0 to 5. Reordering changes any stored number. The later
    /// members are the other names the callers give the same layouts: a grid of rows by columns,
    /// or one large cell with 5, 7, 6, 9 or 12 small ones.
    /// </summary>
    public enum GridType
    {
        RowsByColumns,
        Grid_15,
        Grid_17,
        Grid_34,
        Grid_28,
        Grid_1C,
        gtGrid = RowsByColumns,
        Gird = RowsByColumns,
        Simple = RowsByColumns,
        Rectangular = RowsByColumns,
        Single = RowsByColumns,
        _1X1 = RowsByColumns,
        filled = RowsByColumns,
        Стандартный = RowsByColumns,
        gt15 = Grid_15,
        OnePlus5 = Grid_15,
        Pip1 = Grid_15,
        gt17 = Grid_17,
        OnePlus7 = Grid_17,
        Pip2 = Grid_17,
        gt34 = Grid_34,
        OnePlus6 = Grid_34,
        Plus7 = Grid_34,
        gt28 = Grid_28,
        OnePlus9 = Grid_28,
        Plus10 = Grid_28,
        gt1C = Grid_1C,
        OnePlus12 = Grid_1C,
        Plus13 = Grid_1C,
    }
}
