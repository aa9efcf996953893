/*
 * Edits an int pin selection for a closure event through a pin-selection dialog. The pin names
 * come from the event's source, which is cast to Адам.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp.Hardware;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Editors.События
{
    public class СобытиеНаАдаме_ЗамыканиеEditor : UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null)
            {
                ВидеоКлиент.utils.Dialogs.События.ВыборПиновДиалог контрол = new utils.Dialogs.События.ВыборПиновДиалог();
                // A null value starts the dialog at 0. A non-null value must be a boxed int.
                контрол.Event_args = (value != null ? (int)value : 0);
                // The edited instance must be an Event whose Источник is an Адам, or these casts
                // throw.
                ВидеоКлиент.Imp.События.Event ev = (ВидеоКлиент.Imp.События.Event)context.Instance;
                контрол.SetNames((Адам)ev.Источник);
                // Blocks until the drop-down closes; the dialog's final value is then returned.
                edSvc.DropDownControl(контрол);
                return контрол.Event_args;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
