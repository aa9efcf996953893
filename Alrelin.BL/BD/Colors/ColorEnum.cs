namespace Alrelin.BL.BD.Colors
{
    /// <summary>
    /// Values are explicit, 0 to 12 (the rows of the color table SQLSetup creates), so they can serve as indexes.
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
        PaleVioletRed = 7,
        LightGray = 8,
        LightCoral = 9,
        LightBlue = 10,
        LightGreen = 11,
        LightSlateGray = 12,
        /// <summary>
        /// Holds the number of colours; it must stay last and equal the count.
        /// </summary>
        SIZE = 13
    }
}
