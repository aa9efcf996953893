/*
 * Edits a camera event's zones and event type in a drop-down dialog and writes the results back
 * into the same arguments object. It hides the zone part when the event source, found by its
 * marker through the server-dispatcher service from the context, is an IP camera. Without an
 * editor service, or with a value of another type, it defers to the base editor.
 */
using System;
using System.Drawing.Design;
using ВидеоКлиент.Imp;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs.События;
using packetParser;
using ВидеоКлиент.Imp.События;
using System.ComponentModel;

namespace ВидеоКлиент.utils.Editors.События
{
    public class АргументыСобытияДляКамерыEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            АргументыСобытияДляКамеры камерные_события = value as АргументыСобытияДляКамеры;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            ДиспетчерСерверов диспетчерСерверовuiObj = (ДиспетчерСерверов)context.GetService(typeof(ДиспетчерСерверов));
            if (edSvc != null && камерные_события != null)
            {
                bool ПоказатьЗоны = true;
                // If the dispatcher service is missing or the marker does not resolve to a video
                // input, zones stay visible.
                if (диспетчерСерверовuiObj != null)
                {//Для IP-камеры зоны не показываем
                    Видеовход видеоВходdest = Helpers.найтиОбъектПоМаркеру(диспетчерСерверовuiObj, null, камерные_события.МаркерИсточника, false) as Видеовход;
                    if (видеоВходdest != null && видеоВходdest is IPКамера)
                        ПоказатьЗоны = false;
                }

                IНазванияЗонДетектора названияЗонДетектора = камерные_события.НазванияЗонДетектора;
                // The stub guarantees that the dialog always receives a non-null names provider.
                if (названияЗонДетектора == null)
                    названияЗонДетектора = new НазванияЗонДетектораЗаглушка();

                АргументыСобытияДляКамерыДиалог контрол = new АргументыСобытияДляКамерыДиалог(названияЗонДетектора);
                контрол.Зоны_Visible = ПоказатьЗоны;
                контрол.Зоны = камерные_события.Зоны;
                контрол.Событие = камерные_события.Параметр;
                // DropDownControl blocks until the drop-down closes, so the reads below see the
                // user's final choice.
                edSvc.DropDownControl(контрол);
                // The incoming object is modified in place and returned, not replaced.
                камерные_события.Зоны = контрол.Зоны;
                камерные_события.Параметр =контрол.Событие;
                return камерные_события;
            }
            return base.EditValue(context, provider, value);
        }
    }
}
