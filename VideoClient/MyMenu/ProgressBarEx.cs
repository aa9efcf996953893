/*
 * Draws a progress bar whose fill colour is picked from value thresholds, with optional centred
 * text whose font is resized to fit. Property setters store their value and call Invalidate;
 * OnPaint hands the values to the nested DrawHelper, which chooses the colour from ColorLimits and
 * fills the coloured and remaining parts. The text is then drawn in the font chosen by
 * setFontAndCalcTextArea, which is cached until Text changes. WndProc skips background erasing
 * because OnPaint fills the client rectangle.
 */
namespace MyMenu
{
    using System;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Drawing;
    using TALVORIA.Windows.Forms.ComponentModel;

    public class ProgressBarEx : Panel
    {        
        private int minimum;

        /// <summary>
        /// Minimum, Maximum and Value are not checked against each other; DrawHelper orders the
        /// range ends itself.
        /// </summary>
        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                Invalidate();
            }
        }

        private int maximum = 100;

        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                Invalidate();
            }
        }

        private int _value;

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Invalidate();
            }
        }

        private string text = string.Empty;

        /// <summary>
        /// Null is stored as empty, which hides the text; any real change marks the font for
        /// refitting.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (text == value) return;
                text = value ?? string.Empty;
                needRecalculateFont = true;
                Invalidate();
            }
        }

        private DrawHelper drawHelper;

        public ProgressBarEx()
        {
            BorderStyle = BorderStyle.Fixed3D;
            drawHelper = new DrawHelper();
        }

        /// <summary>
        /// Until assigned, every bar uses the shared Default3ColorFor100Percents array, so changing
        /// its elements affects all such bars.
        /// </summary>
        public ColorLimit[] ColorLimits
        {
            get { return drawHelper.ColorLimits; }
            set { drawHelper.ColorLimits = value; }
        }

        /// <summary>
        /// Color applies once the bar's value is above Limit, compared in the same units as Value.
        /// </summary>
        public struct ColorLimit
        {
            public int Limit;
            public Color Color;

            public ColorLimit(int limit, Color color)
            {
                Limit = limit;
                Color = color;
            }
        }

        public class DrawHelper
        {
            public static readonly ColorLimit[] Default3ColorFor100Percents = new[]
                {
                    new ColorLimit(0, Color.Red),
                    new ColorLimit(33, Color.Yellow),
                    new ColorLimit(66, Color.Green)
                };
            
            private ColorLimit[] colorLimits = Default3ColorFor100Percents;

            private const float MinFontSize = 7;

            private const float MaxFontSize = 14;

            public ColorLimit[] ColorLimits
            {
                get { return colorLimits; }
                set { colorLimits = value; }
            }

            /// <summary>
            /// min and max may come in either order; max becomes the range width. Range 0 to 200,
            /// value 50 and a 120-pixel rect give percent 0.25, a 30-pixel gradient part at the
            /// left and a 90-pixel part in backColorBrush after it. A zero range fills the whole
            /// rect with the control colour.
            /// </summary>
            public void OnPaint(Graphics g, int value, int _minimum, int _maximum, Rectangle rect, Brush backColorBrush, Color backColor)
            {
                var min = Math.Min(_minimum, _maximum);
                var max = Math.Max(_minimum, _maximum) - min;
                if (max != 0)
                {
                    var percent = (value - (float) min) / max;
                    var x = rect.Left;
                    var color = calcColor(value);
                    // The gradient runs diagonally from ColorManager.Light of the colour and
                    // backColor to the colour itself.
                    using (var brush = new LinearGradientBrush(rect, ColorManager.Light(color, backColor, 60), color,
                        LinearGradientMode.ForwardDiagonal))
                    {
                        drawProgressPart(g, ref x, percent, brush, rect);
                    }

                    drawProgressPart(g, ref x, 1 - percent, backColorBrush, rect);
                }
                else
                {
                    g.FillRectangle(SystemBrushes.Control, rect);
                }
            }

            private static readonly Size CornerSize = new Size(10, 10);
            private const float sweepAngle = 90;

            /// <summary>
            /// Draws nothing for rects 20 pixels wide or less. A 200 by 30 rect at the origin
            /// becomes an inner 192 by 20 at (4, 5); percent 0.5 fills a rounded 96-pixel bar, and
            /// the outline goes around 200 by 26 at (0, 2). The fill is clamped to the inner width
            /// and skipped when not positive; the caller's smoothing mode is restored.
            /// </summary>
            public void OnPaintRounded(Graphics g, int value, int _minimum, int _maximum, Rectangle rect, Color backColor)
            {
                var min = Math.Min(_minimum, _maximum);
                var max = Math.Max(_minimum, _maximum) - min;
                if (max != 0)
                {
                    if(rect.Width <= CornerSize.Width * 2) return;
                    var percent = (value - (double)min)/max;
                    var color = calcColor(value);
                    var mode = g.SmoothingMode;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    rect.Inflate(-4, -5);
                    var width = (int)Math.Round(rect.Width * percent);
                    if (width > rect.Width)
                        width = rect.Width;
                    if (width > 0)
                    {
                        using (var brush = new LinearGradientBrush(
                                rect,
                                ColorManager.Light(color, backColor, 60),
                                color,
                                LinearGradientMode.ForwardDiagonal))
                        using (
                            var progressPath =
                                calcPath(
                                    new Rectangle(rect.Location, new Size(width, rect.Height))))
                            g.FillPath(brush, progressPath);
                    }
                    rect.Inflate(+4, +3);
                    using (var path = calcPath(rect))
                        g.DrawPath(SystemPens.ControlLight, path);
                    g.SmoothingMode = mode;
                }
            }

            /// <summary>
            /// Thresholds are scanned in array order and the last one below the raw value wins, so
            /// they must ascend; with the default array 50 gives yellow, and 0 exceeds none so the
            /// colorLimits[0] fallback gives red. The value is not converted to a percentage.
            /// </summary>
            private Color calcColor(int value)
            {
                var result = colorLimits[0].Color;
                foreach (var item in ColorLimits)
                {
                    if (value > item.Limit)
                        result = item.Color;
                }
                return result;
            }

            /// <summary>
            /// The width is rounded from the fraction of rect.Width, and startPosition advances by
            /// it so the next part begins where this one ended.
            /// </summary>
            private void drawProgressPart(Graphics graphics, ref int startPosition, float progress, Brush brush, Rectangle rect)
            {
                var width = (int) Math.Round(rect.Width*progress);
                var progressRectangle = new Rectangle(startPosition, rect.Y, width, rect.Height);
                graphics.FillRectangle(brush, progressRectangle);

                startPosition += width;
            }

            /// <summary>
            /// Builds a closed outline from 10 by 10 corner arcs going clockwise from the top left;
            /// when the rect is 20 pixels wide or less only the left arcs are added, so a short
            /// fill still gets a rounded left end.
            /// </summary>
            private static GraphicsPath calcPath(Rectangle bounds)
            {
                int topLeftX = bounds.X;
                int topLeftY = bounds.Y;
                int xBase = bounds.Width;
                int yBase = bounds.Height;
                int topRightX = bounds.Right - CornerSize.Width;
                int bottomLeftY = bounds.Bottom - CornerSize.Height;
                var topLeft = new Rectangle(topLeftX, topLeftY, CornerSize.Width, CornerSize.Height);
                var topRight = new Rectangle(topRightX, topLeftY, CornerSize.Width, CornerSize.Height);
                var bottomLeft = new Rectangle(topLeftX, bottomLeftY, CornerSize.Width, CornerSize.Height);
                var bottomRight = new Rectangle(topRightX, bottomLeftY, CornerSize.Width, CornerSize.Height);

                var path = new GraphicsPath();
                path.AddArc(topLeft, 180, sweepAngle);
                if(xBase > CornerSize.Width*2)
                {
                    path.AddArc(topRight, 270, sweepAngle);
                    path.AddArc(bottomRight, 360, sweepAngle);
                }
                path.AddArc(bottomLeft, sweepAngle, sweepAngle);
                path.CloseAllFigures();
                return path;
            }
        }

        public const int WM_ERASEBKGND = 0x0014;
        /// <summary>
        /// Set only by the Text setter, so the fitted font is kept across resizes until the text
        /// changes.
        /// </summary>
        private bool needRecalculateFont;
        private SizeF textArea;

        protected override void OnPaint(PaintEventArgs e)
        {
            drawHelper.OnPaint(e.Graphics, _value, minimum, maximum, ClientRectangle, SystemBrushes.Control, SystemColors.Control);
            if (text != string.Empty)
            {
                var textArea = setFontAndCalcTextArea(e.Graphics, text);
                // Centres by the measured size, e.g. 60 pixels of text in a 200-pixel bar starts
                // at X 70.
                var x = (ClientRectangle.Width - textArea.Width)/2;
                var y = (ClientRectangle.Height - textArea.Height)/2;
                e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, x, y);
            }
            base.OnPaint(e);
        }

        private const float MinFontSize = 7;

        private const float MaxFontSize = 14;

        /// <summary>
        /// Starts from the current Font, which after an earlier fit is the fitted font, and steps
        /// by 0.25 points in a direction fixed on the first pass: down while the text overflows, up
        /// while it fits with room both ways.
        /// </summary>
        private SizeF setFontAndCalcTextArea(Graphics graphics, string text)
        {
            if (!needRecalculateFont)
                return textArea;
            var currentFont = Font;
            var fontSize = Font.Size;
            float fontSizeIncrement = 0;
            var fontSizeChanged = false;
            while (true)
            {
                // Measuring at the top of each pass keeps textArea matched to currentFont when the
                // loop ends.
                textArea = graphics.MeasureString(text, currentFont);
                if (fontSizeChanged)
                    break;
                var width = ClientRectangle.Size.Width;
                var height = ClientRectangle.Size.Height;
                var needSmallerFont = width < textArea.Width || height < textArea.Height;
                var needBiggerFont = width > textArea.Width && height > textArea.Height;
                if (!needBiggerFont && !needSmallerFont)
                    break;
                if (fontSizeIncrement == 0)
                {
                    if (needSmallerFont)
                        fontSizeIncrement = -0.25f;
                    else if (needBiggerFont)
                        fontSizeIncrement = +0.25f;
                }
                // Shrinking stops at the first size that fits. When growing text overflows, the last
                // step is undone and the loop does one more measure, then stops, e.g. 10.0 to 10.25
                // overflows, so it goes back to 10.0.
                if (needBiggerFont && fontSizeIncrement < 0)
                    break;
                fontSizeChanged = needSmallerFont && fontSizeIncrement > 0;
                if (fontSizeChanged)
                    fontSize -= fontSizeIncrement;
                else
                    fontSize += fontSizeIncrement;
                // Sizes outside 7 to 14 points end the search unapplied; shrinking from 7.25 tries
                // 7.0, and if that still overflows, 6.75 stops the loop with 7.0 kept.
                if (fontSize < MinFontSize || fontSize > MaxFontSize)
                    break;
                // Intermediate fonts are disposed; the control's own Font is left alone.
                if (currentFont != Font) currentFont.Dispose();
                currentFont = new Font(Font.FontFamily, fontSize, Font.Style);
            }

            this.Font = currentFont;
            needRecalculateFont = false;
            
            return textArea;
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Returning 1 for this control's own erase message tells Windows the background is
                // handled, leaving all drawing to OnPaint.
                case WM_ERASEBKGND:
                    if (m.HWnd == Handle)
                    {
                        m.Result = new IntPtr(1);
                        return;
                    }
                    break;
            }
            base.WndProc(ref m);
        }
    }
}
