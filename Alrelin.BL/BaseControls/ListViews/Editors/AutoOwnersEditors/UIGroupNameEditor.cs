/*
 * Edits an owner's group name through a combo box that lists the names from
 * GroupsRequestor.GetGroupsNameEx and starts at the current value. It stores whatever text the
 * combo box holds when the drop-down closes.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BaseControls.ListViews.EditorControls;

namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// Атрибут(Расширение выпадающего списка), для группы
    /// </summary>
    public class UIGroupNameEditor : UIBaseAutoOwnerEditor
    {
        /// <summary>
        /// The group list is fetched anew each time the editor opens.
        /// </summary>
        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            // попробовать редактировать
            using (ComboBoxEditorControl cic = new ComboBoxEditorControl(GroupsRequestor.GetGroupsNameEx(), null,
                (string)value, false))
            {
                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                value = cic.ComboBoxText;
            }
        }
    }
}
