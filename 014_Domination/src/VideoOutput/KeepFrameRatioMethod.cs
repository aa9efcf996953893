using System.ComponentModel;

namespace Domination.VideoOutput
{
    /// <summary>
    /// Description attributes carry the display text. Stretch is the zero default.
    /// </summary>
    public enum KeepFrameRatioMethod
    {
        [Description("Растягивать")] Stretch,
        [Description("Обрезать")] CutOff,
        [Description("Дополнять")] Padding
    }
}
