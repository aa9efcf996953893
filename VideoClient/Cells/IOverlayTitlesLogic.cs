/*
 * Adds overlay drawing calls to ITitlesLogic; only the no-signal call returns a result.
 */
namespace Cells {
    public interface IOverlayTitlesLogic : ITitlesLogic {
        bool Draw_NoSignal();
        void Draw_Rec();
        void Draw_FrameOnDemand();
        void Draw_Titles_Time_Date();
    }
}
