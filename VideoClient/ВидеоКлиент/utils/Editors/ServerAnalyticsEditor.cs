/*
 * A drop-down editor that switches a server's analytics on or off. It offers the two ВклВыклType
 * values, preselects the current state, and writes the choice into the server's
 * AnalyticsSettings.Enabled once the drop-down closes. The property value itself is returned
 * unchanged.
 */
using CommonControls.Dialogs;
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Логика;
using vi;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Editors
{
    class ServerAnalyticsEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The provider is dereferenced without a null check, unlike the context.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            var server = context?.Instance as Сервер;
            if (edSvc == null || server == null)
                return value;

            var listbox = new ListBox
            {
                Tag = edSvc
            };
            listbox.Items.Add(ВклВыклType.Вкл);
            listbox.Items.Add(ВклВыклType.Выкл);
            // Setting the selection before the handler is attached keeps this preselection from
            // closing the drop-down.
            listbox.SelectedIndex = server.AnalyticsSettings.Enabled ? 0 : 1;
            listbox.SelectedIndexChanged += (sender, args) =>
            {
                ((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
            };
            edSvc.DropDownControl(listbox);

            // Runs after the drop-down closes. If the user dismissed it without clicking, the
            // selection is still the preselected one, so Enabled keeps its value.
            server.AnalyticsSettings.Enabled = (listbox.SelectedIndex == 0);

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
