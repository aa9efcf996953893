/*
 * Edits a name through a drop-down text box limited to 40 characters, and writes the box's text
 * back as the value.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для редактора имени группы. Повторяет функциональность.
    /// </summary>
    public class NameEditor : UIDropDownBaseEditor
    {
        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            string str = (string)value;
            // The instance is cast to AutoOwner, so this editor throws InvalidCastException if it
            // is attached to a property of any other type.
            AutoOwner owner = (AutoOwner)instance;
            using (StringEditorControl stringEditorControl = new StringEditorControl(str))
            {
                stringEditorControl.MaxLenght = 40;
                svc.DropDownControl(stringEditorControl);

                value = stringEditorControl.ValueString;
            }
        }

        #endregion
    }
}
