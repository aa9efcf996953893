/*
 * Adds surface drawing, caption height and point hit-testing to ITitlesLogic.
 */
namespace Cells {
    public interface ISelfContainedTitlesLogic : ITitlesLogic {
        void Draw(DirectDrawUtils.Surface surface);
        int CaptionSurfaceRect_Height { get; set; }
        object GetTitleObjectAt(Domination.Drawing.LocalScreenCoords point);
    }
}
