/*
 * Opens the group-name editor only when GroupDescription.CheckGroupName accepts the current name.
 * Otherwise the drop-down never appears and the value stays as passed in.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Расширение выпадающего списка), для выбора валидных имен групп
    /// </summary>
    public class MyGroupNameEditor : UIDropDownBaseEditor
    {
        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            string str = (string)value;
            if (BD.Groups.GroupDescription.CheckGroupName(str))
            {
                // попробовать редактировать
                using (GroupNameEditorControl cic = new GroupNameEditorControl(str))
                {
                    // The result is taken from ValueString after DropDownControl returns, and the
                    // new text is not passed through CheckGroupName here.
                    svc.DropDownControl(cic);

                    // обработать результат
                    value = cic.ValueString;
                }
            }
        }

        #endregion
    }
}
