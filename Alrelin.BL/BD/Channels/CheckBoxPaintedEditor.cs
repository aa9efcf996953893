/*
 * Property grid editor that paints a bool value as a checkbox and toggles it on edit without
 * opening any dropdown or dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Alrelin.BL.BaseControls.ListViews.Editors;

namespace Alrelin.BL.BD.Channels
{
    public class CheckBoxPaintedEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Anything that is not a bool, null included, is drawn unchecked.
            bool bValue = e.Value is bool ? (bool)e.Value : false;
            Rectangle r = e.Bounds;
            // The box is shrunk by one pixel on each side and skipped if nothing remains.
            r.Inflate(-1, -1);

            if (r.Width > 0 && r.Height > 0)
            {
                ControlPaint.DrawCheckBox(e.Graphics, r,
                    bValue ? ButtonState.Checked : ButtonState.Normal);
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value == null)
            {
                return false;
            }
            else
            {
                // A non-bool value makes this cast throw.
                return !((bool)value);
            }
        }
    }
}
