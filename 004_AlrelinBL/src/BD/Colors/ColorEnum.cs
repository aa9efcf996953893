namespace Alrelin.BL.BD.Colors
{
    /// <summary>
    /// Values are explicit, 0 to 6, so they can serve as indexes.
    /// </summary>
    public enum ColorEnum
    {
        StandartColor = 0,
        RegCarColor = 1,
        UserAddColor = 2,
        UserAddRegCarColor = 3,
        UncorrectCarColor = 4,
        UnknownCarColor = 5,
        DeletedCarColor = 6,
        /// <summary>
        /// Holds the number of colours; it must stay last and equal the count.
        /// </summary>
        SIZE = 7
    }
}
