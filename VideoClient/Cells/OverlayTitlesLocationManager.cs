/*
 * Places overlay titles (the caption, time, date and no-signal mark) inside the cell's DDS frame.
 * Each surface size is scaled by the frame size, the cell's current bounds, the user scale factor
 * and the screen DPI. The caption rectangle is computed first, the time rectangle is based on it,
 * and the date rectangle is based on both; each result is cut to the frame by
 * отсечьВыходящуюЧасть. Icons get an empty rectangle in this mode. A handler added in the
 * constructor reruns the whole layout whenever the cell size changes.
 */
using System;
using System.Drawing;
using Domination.VideoOutput;
using vi.VideoPanel.Titles;

namespace Cells {
    public class OverlayTitlesLocationManager : TitlesLocationManager {

        /// <summary>
        /// Multiplies the user's scale setting in ScaleSize; a UserScaleFactor of 200 makes this
        /// part of the factor exactly 1.
        /// </summary>
        public static float ScaleFactorBase = 0.005f;

        /// <summary>
        /// Exponent applied to the cell's current width and height in ScaleSize, so a larger cell
        /// makes the titles grow less than in proportion to its frame.
        /// </summary>
        public static float SizeDifferenceFactorBase = 0.1f;

        protected Rectangle DDSFrameRect {
            get {
                return cell.DDSFrameRect;
            }
        }

        public OverlayTitlesLocationManager(
            TVideoCell cell,
            TitlesLogicContext context,
            Func<Rectangle> getCaptionSurfaceRect,
            Func<Rectangle> getIconsSurfaceRect
            ) : base(cell, context, getCaptionSurfaceRect, getIconsSurfaceRect) {
            // Any size change reruns the layout, since ScaleSize and every frame-relative offset
            // depend on the current size.
            cell.SizeChanged += (videoCell, size) => ПересчитатьКоординатыТитровИВремени();
        }

        public override Rectangle КоординатыНетВидеоСигнала {
            get {
                var result = new Rectangle();
                // Y starts below the caption by its height plus a 5-unit margin. With the top dock
                // it is moved under the date, or under the time when no date is shown, because
                // those rows stack below the caption.
                result.X = 5 * RatioX;
                result.Y = 5 * RatioY + КоординатыТитров.Height;

                if (TitlesDock == ПоложениеТитровType.Сверху) {
                    if (рассчитаные_выводитьДату) {
                        result.Y = КоординатыДаты.Bottom;
                    }
                    else if (рассчитаные_выводитьВремя) {
                        result.Y = КоординатыВремени.Bottom;
                    }
                }

                // Sized from the context's no-signal surface through the same scaling as the
                // titles.
                result.Size = ScaleSize(Context.NoSignalSurfaceRect.Width, Context.NoSignalSurfaceRect.Height);

                return result;
            }
        }

        protected override Rectangle CalculateIconsCoords(TitlesIcons titlesIcons) {
            // Overlay mode reserves no space for icons, so the caption layout receives an empty
            // icon rectangle.
            return Rectangle.Empty;
        }

        protected override Rectangle рассчитатьКоординатыТитров(Rectangle iconsCoords) {
            // A row takes space only when its computed flag is on and the cell holds a caption
            // object for it.
            bool видВремени = рассчитаные_выводитьВремя && cell.FTimeCaption != null;
            bool видДаты = рассчитаные_выводитьДату && cell.FDateCaption != null;

            var result = new Rectangle();

            result.Size = ScaleSize(CaptionSurfaceRect.Width, CaptionSurfaceRect.Height);

            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.Сверху) {
                // Top and bottom docks keep a 5-unit left margin; the corner docks right-align the
                // caption to the frame.
                result.X = 5 * RatioX;
            }
            else {
                result.X = DDSFrameRect.Right;
                result.X -= result.Width;
                // When frames are fetched on request and the dock is СправаВверху, the caption
                // moves 8 more units left.
                if (cell.ПолучаемКадрыПоЗапросу &&
                    TitlesDock == ПоложениеТитровType.СправаВверху) {
                    result.X -= 8 * RatioX;
                }
                
            }
            
            // Bottom docks stack upward from the frame bottom. The caption is lifted by the scaled
            // time height, or by a 5-unit margin when there is no time, then again by the date
            // height or a margin. Example with RatioY 1, caption height 20, no time, date height
            // 18 and frame bottom 480: 480 − 20 − 5 − 18 = 437.
            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.СправаВниз) {
                result.Y = DDSFrameRect.Bottom - result.Height;

                if (видВремени) {
                    var timeCaptionSurfaceRectSize = ScaleSize(
                                                            Context.MaxTimeCaptionSurfaceRect.Width,
                                                            Context.MaxTimeCaptionSurfaceRect.Height);

                    result.Y -= timeCaptionSurfaceRectSize.Height;
                }
                else {
                    result.Y -= 5 * RatioY;
                }

                if (видДаты) {
                    var dateCaptionSurfaceRectSize = ScaleSize(
                                                            Context.MaxDateCaptionSurfaceRect.Width,
                                                            Context.MaxDateCaptionSurfaceRect.Height);
                    result.Y -= dateCaptionSurfaceRectSize.Height;
                }
                else {
                    result.Y -= 5 * RatioY;
                }
            }
            else {
                result.Y = 5 * RatioY;
            }

