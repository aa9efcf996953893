/*
 * Holds the state shared by the titles logic: settings, log system, fonts, the prepared no-signal
 * and REC surfaces, the maximum surface sizes and the DPI. The time and date maximums start from
 * defaults, and the YUV widths, YUV height and DPI start at zero. MeasureTitlesSizesAndDpi fills
 * all of these by measuring sample strings through the device context of a given surface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DirectDrawUtils;
using Domination.VideoOutput;
using vi;

namespace Cells {
    public class TitlesLogicContext {

        public VideoPanelStatistic Statistic;

        /// <summary>
        /// Лог-система
        /// </summary>
        public ILogSystem LogSystem;

        public ITitlesSettings TitlesSettings;

        public Font OverlayTitlesFont;

        public Font SelfContainedTitlesFont;

        public Surface NoSignalSurface;

        public Lazy<Surface> NoSignalSurfaceYUV;
        public Rectangle NoSignalSurfaceRect;

        public Surface RecSurface;
        public Rectangle RecSurfaceRect;

        /// <summary>
        /// Upper bound for the caption and icon surfaces; MeasureTitlesSizesAndDpi leaves it
        /// unchanged.
        /// </summary>
        public Rectangle MaxCaptionSurfaceRect = new Rectangle(0, 0, 748, 60);

        /// <summary>
        /// Used until MeasureTitlesSizesAndDpi replaces it with the measured size of the sample
        /// text.
        /// </summary>
        public Rectangle MaxTimeCaptionSurfaceRect = new Rectangle(0, 0, 300, 60);

        public Rectangle MaxDateCaptionSurfaceRect = new Rectangle(0, 0, 300, 60);

        public Color TextColorKey;

        /// <summary>
        /// Zero until measured. The overlay ScaleSize multiplies by it, so sizes computed before
        /// measuring come out as zero.
        /// </summary>
        public SizeF Dpi;

        public int TitleCaptionHeightForYUV;

        public int TimeCaptionWeigthForYUV;

        public int DateCaptionWeigthForYUV;

        public TitlesLogicContext(ITitlesSettings titlesSettings) {
            TitlesSettings = titlesSettings;
            // The color key given to the caption surfaces when they are created.
            TextColorKey = Color.FromArgb(64768);
        }

        public void MeasureTitlesSizesAndDpi(Surface surface)
        {
            IntPtr hdc = IntPtr.Zero;

            try
            {
                hdc = surface.GetDc();
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    // These sizes are truncated, so any fractional pixels are dropped; the YUV
                    // values below round up with Math.Ceiling instead.
                    var overallTimeSize = graphics.MeasureString("33:33:33", OverlayTitlesFont);
                    MaxTimeCaptionSurfaceRect.Height = (int)overallTimeSize.Height;
                    MaxTimeCaptionSurfaceRect.Width = (int)overallTimeSize.Width;

                    var overallDateSize = graphics.MeasureString("00.00.0000", OverlayTitlesFont);
                    MaxDateCaptionSurfaceRect.Height = (int)overallDateSize.Height;
                    MaxDateCaptionSurfaceRect.Width = (int)overallDateSize.Width;

                    // The leading space is part of the measured width. TimeSpan zero formats as
                    // 00:00:00, and "/" in the date format becomes the current culture's date
                    // separator.
                    var TimeCaptionSize = graphics.MeasureString(" " + TimeSpan.FromSeconds(0), SelfContainedTitlesFont);
                    TimeCaptionWeigthForYUV = (int)Math.Ceiling(TimeCaptionSize.Width);

                    var DateCaptionSize = graphics.MeasureString(" "+System.DateTime.MinValue.ToString("dd/MM/yyyy"), SelfContainedTitlesFont);
                    DateCaptionWeigthForYUV = (int)Math.Ceiling(DateCaptionSize.Width);

                    // The YUV caption height comes from the date sample's height in the
                    // self-contained font.
                    TitleCaptionHeightForYUV = (int)Math.Ceiling(DateCaptionSize.Height);

                    Dpi = new SizeF(graphics.DpiX, graphics.DpiY);
                }
            }
            catch (Exception){
                // A failure keeps the fields already set and leaves the rest at their earlier
                // values; the finally block still releases the DC if one was obtained.
                return;
            }
            finally
            {
                if (hdc != IntPtr.Zero)
                {
                    surface.ReleaseDc(hdc);
                }
            }
        }

    }
}
