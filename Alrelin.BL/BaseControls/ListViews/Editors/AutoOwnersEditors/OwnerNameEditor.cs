/*
 * Edits the owner-name property through a drop-down text box limited to 40 characters, then writes
 * whatever text the box holds back into the property value.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для имени владельца. Повторяет функциональность.
    /// </summary>
    public class OwnerNameEditor : UIBaseAutoOwnerEditor
    {
        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            using (StringEditorControl stringEditorControl = new StringEditorControl((string)value))
            {
                stringEditorControl.MaxLenght = 40;
                // DropDownControl blocks until the drop-down closes, so the box's text is read
                // only after the user has finished.
                svc.DropDownControl(stringEditorControl);

                value = stringEditorControl.ValueString;
            }
        }
    }
}
