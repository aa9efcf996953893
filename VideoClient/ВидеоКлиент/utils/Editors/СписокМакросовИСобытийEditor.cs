/*
 * Opens the macros-and-events dialog for a single server through the system dialog manager, then
 * binds it to that server. A multi-selection is refused, and an error event is written to the log.
 * Apart from the early return when СистемныеОбъекты is missing, EditValue always returns null. Any
 * edits go through the dialog, not through the property value.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using vi;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.utils.Editors
{
    public class СписокМакросовИСобытийEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context,
          IServiceProvider provider, object value)
        {
            СистемныеОбъекты systemContext = (СистемныеОбъекты)provider.GetService(typeof(СистемныеОбъекты));
            if (systemContext == null)
                return value;

            // Several selected servers arrive as an array; this is refused, and the refusal is
            // logged rather than shown.
            if (context.Instance is Array)
            {
                string s = "Вы не можете редактировать события и макросы сразу нескольких серверов.";
                systemContext.logSystem.log_добавитьСобытие(new Событие(s, ТипСобытияEnum.Ошибка, null, null));
                return null;
            }
            Сервер server = context.Instance as Сервер;
            // Any instance that is not a Сервер ends editing with no dialog.
            if (server == null)
                return null;

            IHotKeysManager менеджерГорячихКлавиш = (IHotKeysManager)provider.GetService(typeof(IHotKeysManager));
            if (менеджерГорячихКлавиш == null)
                return null;

            МакросыИСобытияДиалог диалог = new МакросыИСобытияДиалог(systemContext.диалогManager, 
                менеджерГорячихКлавиш, systemContext.ObjectsInspector, systemContext.logSystem, systemContext.ServersManager);
            // The close callback only dismisses the dialog, and the server is bound after the show
            // call.
            systemContext.диалогManager.показатьДиалог(диалог, delegate(IДиалог sender, IДиалогManager m)
            {
                m.закрытьДиалог();
            });
            диалог.привязатьсяКСерверу(server);

            return null;
        }
    }
}