            // The inset keeps 5 units clear of both the left and right frame edges.
            return отсечьВыходящуюЧасть(result, DDSFrameRect, 5 * RatioX);
        }

        /// <summary>
        /// The horizontal factor is the frame width divided by the current width raised to 0.1,
        /// times UserScaleFactor × 0.005; the size is then width × factor × DPI / 200. Example:
        /// frame width 1000, current width 1024 (1024^0.1 = 2), user factor 1 gives 500 × 0.005 =
        /// 2.5, so a 100-wide surface at 96 DPI becomes 100 × 2.5 × 96 / 200 = 120. Height follows
        /// the same steps with heights and vertical DPI, and both results are truncated to int.
        /// </summary>
        private Size ScaleSize(float width, float height) {
            float userScaleFactor = Context.TitlesSettings.UserScaleFactor * ScaleFactorBase;
            
            Rectangle cursize = cell.GetCurrentBounds();
            float dynamicScaleFactor = (float)(DDSFrameRect.Width / Math.Pow(cursize.Width, SizeDifferenceFactorBase));
            float dynamicHeightFactor = (float)(DDSFrameRect.Height / Math.Pow(cursize.Height, SizeDifferenceFactorBase));

            dynamicScaleFactor *= userScaleFactor;
            dynamicHeightFactor *= userScaleFactor;
            return new Size(
                (int)(width * dynamicScaleFactor * Context.Dpi.Width / 200),
                (int)(height * dynamicHeightFactor * Context.Dpi.Height / 200)
                );
        }

        protected override Rectangle рассчитатьКоординатыВремени(Rectangle координатыТитров) {
            bool видДаты = рассчитаные_выводитьДату && cell.FDateCaption != null;

            var result = new Rectangle();

            result.Size = ScaleSize(Context.MaxTimeCaptionSurfaceRect.Width, Context.MaxTimeCaptionSurfaceRect.Height);

            // Top and bottom docks align the time with the caption's left edge; corner docks
            // right-align it to the frame.
            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.Сверху) {
                result.X = координатыТитров.Left;
            }
            else {
                result.X = DDSFrameRect.Right - result.Width;
            }

            // In bottom docks the time sits at the frame bottom and is lifted by the date height
            // when the date is shown, leaving the lowest row to the date. In top docks it goes
            // straight under the caption.
            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.СправаВниз) {
                result.Y = DDSFrameRect.Bottom - result.Height;
                result.Height = DDSFrameRect.Bottom - result.Y;

                if (видДаты) {
                    var dateCaptionSurfaceRectSize = ScaleSize(Context.MaxDateCaptionSurfaceRect.Width, Context.MaxDateCaptionSurfaceRect.Height);
                    result.Y -= dateCaptionSurfaceRectSize.Height;
                }
            }
            else {
                result.Y = координатыТитров.Bottom;
            }

            // Clipped with no horizontal inset, unlike the caption.
            return отсечьВыходящуюЧасть(result, DDSFrameRect);
        }

        protected override Rectangle рассчитатьКоординатыДаты(Rectangle координатыТитров, Rectangle координатыВремени) {
            var result = new Rectangle();

            result.Size = ScaleSize(Context.MaxDateCaptionSurfaceRect.Width, Context.MaxDateCaptionSurfaceRect.Height);

            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.Сверху) {
                result.X = координатыТитров.Left;
            }
            else {
                result.X = DDSFrameRect.Right - result.Width;
            }

            // The date takes the lowest row in bottom docks. In top docks it sits under the time
            // rectangle passed in, whether or not the time is shown.
            if (TitlesDock == ПоложениеТитровType.Снизу ||
                TitlesDock == ПоложениеТитровType.СправаВниз) {
                result.Y = DDSFrameRect.Bottom - result.Height;
                result.Height = DDSFrameRect.Bottom - result.Y;
            }
            else {
                result.Y = координатыВремени.Bottom;
            }

            return отсечьВыходящуюЧасть(result, DDSFrameRect);
        }

        /// <summary>
        /// Clips a rectangle to the area, with an optional inset on the left and right only.
        /// Example: rectangle (0,0)-(100,20), area (0,0)-(80,50) and inset 5 give (5,0)-(75,20). A
        /// rectangle wholly outside the area ends up with its right below its left, which gives a
        /// negative width.
        /// </summary>
        protected static Rectangle отсечьВыходящуюЧасть(
            Rectangle вписываемый,
            Rectangle областьВписывания,
            int отступПоГоризонтали = 0
            ) {
            return Rectangle.FromLTRB(
                Math.Max(вписываемый.Left, областьВписывания.Left + отступПоГоризонтали),
                Math.Max(вписываемый.Top, областьВписывания.Top),
                Math.Min(вписываемый.Right, областьВписывания.Right - отступПоГоризонтали),
                Math.Min(вписываемый.Bottom, областьВписывания.Bottom)
                );
        }
    }
}
