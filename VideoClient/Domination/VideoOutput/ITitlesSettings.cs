/*
 * Read-only caption settings: whether to draw captions, time and date, the text and back colours,
 * and a user scale factor.
 */
using System.Drawing;

namespace Domination.VideoOutput
{
    public interface ITitlesSettings
    {
        bool NeedCaptionsOutput { get; }
        bool NeedTimeCaptionsOutput { get; }
        bool NeedDateCaptionsOutput { get; }
        Color TitleColor { get; }
        Color TitleBackColor { get; }
        float UserScaleFactor { get; }
    }
}
