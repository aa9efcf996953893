/*
 * Edits a VisibleAccess value through a three-item combo box. AccessConventer turns the enum into
 * text before the drop-down opens and turns the chosen text back into the enum afterwards.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Выпадающий список), Параметр доступа для секции
    /// </summary>
    public class AccessEditor : UIDropDownBaseEditor
    {
        /// <summary>
        /// These are the only entries offered; the current value's text is passed separately as the
        /// initial selection.
        /// </summary>
        readonly string[] _str = { "Доступ разрешен", "Доступ запрещен", "Игнорировать" };

        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            // The boxed value must be a VisibleAccess, or this cast throws before any drop-down is
            // shown.
            string v = AccessConventer.VisibleAccessToString((VisibleAccess)value);
            // попробовать редактировать
            using (ComboBoxEditorControl cic = new ComboBoxEditorControl(_str, null, v, false))
            {
                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                value = AccessConventer.StringToVisibleAccess(cic.ComboBoxText);
            }
        }

        #endregion
    }
}
