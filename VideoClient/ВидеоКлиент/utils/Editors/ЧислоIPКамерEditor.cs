/*
 * Offers a drop-down list of allowed IP-camera counts for a server. The range runs from
 * PhantomIPcams up to the total video inputs minus those on capture boards. Choosing an item
 * closes the drop-down through the editor service stored in the list's Tag.
 */
using System;
using System.Drawing.Design;
using ВидеоКлиент.Imp;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Editors
{
    public class ЧислоIPКамерEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null) return UITypeEditorEditStyle.None;
            Сервер сервер = context.Instance as Сервер;
            if (сервер == null) return UITypeEditorEditStyle.None;
            // For example, 16 total inputs with 8 on capture boards give a limit of 8. If
            // PhantomIPcams is 8 or more, no editor is offered.
            int ЭтоПредел = сервер.ОбщееЧислоВидеоВходов - сервер.ЧислоВидеоВходовСПлатВидеоЗахвата;
            if (сервер.PhantomIPcams >= ЭтоПредел)
                return UITypeEditorEditStyle.None;
            else
                return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null) return value;
            Сервер сервер = (Сервер)context.Instance;
            int ЭтоПредел = сервер.ОбщееЧислоВидеоВходов - сервер.ЧислоВидеоВходовСПлатВидеоЗахвата;
            int ЭтоПРиведел = сервер.PhantomIPcams;
            ListBox control = new ListBox();
            control.Tag = edSvc;
            // The bounds are inclusive: minimum 2 with limit 8 lists 2 through 8, seven items.
            for (int i = ЭтоПРиведел; i <= ЭтоПредел; i++)
                control.Items.Add(i);
            try
            {
                // The index is the current count, capped at the limit, minus the minimum. With
                // minimum 2 and current count 5, the index is 3, which selects 5. A count below
                // the minimum gives a negative index, which either clears the selection or throws
                // into the empty catch.
                control.SelectedIndex = Math.Min(ЭтоПредел, сервер.ЧислоIPКамер) - ЭтоПРиведел;
            }
            catch
            {
            }
            // Subscribing only after the preselection keeps that assignment from closing the
            // drop-down at once.
            control.SelectedIndexChanged += new EventHandler(control_SelectedIndexChanged);
            edSvc.DropDownControl(control);
            // Closing without any selection keeps the original value.
            if (control.SelectedItem == null) return value;
            return (int)control.SelectedItem;
        }
        void control_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox control = (ListBox)sender;
            // The service comes from Tag because the handler has no other link to the current
            // edit.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)control.Tag;
            edSvc.CloseDropDown();
        }

    }
}
