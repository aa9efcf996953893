/*
 * Edits a group's MacrosCollection in a drop-down macros manager, and keeps the manager's result
 * only when the user did not cancel with Escape.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BD.Groups;
using Alrelin.BL.BaseControls.ListViews.EditorControls;
using Domination;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Расширение выпадающего списка), для макросов
    /// </summary>
    public class MyMacrosEditor : UIDropDownBaseEditor
    {
        private IDominationControl _dc;

        public MyMacrosEditor()
        {
            // The control interface is captured from Global once, when the editor is created, and
            // reused for every edit.
            _dc = BL.Global.Global.IDominationControl;
        }

        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            MacrosCollection macrosCollection = (MacrosCollection)value;
            using (MacrosManagerControl mmc = new MacrosManagerControl(_dc, macrosCollection))
            {
                svc.DropDownControl(mmc);
                // When Escape was handled, the incoming collection is left as the value.
                if (mmc.EscapeHandled == false)
                    // срабатывает при подтверждении
                    value = mmc.Macros;
            }
        }

        #endregion
    }
}
