/*
 * Edits the information text in a drop-down text box limited to 40 characters, and stores the
 * box's text once the drop-down closes.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для информации о владельце
    /// </summary>
    public class InformationEditor : UIDropDownBaseEditor
    {
        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            using (StringEditorControl stringEditorControl = new StringEditorControl((string)value))
            {
                // The limit is set before DropDownControl, which blocks until the drop-down
                // closes.
                stringEditorControl.MaxLenght = 40;
                svc.DropDownControl(stringEditorControl);

                value = stringEditorControl.ValueString;
            }
        }

        #endregion
    }
}
