/*
 * Drop-down editor that picks the current correspondence point between a video input and its PTZ
 * camera. It lists "Точка 1" to "Точка N", preselects the current point, closes on the first
 * change, and writes the chosen index to ТекущаяТочка. The property value itself passes through
 * base.EditValue. When there are no points or the instance is not a Видеовход, there is no button.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using ВидеоКлиент.Imp;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Editors
{
    public class ТочкиСоответствияEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetEditStyle(context);

            var видеовход = context.Instance as Видеовход;
            // A multi-selection arrives as an array, is not a Видеовход, and so gets no button.
            if (видеовход == null || видеовход.ТочкиСоответствияСPTZКамерой.Count == 0)
                return UITypeEditorEditStyle.None;
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
              provider.GetService(typeof(IWindowsFormsEditorService));

            if (slv == null)
                return value;

            var видеовход = context.Instance as Видеовход;
            if (видеовход == null || видеовход.ТочкиСоответствияСPTZКамерой.Count == 0)
                return base.EditValue(context, provider, value);

            int количествоТочек = видеовход.ТочкиСоответствияСPTZКамерой.Count;
            int текущаяТочка = видеовход.ТочкиСоответствияСPTZКамерой.ТекущаяТочка;

            ListBox listBox = new ListBox();
            // Labels count from 1 while indices count from 0; for example, ТекущаяТочка 2
            // preselects "Точка 3".
            for (int i = 1; i <= количествоТочек; i++)
                listBox.Items.Add("Точка " + i);
            listBox.SelectedIndex = текущаяТочка;
            listBox.Tag = slv;
            listBox.SelectedIndexChanged += listBox_SelectedIndexChanged;
            slv.DropDownControl(listBox);
            // The index is written back even if the user closes the list without changing it.
            видеовход.ТочкиСоответствияСPTZКамерой.ТекущаяТочка = listBox.SelectedIndex;

            return base.EditValue(context, provider, value);
        }
        
        void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox lb = (ListBox)sender;
            ((IWindowsFormsEditorService)lb.Tag).CloseDropDown();
            // Unsubscribing keeps later index changes on this list from calling CloseDropDown
            // again.
            lb.SelectedIndexChanged -= listBox_SelectedIndexChanged;
        }
    }
}
