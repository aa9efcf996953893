/*
 * Edits a Color through a drop-down colour picker, and paints a swatch of the current colour next
 * to the value in the grid.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Расширение выпадающего списка), для выбора цвета
    /// </summary>
    public class MyColorEditor : UIDropDownBaseEditor
    {
        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            using (ColorEditorControl cic = new ColorEditorControl((Color)value))
            {
                cic.LoadColor((Color)value);
                svc.DropDownControl(cic);
                // SelectedColor is read only after DropDownControl returns, when the user has
                // closed the picker.
                value = cic.SelectedColor;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the grid call PaintValue for this property.
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            using (SolidBrush bs = new SolidBrush((Color)e.Value))
            {
                // The swatch fills the whole bounds the grid supplies, using a solid brush of the
                // value that is disposed right after.
                e.Graphics.FillRectangle(bs, e.Bounds);
            }
        }
        #endregion
    }
}
