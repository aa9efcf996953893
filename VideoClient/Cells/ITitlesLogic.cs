/*
 * Base contract for title rendering; Invalidate's four flags all default to true, so a bare call
 * marks icons, caption, time and date together.
 */
namespace Cells {
    using System.Drawing;

    public interface ITitlesLogic {
        void ПересчитатьКоординатыТитровИВремени();
        void Invalidate(bool icons = true, bool caption = true,
                        bool time = true, bool date = true);

        void FreeSurfaces();
        void SetCaptionColorKey(Color textColorKey);
        void RedrawIconsSurface();
        void RedrawCaptionSurface();
        void RedrawTimeSurface();
        void RedrawDateSurface();
    }
}
