/*
 * A property-grid drop-down editor for a server's archive encryption setting: the only choice it
 * offers is "Выкл", and picking it clears the stored encryption password, while the edited
 * property value itself is handed back unchanged.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using CommonControls.Dialogs;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Editors
{
    public class ArchiveEcryptionSettingsEditor : UITypeEditor
    {
        /// <summary>
        /// The editor button is hidden (None) unless the grid's object is an Imp.Сервер whose
        /// archive encryption is enabled; a null context or another object type also gives None.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            var settings = context?.Instance as Imp.Сервер;
            if (settings?.ArchiveEncryption.Enabled != true)
                return UITypeEditorEditStyle.None;

            return UITypeEditorEditStyle.DropDown;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var settings = context?.Instance as Imp.Сервер;
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (service == null || settings == null)
                return base.EditValue(context, provider, value);
            var listbox = new ListBox();
            listbox.Items.Add("Выкл");
            // Any change of selection closes the drop-down at once, so one click completes the
            // edit.
            listbox.SelectedIndexChanged += (sender, args) => service.CloseDropDown();

            if (value != null)
                listbox.SelectedItem = value.ToString();

            service.DropDownControl(listbox);

            // A negative index means nothing was picked, so the base editor's result is returned
            // and the password is left alone.
            if (listbox.SelectedIndex < 0)
                return base.EditValue(context, provider, value);
            // The effect is this side effect on the server's settings; the returned value stays as
            // it was.
            settings.ArchiveEncryption.Password = null;
            return value;
        }
    }
}
