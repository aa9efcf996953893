/*
 * Opens a side dialog listing the clients connected to a single Сервер when its property is edited
 * in a grid. A multi-selection is refused with a logged warning, the dialog type follows the
 * server's protocol version, and the edited value is handed back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Editors
{
	public class ConnectedClientsEditor : UITypeEditor
	{
		/// <inheritdoc />
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc />
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || provider == null) 
				return base.EditValue(context, provider, value);
			
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
				return base.EditValue(context, provider, value);

			var logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));
			// With several objects selected, Instance is an array, so the editor logs a warning
			// and returns null instead of opening a dialog.
			if (context.Instance is Array) {
				if (logSystem == null)
					return base.EditValue(context, provider, value);
				var message = "Вы не можете просматривать список подключённх пользователей сразу для нескольких серверов.";
				logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Warning));
				return null;
			}
				
			var manager = (IДиалогManager)provider.GetService(typeof(IДиалогManager));
			if (manager == null)
				return null;

			var server = (Сервер)context.Instance;
			var loadFromPersonalSettings = server.СистемныеОбъекты.настройки.ПоказыватьКомандыОТК;
			// Protocol version 0 gets the older dialog; any other version gets
			// ConnectedClients2Dialog, which receives the ПоказыватьКомандыОТК setting.
			var dialog = server.Версия.ProtocolVersion == 0 
				? new ConnectedClientsDialog() 
				: new ConnectedClients2Dialog(loadFromPersonalSettings);
			// Tag carries the dialog manager into the dialog, and the callback passed below closes
			// the side dialog through the manager it is given.
			dialog.Tag = manager;
			dialog.Bind(server);
			manager.показатьДиалогСбоку(dialog, (s, m) => m.закрытьДиалогСбоку());
			return base.EditValue(context, provider, value);
		}
	}
}
