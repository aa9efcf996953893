/*
 * Paints a bool property as a centred checkbox in a property grid cell, and toggles the value on
 * each edit without opening any UI.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ВидеоКлиент.utils.Editors
{
    public class CheckBoxPaintedEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            bool checkBoxState = (e.Value is bool) ? (bool)e.Value : false;

            Rectangle source = e.Bounds;
            Size checkMarkSize = new Size(14, 14);
            // Shrinks the cell bounds evenly on each side toward a centred 14x14 box. For example,
            // a 20x16 cell is inflated by -3 and -1, which leaves 14x14.
            source.Inflate(-(source.Width - checkMarkSize.Width) / 2, -(source.Height - checkMarkSize.Height) / 2);

            // Sanity Check
            if (source.Width <= 0 || source.Height <= 0) return;

            // Draw the checkbox
            ButtonState checkboxState = checkBoxState ? ButtonState.Checked : ButtonState.Normal;
            ControlPaint.DrawCheckBox(e.Graphics, source, checkboxState);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null value gives false instead of being toggled; any other value is cast to bool
            // and inverted.
            if (value == null)
                return false;
            else
                return !((bool)value);
        }
    }
}
