/*
 * Two property-grid editors for user rights. CheckBoxPaintedEditorCorrectionSettings draws a
 * CorrectionSettingsWrapper as a checkbox that reflects Enabled. On edit it either switches the
 * wrapper's CorrectionStatus to Disallow or opens FormCorrectionLevel on the wrapper, changing it
 * in place. HeaderEditor fills the cell with the control colour and writes the value's caption
 * when the value implements ICaptionGetter.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.BL.BD.Users.EditorControls
{
    public class CheckBoxPaintedEditorCorrectionSettings : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            CorrectionSettingsWrapper csw = (CorrectionSettingsWrapper)e.Value;
            Rectangle rect = e.Bounds;
            // Shrinks the swatch by one pixel on each side, so 20x16 becomes 18x14; if nothing is
            // left, nothing is drawn.
            rect.Inflate(-1, -1);
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            ControlPaint.DrawCheckBox(e.Graphics, rect, csw.Enabled?
                ButtonState.Checked : ButtonState.Normal);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CorrectionSettingsWrapper csw = (CorrectionSettingsWrapper)value;
            if (csw.Enabled)
            {
                csw.CorrectionStatus = Alrelin.BL.BD.Channels.CorrectionStatus.Disallow;
            }
            else
            {
                using (FormCorrectionLevel frm = new FormCorrectionLevel(csw))
                {
                    frm.ShowDialog();
                }
            }
            // The same object is returned, so the grid sees the change made to it above rather
            // than a new value.
            return value;
        }
    }

    public class HeaderEditor : UITypeEditor
    {
        private static Brush _brush;
        private static Brush _fontBrush;
        private static Font _font;
        static HeaderEditor()
        {
            _brush = new SolidBrush(SystemColors.Control);
            _font = new Font("Microsoft Sans Serif", 8.25f);
            _fontBrush = Brushes.Black;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            Rectangle rect = e.Bounds;
            // Grows the area by 4 pixels left and right and 1 pixel top and bottom, so the fill
            // reaches past the normal swatch border.
            rect.Inflate(4, 1);
            if (rect.Width <= 0 || rect.Height <= 0)
                return;

            e.Graphics.FillRectangle(_brush, rect);
            ICaptionGetter icg = e.Value as ICaptionGetter;
            if (icg != null)
            {
                e.Graphics.DrawString(icg.GetCaption(), _font, _fontBrush, rect.X + 3, rect.Y + 1);
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.None;
        }
    }
}
