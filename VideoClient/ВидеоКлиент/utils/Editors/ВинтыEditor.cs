/*
 * Opens the server's media dialog as a modal property editor and returns the value unchanged. When
 * several servers are selected it logs a warning instead.
 */
using System;
using ВидеоКлиент.Imp;
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Dialogs;
using vi;
using CommonControls.Dialogs;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors
{
	public class ВинтыEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}


		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A multi-selection arrives as an array; it returns null either way, silently if there
			// is no log service.
			if( context.Instance is System.Array) 
			{
				var log = (ILogSystem)provider.GetService( typeof( ILogSystem));
				if( log == null) return null;
				string message = @"Вы не можете просматривать список носителей сразу для нескольких серверов.";
				log.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.WARNING));
				return null;
			}

			var сервер = (Сервер)context.Instance;
			сервер.ПоказатьДиалогНосителей();
			return value;
		}
	}
}
