/*
 * Draws one video cell's titles onto four DirectDraw surfaces (icons, caption, time and date) and
 * keeps flags for what must be redrawn and what must be invalidated. Placement is left to a
 * TitlesLocationManager that the subclass supplies through new_TitlesLocationManager in the
 * constructor. Each prepare method creates its surface when it is null, restores it when lost, and
 * draws only when its Redraw flag is set. The icon and caption methods then call back to recompute
 * positions, because their measured sizes change the layout. Free methods dispose a surface and
 * mark affected parts for invalidation, so the next prepare call builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DirectDrawUtils;
using Domination.Drawing;
using Domination.VideoOutput;
using vi.VideoPanel.Titles;

namespace Cells {

    public abstract class TitlesLogicBase : ITitlesLogic {

        protected TVideoCell cell;

        protected TitlesLogicContext context;

        protected TitlesLocationManager TitlesLocationManager;

        protected string FCaption;

        protected string FTimeCaption;

        protected string FDateCaption;

        /// <summary>
        /// Set on creation, after a lost surface is restored, and through the ITitlesLogic Redraw
        /// methods; cleared once the matching prepare method has drawn.
        /// </summary>
        protected bool RedrawIconsSurface;

        protected bool RedrawCaptionSurface;

        protected bool RedrawTimeSurface;

        protected bool RedrawDateSurface;

        /// <summary>
        /// These flags only accumulate, through Invalidate and the Free and prepare methods;
        /// nothing in this class clears them.
        /// </summary>
        protected bool IconsNeedInvalidate;

        protected bool CaptionNeedInvalidate;

        protected bool TimeCaptionNeedInvalidate;

        protected bool DateCaptionNeedInvalidate;

        protected Surface IconsSurface;

        protected Surface CaptionSurface;

        protected Surface TimeCaptionSurface;

        protected Surface DateCaptionSurface;

        /// <summary>
        /// Set to the measured size of the icon row on each icon redraw, capped at the maximum
        /// caption size.
        /// </summary>
        protected Rectangle IconsSurfaceRect = Rectangle.Empty;

        protected Rectangle CaptionSurfaceRect = Rectangle.Empty;
        protected Rectangle DateCaptionSurfaceRect = Rectangle.Empty;

        /// <summary>
        /// Pairs of a hit rectangle in icons-surface coordinates and the object attached to that
        /// icon; rebuilt on each icon redraw.
        /// </summary>
        private readonly List<Tuple<Rectangle, object>> titleObjectState = new List<Tuple<Rectangle, object>>();
        protected TitlesLogicBase(TVideoCell cell, TitlesLogicContext context) {
            this.cell = cell;
            this.context = context;
            // new_TitlesLocationManager runs here, before any derived constructor body, so an
            // override can only rely on state set up to this point.
            TitlesLocationManager = new_TitlesLocationManager();

            CaptionSurfaceRect.X = 0;
            CaptionSurfaceRect.Y = 0;
            CaptionSurfaceRect.Width = context.MaxCaptionSurfaceRect.Width;
            // Starts at full maximum width, with the YUV caption height when the parent panel uses
            // YUV, until the first caption redraw measures the text.
            CaptionSurfaceRect.Height = cell.ParentPanel.UseYUV ? context.TitleCaptionHeightForYUV : context.MaxCaptionSurfaceRect.Height;

            // No icons surface is created here; PrepareIconsSurface creates it on first use.
            createCaptionSurface();
            createTimeSurface();
            createDateSurface();
        }

        public void ПересчитатьКоординатыТитровИВремени() {
            TitlesLocationManager.ПересчитатьКоординатыТитровИВремени();
            // Every part is marked for invalidation, since any position may have moved.
            Invalidate();
        }

        public virtual void Invalidate(bool icons = true, bool caption = true, bool time = true, bool date = true) {
            // OR keeps pending flags, so passing false never clears a flag that is already set.
            IconsNeedInvalidate |= icons;
            CaptionNeedInvalidate |= caption;
            TimeCaptionNeedInvalidate |= time;
            DateCaptionNeedInvalidate |= date;
        }

        public abstract TitlesLocationManager new_TitlesLocationManager();

        public void FreeSurfaces() {
            FreeDateSurface();
            FreeTimeSurface();
            FreeCaptionSurface();
            FreeIconsSurface();
        }

        private void createIconsSurface() {
            // Passed by ref and left false. The surface is created at the context's maximum
            // caption size, and later redraws use only part of it.
            bool useYUV = false;

            try {
                IconsSurface = new Surface(
                    cell.directDrawDevice,
                    context.MaxCaptionSurfaceRect.Width,
                    context.MaxCaptionSurfaceRect.Height,
                    ref useYUV, false);
                setColorKey(IconsSurface, context.TextColorKey);
                RedrawIconsSurface = true;
            }
            catch {
                // On failure the surface stays null and the cell's error counter grows; the next
                // prepare call tries again.
                cell.createServiceCellSurfaceErrorCounter++;
            }
        }

        private void createCaptionSurface() {
            bool useYUV = false;

            try {
                CaptionSurface = new Surface(
                    cell.directDrawDevice,
                    context.MaxCaptionSurfaceRect.Width,
                    context.MaxCaptionSurfaceRect.Height,
                    ref useYUV, false);
                setColorKey(CaptionSurface, context.TextColorKey);
                RedrawCaptionSurface = true;
            }
            catch {
                cell.createServiceCellSurfaceErrorCounter++;
            }
        }

        private void createTimeSurface() {
            bool useYUV = false;

            try {
                TimeCaptionSurface = new Surface(
                    cell.directDrawDevice,
                    context.MaxTimeCaptionSurfaceRect.Width,
                    context.MaxTimeCaptionSurfaceRect.Height,
                    ref useYUV, false);
                setColorKey(TimeCaptionSurface, context.TextColorKey);
                RedrawTimeSurface = true;
            }
            catch {
                cell.createServiceCellSurfaceErrorCounter++;
            }
        }

        private void createDateSurface() {
            bool useYUV = false;
            try {
                DateCaptionSurface = new Surface(
                    cell.directDrawDevice,
                    context.MaxDateCaptionSurfaceRect.Width,
                    context.MaxDateCaptionSurfaceRect.Height,
                    ref useYUV, false);
                setColorKey(DateCaptionSurface, context.TextColorKey);
                RedrawDateSurface = true;
            }
            catch {
                cell.createServiceCellSurfaceErrorCounter++;
            }
        }

        protected void FreeDateSurface() {
            if (DateCaptionSurface == null) {
                return;
            }
            DateCaptionSurface.Dispose();
            // Nulling the field makes the next prepareDateSurface create a new surface.
            DateCaptionSurface = null;
            DateCaptionNeedInvalidate = true;
        }

        protected void FreeTimeSurface() {
            if (TimeCaptionSurface == null) {
                return;
            }
            TimeCaptionSurface.Dispose();
            TimeCaptionSurface = null;
            TimeCaptionNeedInvalidate = true;
        }

        protected void FreeCaptionSurface() {
            if (CaptionSurface == null) {
                return;
            }
            CaptionSurface.Dispose();
            CaptionSurface = null;
            TimeCaptionNeedInvalidate = true;
            DateCaptionNeedInvalidate = true;
        }

        protected void FreeIconsSurface() {
            if (IconsSurface == null) {
                return;
            }
            IconsSurface.Dispose();
            IconsSurface = null;
            // Marks caption, time and date for invalidation, but not icons.
            Invalidate(false, true, true, true);
        }

        protected bool NeedCaptionsOutput {
            get {
                return context.TitlesSettings.NeedCaptionsOutput;
            }
        }

        protected bool NeedTimeCaptionsOutput {
            get {
                return context.TitlesSettings.NeedTimeCaptionsOutput;
            }
        }

        protected bool NeedDateCaptionsOutput {
            get {
                return context.TitlesSettings.NeedDateCaptionsOutput;
            }
        }

        protected Color TitleColor {
            get {
                return context.TitlesSettings.TitleColor;
            }
        }

        protected Color TitleBackColor {
            get {
                return context.TitlesSettings.TitleBackColor;
            }
        }

        protected bool UseYUV {
            get {
                // Read from the cell's DDS, while the constructor checks the parent panel's UseYUV
                // instead.
                return cell.DDS.IsYUV;
            }
        }

        public void SetCaptionColorKey(Color textColorKey) {
            // Only the three text surfaces receive the new key; the icons surface is left as it
            // is.
            setColorKey(CaptionSurface, textColorKey);
            setColorKey(TimeCaptionSurface, textColorKey);
            setColorKey(DateCaptionSurface, textColorKey);
        }

        void ITitlesLogic.RedrawIconsSurface() {
            RedrawIconsSurface = true;
        }

        void ITitlesLogic.RedrawCaptionSurface() {
            RedrawCaptionSurface = true;
        }

        void ITitlesLogic.RedrawTimeSurface() {
            RedrawTimeSurface = true;
        }

        void ITitlesLogic.RedrawDateSurface() {
            RedrawDateSurface = true;
        }

        /// <summary>
        /// Null and lost surfaces are skipped, and any exception from setting the key is swallowed.
        /// </summary>
        private static void setColorKey(Surface surface, Color color) {
            if (surface == null) {
                return;
            }
            try {
                if (!TVideoPanel.Surface_IsLost(surface)) {
                    surface.SetColorKey(color);
                }
            }
            catch {
            }
        }

        public object GetTitleObjectAt(LocalScreenCoords localScreenCoords) {
            var rectangle = cell.GetCurrentBounds();
            // The screen point is made relative to the cell's bounds and tested against the stored
            // rectangles without further offset. The first match wins, and null means no icon is
            // there.
            var point = new Point(localScreenCoords.X - rectangle.X, localScreenCoords.Y - rectangle.Y);
            // All rectangles share the same X and grow wider one after another, so the first match
            // is the earliest icon whose span reaches the point.
            Tuple<Rectangle, object> result = titleObjectState.FirstOrDefault(tuple => tuple.Item1.Contains(point));
            return result == null ? null : result.Item2;
        }

        protected void PrepareIconsSurface(
            Font font,
            Color backColor,
            Color цветТитров,
            TitlesIcons icons,
            Action пересчитатьКоординатыТитровИВремени) {
            if (IconsSurface == null) {
                createIconsSurface();
            }
            // Creation can fail, and then there is nothing to draw on this call.
            if (IconsSurface == null) {
                return;
            }

            try {
                // A restored surface has lost its content, so it is redrawn. If restoring throws,
                // the surface is freed and created again on a later call.
                if (TVideoPanel.Surface_IsLost(IconsSurface)) {
                    IconsSurface.Restore();
                    RedrawIconsSurface = true;
                }
            }
            catch {
                FreeIconsSurface();
                return;
            }

            if (RedrawIconsSurface) {
                titleObjectState.Clear();
                int height = 0;
                int maxWidth = 0;

                int newfontheight;
                var hdc = IconsSurface.GetDc();
                try {
                    using (var graphics = Graphics.FromHdc(hdc)) {
                        // The height of "A" in this font sets both the square icon size and the
                        // starting offset.
                        newfontheight = (int)Math.Ceiling(graphics.MeasureString("A", font).Height);
                    }
                }
                finally {
                    IconsSurface.ReleaseDc(hdc);
                }

                IconsSurface.ColorFill(backColor);
                IconsSurface.Font = font;

                // The check uses the cell's TitlesIcons, while the loop draws the icons passed in.
                if (cell.TitlesIcons.Any()) {
                    IconsSurface.ForeColor = цветТитров;

                    var iconList = cell.ParentPanel.IconList;

                    int size = newfontheight;
                    int xOffset = size / 2;

                    Rectangle rectangle = new Rectangle(xOffset, 0, 0, 0);
                    // Each icon draws its image when the panel's image list has its key, then its
                    // text after a gap of a quarter icon. Example with size 16: the image is at 8
                    // and the text at 8 + 16 + 4 = 28; a 50-wide text moves the offset to 78, and
                    // the stored rectangle has X 8 and width 78.
                    foreach (Tuple<IconKey, string, object> icon in icons) {
                        if (iconList.Images.ContainsKey(icon.Item1.Key)) {
                            IconsSurface.DrawImage(xOffset, 0, iconList.Images[icon.Item1.Key], size, size);
                        }

                        xOffset += size + size / 4;
                        SizeF measured = IconsSurface.DrawTextAndMeasure(xOffset, 0, icon.Item2);

                        // Only the last icon's text height survives the loop.
                        height = (int)Math.Ceiling(measured.Height);
                        xOffset += (int)Math.Ceiling(measured.Width);

                        rectangle.Width = xOffset;
                        rectangle.Height = height;
                        titleObjectState.Add(Tuple.Create(rectangle, icon.Item3));
                    }
                    maxWidth = xOffset;
                }

                // Capped at the maximum caption size, which is also the size of the surface.
                IconsSurfaceRect.Width = Math.Min(maxWidth, context.MaxCaptionSurfaceRect.Width);
                IconsSurfaceRect.Height = Math.Min(height, context.MaxCaptionSurfaceRect.Height);

                RedrawIconsSurface = false;

                // The icon width can move the caption in layouts that use it, so positions are
                // recomputed.
                пересчитатьКоординатыТитровИВремени();
            }
        }

        protected void prepareCaptionSurface(
            Font font,
            Color backColor,
            Color цветТитров,
            string caption,
            Action пересчитатьКоординатыТитровИВремени,
            bool showRec,
            bool showNoSignal,
            bool indentation) {
            if (CaptionSurface == null) {
                createCaptionSurface();
            }
            if (CaptionSurface == null) {
                return;
            }

            try {
                if (TVideoPanel.Surface_IsLost(CaptionSurface)) {
                    CaptionSurface.Restore();
                    RedrawCaptionSurface = true;
                }
            }
            catch {
                FreeCaptionSurface();
                return;
            }

            if (RedrawCaptionSurface) {
                int recWidth = 0;
                int noSignalWidth = 0;
                if (indentation) {
                    caption = " " + caption;
                }

                SizeF overall = SizeF.Empty;
                var hdc = CaptionSurface.GetDc();
                try {
                    using (var graphics = Graphics.FromHdc(hdc)) {
                        overall = graphics.MeasureString(caption, font);
                        if (showRec) {
                            // The optional red labels are measured so the caption can start after
                            // them.
                            recWidth = (int)Math.Ceiling(graphics.MeasureString(" REC", font).Width);
                        }

                        if (showNoSignal) {
                            noSignalWidth = (int)Math.Ceiling(graphics.MeasureString(" Нет сигнала", font).Width);
                        }
                    }
                }
                finally {
                    CaptionSurface.ReleaseDc(hdc);
                }

                int height = (int)Math.Ceiling(overall.Height);
                // Example: labels 30 and 80 wide plus a 100-wide caption give 210, well under the
                // default maximum of 748.
                int width = recWidth + noSignalWidth + (int)Math.Ceiling(overall.Width);

                CaptionSurfaceRect.Width = Math.Min(width, context.MaxCaptionSurfaceRect.Width);
                CaptionSurfaceRect.Height = Math.Min(height, context.MaxCaptionSurfaceRect.Height);

                CaptionSurface.ColorFill(backColor);
                CaptionSurface.Font = font;

                if (showRec) {
                    CaptionSurface.ForeColor = Color.Red;
                    CaptionSurface.DrawText(0, 0, " REC");
                }

                if (showNoSignal) {
                    CaptionSurface.ForeColor = Color.Red;
                    CaptionSurface.DrawText(recWidth, 0, " Нет сигнала");
                }

                // The caption text is drawn only when the cell's own Caption is not blank,
                // although its measured width is already in the total.
                if (!string.IsNullOrWhiteSpace(cell.Caption)) {
                    CaptionSurface.ForeColor = цветТитров;
                    CaptionSurface.DrawText(recWidth + noSignalWidth, 0, caption);
                }

                RedrawCaptionSurface = false;

                // The caption size affects the layout, so positions are recomputed right after
                // drawing.
                пересчитатьКоординатыТитровИВремени();
            }
        }

        protected void prepareTimeSurface(
            Font font,
            Color backColor,
            Color цветТитров,
            string time,
            bool indentation) {
            if (TimeCaptionSurface == null) {
                createTimeSurface();
            }
            if (TimeCaptionSurface == null) {
                return;
            }

            try {
                if (TVideoPanel.Surface_IsLost(TimeCaptionSurface)) {
                    TimeCaptionSurface.Restore();
                    RedrawTimeSurface = true;
                }
            }
            catch {
                FreeTimeSurface();
                return;
            }

            // The time surface is not measured, and layouts use the context's maximum time size,
            // so only invalidation is flagged and no layout is recomputed.
            if (RedrawTimeSurface) {
                if (indentation) {
                    time = " " + time;
                }

                TimeCaptionSurface.ColorFill(backColor);
                TimeCaptionSurface.ForeColor = цветТитров;
                TimeCaptionSurface.Font = font;
                TimeCaptionSurface.DrawText(0, 0, time);
                RedrawTimeSurface = false;
                TimeCaptionNeedInvalidate = true;
            }
        }

        protected void prepareDateSurface(
            Font font,
            Color backColor,
            Color цветТитров,
            string date,
            bool indentation) {
            if (DateCaptionSurface == null) {
                createDateSurface();
            }
            if (DateCaptionSurface == null) {
                return;
            }

            try {
                if (TVideoPanel.Surface_IsLost(DateCaptionSurface)) {
                    DateCaptionSurface.Restore();
                    RedrawDateSurface = true;
                }
            }
            catch {
                FreeDateSurface();
                return;
            }

            // As with the time, only invalidation is flagged; the layout keeps the context's
            // maximum date size.
            if (RedrawDateSurface) {
                if (indentation) {
                    date = " " + date;
                }

                DateCaptionSurface.ColorFill(backColor);
                DateCaptionSurface.ForeColor = цветТитров;
                DateCaptionSurface.Font = font;
                DateCaptionSurface.DrawText(0, 0, date);
                RedrawDateSurface = false;
                DateCaptionNeedInvalidate = true;
            }
        }
    }
}
