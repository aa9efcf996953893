using System.Windows.Forms.Design;
using Alrelin.BL.BD.AutoOwners;


namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// вытаскивает обертку владельца
    /// </summary>
    public abstract class UIBaseAutoOwnerEditor : UIDropDownBaseEditor
    {
        /// <summary>
        /// Приводит редактируемый объект к AutoOwner.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="instance"></param>
        /// <param name="svc"></param>
        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            // The instance must be an AutoOwner, otherwise the cast throws before any editor
            // opens.
            Edit(ref value, (AutoOwner)instance, svc);
        }

        /// <summary>
        /// Derived editors get the owner already typed, so they can read related fields such as
        /// Mark.
        /// </summary>
        protected abstract void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc);
    }
}
