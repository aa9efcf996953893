/*
 * Implements ITitlesLogic with empty members, so every call on it returns at once without
 * computing, drawing or freeing anything.
 */
using System.Drawing;

namespace Cells {
    public class TitleLogicStub :  ITitlesLogic{
        public void ПересчитатьКоординатыТитровИВремени() {
        }

        public void Invalidate(bool icons, bool caption, bool time, bool date) {
        }

        public void FreeSurfaces() {
        }

        public void SetCaptionColorKey(Color textColorKey) {
        }

        public void RedrawIconsSurface() {
        }

        public void RedrawCaptionSurface() {
        }

        public void RedrawTimeSurface() {
        }

        public void RedrawDateSurface() {
        }
    }
}
