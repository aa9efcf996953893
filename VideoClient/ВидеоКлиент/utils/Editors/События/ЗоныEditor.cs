/*
 * Edits the zone value of a camera event with a zone-selection dialog shown inside a combo-style
 * wrapper. The wrapper's text is kept in sync through the dialog's ЗоныИзменены event. The
 * drop-down is offered only when the owning event is a detector or picture-change event. The
 * edited value is returned as the dialog's uint.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils.Dialogs.События;
using packetParser;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors.События
{
    public class ЗоныEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A null context gets the base style; otherwise the style depends on the owning
            // event's Параметр.
            if (context == null) return base.GetEditStyle(context);
            СобытиеНаКамере event_args = context.Instance as СобытиеНаКамере;
            // Only Детектор and Изменение_в_картинке get a drop-down; every other event type shows
            // no editor button.
            if (event_args != null && (event_args.Параметр == EEventType.Детектор || event_args.Параметр == EEventType.Изменение_в_картинке))
                return UITypeEditorEditStyle.DropDown;
            return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            СобытиеНаКамере event_args = context.Instance as СобытиеНаКамере;
            // EditValue excludes only the recording toggle and sound toggle types, which is a
            // narrower check than GetEditStyle makes.
            if (event_args == null || event_args.Параметр == EEventType.ВКЛ_ВЫКЛ_записи || event_args.Параметр == EEventType.ЗВУК_ВКЛ_ВЫКЛ)
                return base.EditValue(context, provider, value);

            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null)
            {
                IНазванияЗонДетектора названияЗонДетектора = event_args.НазванияЗонДетектора;
                if (названияЗонДетектора == null)
                    названияЗонДетектора = new НазванияЗонДетектораЗаглушка();
                // A null value becomes 0. A non-null value must be a boxed uint, or the unboxing
                // cast throws.
                uint зоны = (uint)(value != null ? (uint)value : 0);
                ВыборЗонДетектораДиалог contol = new ВыборЗонДетектораДиалог(названияЗонДетектора);
                contol.Зоны = зоны;
                contol.ЗоныИзменены += new ВыбраныЗоныHandler(dlg_ЗоныИзменены);
                ComboBoxСЛюбойХренью wrapper = new ComboBoxСЛюбойХренью();
                wrapper.Хрень = contol;
                // The Tag back-reference lets dlg_ЗоныИзменены reach the wrapper from the dialog
                // alone.
                contol.Tag = wrapper;
                // Called directly so the wrapper shows the starting zones before any change event
                // fires.
                dlg_ЗоныИзменены(contol, зоны);
                // Blocks until the drop-down closes, after which the dialog's final zones are
                // returned.
                edSvc.DropDownControl(wrapper);
                return contol.Зоны;
            }
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Builds the summary text from the zone value and the dialog's own zone names, so custom
        /// names appear in the text.
        /// </summary>
        void dlg_ЗоныИзменены(ВыборЗонДетектораДиалог sender, uint зоны)
        {
            string описаниеРежимовРаботыДетектора = ЗоныConverter.convertHelper(зоны, sender.НазванияЗонДетектора);
            ((ComboBoxСЛюбойХренью)sender.Tag).Text = описаниеРежимовРаботыДетектора;
        }
    }
}
