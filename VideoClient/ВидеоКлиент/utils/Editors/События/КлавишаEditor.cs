/*
 * Lets the user pick a hotkey in a HotKeyBox drop-down. The existing hotkey list comes from an
 * IHotKeysManager service on the context.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors.События
{
    public class КлавишаEditor : UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null) return value;
            // A null value starts from Keys value 0.
            Keys defValue = (Keys)(value != null ? (Keys)value : 0);
            HotKeyBox hotkeyBox = new HotKeyBox();
            IHotKeysManager manager = (IHotKeysManager)context.GetService(typeof(IHotKeysManager));
            // Without the manager, Init is skipped, so neither the existing hotkey list nor
            // defValue is passed to the box.
            if (manager != null)
                hotkeyBox.Init(manager.СписокГорячихКлавиш, defValue);
            edSvc.DropDownControl(hotkeyBox);
            // Unhook runs once the drop-down has closed and before the chosen key is read.
            hotkeyBox.Unhook();
            return hotkeyBox.ГорячаяКлавиша;
        }
    }
}
