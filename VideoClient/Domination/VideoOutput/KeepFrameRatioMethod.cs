using System.ComponentModel;

namespace Domination.VideoOutput
{
    /// <summary>
    /// Description attributes carry the display text. FitToControl is the zero default.
    /// </summary>
    public enum KeepFrameRatioMethod
    {
        [Description("Растягивать")] FitToControl,
        [Description("Обрезать")] Cut,
        [Description("Дополнять")] Insert
    }
}
