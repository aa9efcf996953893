/*
 * Opens a side dialog with one server's time zones from the property grid. It needs a log service,
 * the dialog manager and the forms editor service from the provider, and the property value itself
 * is not replaced by this editor.
 */
using CommonControls.Dialogs;
using System;
using ВидеоКлиент.Imp;
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms.Design;
using vi;

namespace ВидеоКлиент.utils.Editors
{
	public class ВременнаяЗонаEditor : UITypeEditor
	{
		private IДиалогManager диалогManager = null;

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var log = (ILogSystem)provider.GetService( typeof( ILogSystem));
			if( log == null) return value;

			// не поддерживается работа с коллекцией серверов
			if( context.Instance is System.Array || value == null) 
			{
				string message = @"Вы не можете редактировать список временных зон сразу для нескольких серверов.";
				log.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.WARNING));
				return value;
			}

			Сервер сервер = context.Instance as Сервер;
			if( сервер == null) return value;

			диалогManager = (IДиалогManager)provider.GetService( typeof( IДиалогManager));
			if( диалогManager == null) return value;

			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
			if( edSvc == null || value == null) return null;

			var диалог = new ВременнаяЗонаDialog( сервер);
			// The callback closes the side dialog through the same manager.
			диалогManager.показатьДиалогСбоку( диалог, ( s, m) => m.закрытьДиалогСбоку());

			return value;
		}
	}
}
