using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.AppFramework.BaseControls
{
    /// <summary>
    /// Надпись, текст которой сжимается (уменьшается шрифт), чтобы поместиться в элемент целиком
    /// </summary>
    public class SqueeezeLabel : Label
    {
        /// <summary>
        /// Шрифт меньшего размера, с которым текст помещается в size, или null, если текст
        /// помещается и так. Возвращенный шрифт освобождает вызывающий.
        /// </summary>
        public static Font GetScaledFont(Graphics g, string text, Font font, Size size)
        {
            SizeF textSize = g.MeasureString(text, font);
            if (textSize.Width <= size.Width && textSize.Height <= size.Height)
                return null;
            float scale = System.Math.Min(size.Width / textSize.Width, size.Height / textSize.Height);
            float emSize = font.Size * scale;
            if (emSize < 1f)
                emSize = 1f;
            return new Font(font.FontFamily, emSize, font.Style, font.Unit);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Font sFont = Text == "" ? null : GetScaledFont(e.Graphics, Text, Font, ClientSize);
            if (sFont == null)
            {
                base.OnPaint(e);
                return;
            }
            try
            {
                using (var br = new SolidBrush(ForeColor))
                    e.Graphics.DrawString(Text, sFont, br, ClientRectangle);
            }
            finally
            {
                sFont.Dispose();
            }
        }
    }
}
