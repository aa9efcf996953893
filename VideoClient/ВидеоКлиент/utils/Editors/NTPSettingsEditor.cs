/*
 * A drop-down editor for a server's NTP setting, offering "Вкл" and "Выкл". It is active only
 * while NTP is enabled, so in practice its one effect is to switch NTP off when "Выкл" is chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
    public class NTPSettingsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            var settings = context?.Instance as Imp.Сервер;
            // The editor button is hidden (None) unless the object is an Imp.Сервер with NTP
            // enabled.
            if (settings?.NTPSettings.IsEnabled != true)
                return UITypeEditorEditStyle.None;
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
            object value)
        {
            var settings = context?.Instance as Imp.Сервер;
            var service = provider?.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (service == null || settings == null)
                return base.EditValue(context, provider, value);

            var listbox = new ListBox();
            listbox.Items.Add("Вкл");
            listbox.Items.Add("Выкл");
            listbox.SelectedIndexChanged += (sender, args) => service.CloseDropDown();

            if (value != null)
                listbox.SelectedItem = value.ToString();

            service.DropDownControl(listbox);

            // Dismissed without a choice: the base editor's result is returned and the settings
            // are left alone.
            if (listbox.SelectedIndex < 0)
                return base.EditValue(context, provider, value);

            // Index 1 ("Выкл") calls Disable; index 0 ("Вкл") changes nothing, because NTP must
            // already be on for this editor to be active.
            if(listbox.SelectedIndex != 0)
                settings.NTPSettings.Disable();
            return value;
        }
    }
}
