/*
 * Holds a fixed palette of System.Drawing colors as public fields set in the constructor. Some
 * fields are named for car states (registered, user-added, deleted, incorrect, unknown), and the
 * rest hold the color their name gives; ColorEnum lists the same thirteen names.
 */
using System.Drawing;

namespace Alrelin.SQLSetup.Colors
{
    /// <summary>
    /// класс с цветовой палитрой
    /// </summary>
    class DefColors
    {
        public Color StandartColor;
        public Color UserAddColor;
        public Color UserAddRegCarColor;
        public Color RegCarColor;
        public Color DeletedCarColor;
        public Color UncorrectCarColor;
        public Color UnknownCarColor;
        public Color PaleVioletRed;
        public Color LightGray;
        public Color LightCoral;
        public Color LightBlue;
        public Color LightGreen;
        public Color LightSlateGray;

        public DefColors()
        {
            StandartColor = Color.White;
            UserAddColor = Color.Azure;
            UserAddRegCarColor = Color.PaleTurquoise;
            RegCarColor = Color.PaleGreen;
            DeletedCarColor = Color.PaleGoldenrod;
            UncorrectCarColor = Color.Bisque;            
            UnknownCarColor = Color.MistyRose;
            PaleVioletRed = Color.PaleVioletRed;
            LightGray = Color.LightGray;
            LightCoral = Color.LightCoral;
            LightBlue = Color.LightBlue;
            LightGreen = Color.LightGreen;
            LightSlateGray = Color.LightSlateGray;
        }
    }

    /// <summary>
    /// Names match the DefColors fields one for one, but the order differs: RegCarColor comes
    /// before UserAddColor, and DeletedCarColor follows UnknownCarColor. The numeric values
    /// therefore follow this list, not the field order.
    /// </summary>
    public enum ColorEnum
    {
        StandartColor,
        RegCarColor,
        UserAddColor,
        UserAddRegCarColor,
        UncorrectCarColor,
        UnknownCarColor,
        DeletedCarColor,
        PaleVioletRed,
        LightGray,
        LightCoral,
        LightBlue,
        LightGreen,
        LightSlateGray
    }
}
