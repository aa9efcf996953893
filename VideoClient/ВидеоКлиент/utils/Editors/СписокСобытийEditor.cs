/*
 * Property-grid modal editor that opens the event list dialog for one Сервер beside the main form.
 * It returns the incoming value unchanged rather than an edited one. A multi-server selection is
 * refused with a logged error event and a null result. Non-server instances also get null.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.utils.Editors
{
	public class СписокСобытийEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object value)
		{
			// When several servers are selected, the instance arrives as an array.
			if (context.Instance is Array)
			{
				string message =
					"Вы не можете редактировать" +
					" список событий сразу для нескольких" +
					" серверов.";
				ВидеоКлиент.главнаяФорма.ГлавнаяФорма.log_добавитьСобытие(new vi.Событие(
					message, vi.ТипСобытияEnum.ОБНАРУЖЕНА_ОШИБКА_ПРИ_ИЗМЕНЕНИИ_НАСТРОЙКИ));
				return null;
			}
			Сервер сервер = context.Instance as Сервер;
			if (сервер == null)
			{
				return null;
			}
			IДиалогManager editorService = (IДиалогManager)provider.GetService(
				typeof(IДиалогManager));
			if (editorService != null)
			{
				СписокСобытийДиалог dialog = new СписокСобытийДиалог();
				dialog.MessageBoxManager = editorService;
				// The services the dialog's lists use, as the macros and events dialog hands them.
				var система = (СистемныеОбъекты)provider.GetService(typeof(СистемныеОбъекты));
				dialog.HotKeysManager = (IHotKeysManager)provider.GetService(typeof(IHotKeysManager));
				// If the provider returns no СистемныеОбъекты, this line throws
				// NullReferenceException.
				dialog.LogSystem = система.logSystem;
				dialog.ObjectsInspector = система.ObjectsInspector;
				dialog.ImageList = система.ObjectsInspector.ImageList;
				dialog.ДиспетчерСерверов = система.ServersManager;
				// Init is called only after every service property is set. The dialog is shown
				// before it is bound to the server, and closing it runs продолжение.
				dialog.Init();
				editorService.показатьДиалогСбоку(dialog, продолжение);
				dialog.привязатьсяКСерверу(сервер);
			}
			return value;
		}

		private void продолжение(IДиалог sender, IДиалогManager m)
		{
			ВидеоКлиент.главнаяФорма.ГлавнаяФорма.закрытьДиалог();
		}
	}
}
