/*
 * Lays titles out in one row along the top of the cell's bounds, after TVideoPanel.deflateRect
 * with 2. Icons go at the left, the caption after them, then the time and date toward the right
 * end. Each step starts where the previous rectangle ends and caps its width by the surface size
 * or by a width measured into the context. No no-signal area is placed in this mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Domination.VideoOutput;
using vi.VideoPanel.Titles;

namespace Cells {
    public class SelfContainedTitlesLocationManager : TitlesLocationManager {
        public SelfContainedTitlesLocationManager(
            TVideoCell cell,
            TitlesLogicContext context,
            Func<Rectangle> getCaptionSurfaceRect,
            Func<Rectangle> getIconsSurfaceRect
            ) : base(cell, context, getCaptionSurfaceRect, getIconsSurfaceRect) {
        }

        public override Rectangle КоординатыНетВидеоСигнала {
            get {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Icons take the row's top-left corner, as wide as the icons surface but no wider than the
        /// area.
        /// </summary>
        protected override Rectangle CalculateIconsCoords(TitlesIcons titlesIcons) {
            Rectangle titlesArea = TVideoPanel.deflateRect(cell.GetCurrentBounds(), 2);
            int semiWidth = titlesArea.Width;
            return new Rectangle(
                titlesArea.X,
                titlesArea.Y,
                Math.Min(semiWidth, IconsSurfaceRect.Width),
                IconsSurfaceRect.Height
                );
        }

        protected override Rectangle рассчитатьКоординатыТитров(Rectangle iconsCoords) {
            Rectangle titlesArea = TVideoPanel.deflateRect(cell.GetCurrentBounds(), 2);
            int xStart = Math.Max(titlesArea.X, iconsCoords.Right);
            // The caption width starts from the area width minus the icons width. A time slot is
            // held back only when it fits in a third of the area. Example with a time width of 80:
            // an area of 300 gives 100 ≥ 80, so 80 is subtracted; an area of 200 gives 66 < 80, so
            // nothing is subtracted.
            int semiWidth = titlesArea.Width - iconsCoords.Width;

            if (Context.TitlesSettings.NeedTimeCaptionsOutput) {
                int weightToSub = titlesArea.Width / 3;
                if (weightToSub < Context.TimeCaptionWeigthForYUV) {
                    weightToSub = 0;
                }
                else {
                    weightToSub = Context.TimeCaptionWeigthForYUV;
                }
                semiWidth -= weightToSub;
            }

            return new Rectangle(
                xStart,
                titlesArea.Y,
                Math.Min(semiWidth, CaptionSurfaceRect.Width),
                CaptionSurfaceRect.Height
                );
        }

        protected override Rectangle рассчитатьКоординатыВремени(Rectangle координатыТитров) {
            Rectangle titlesArea = TVideoPanel.deflateRect(cell.GetCurrentBounds(), 2);
            int xStart = Math.Max(titlesArea.X, координатыТитров.Right);
            // The time is pushed toward the right end, leaving room for the date width when date
            // output is on. Math.Max keeps it from starting left of the caption's right edge.
            int right = titlesArea.Right - Context.TimeCaptionWeigthForYUV;

            if (Context.TitlesSettings.NeedDateCaptionsOutput) {
                right -= Context.DateCaptionWeigthForYUV;
            }

            int start = Math.Max(xStart, right);

            return new Rectangle(
                start,
                координатыТитров.Y,
                Math.Min(titlesArea.Right - start, Context.TimeCaptionWeigthForYUV),
                координатыТитров.Height
                );
        }

        protected override Rectangle рассчитатьКоординатыДаты(Rectangle координатыТитров, Rectangle координатыВремени) {
            Rectangle titlesArea = TVideoPanel.deflateRect(cell.GetCurrentBounds(), 2);
            // The date follows directly after the time rectangle, sharing its row and height.
            int xStart = Math.Max(titlesArea.X, координатыВремени.Right);
            return new Rectangle(
                xStart,
                координатыВремени.Y,
                Math.Min(titlesArea.Right - xStart, Context.DateCaptionWeigthForYUV),
                координатыВремени.Height
                );
        }
    }
}
