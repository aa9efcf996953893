/*
 * Read-only display settings for a panel: captions, aspect handling, true-size drawing and the
 * no-signal banner.
 */
namespace Domination.VideoOutput
{
    public interface IVideoPanelSettings
    {
        ITitlesSettings TitlesSettings { get; }
        KeepFrameRatioMethod KeepFrameRatio { get; }
        bool DrawTrueImageSize { get; }
        bool ShowNoSignalBanner { get; }
    }
}
