/*
 * Drop-down editor for server time that edits hours, minutes and seconds in a dialog and returns
 * the new TimeSpan. With several objects selected, the first server's time is the starting point
 * unless the value itself is a TimeSpan.
 */
using ВидеоКлиент.Imp;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
	public class ВремяНаСервереEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			TimeSpan время = TimeSpan.Zero;

			if( context.Instance is System.Array) 
			{
				object obj = ((System.Array)context.Instance).GetValue( 0);
				if( obj is Сервер)
					время = ((Сервер)obj).Время;
			}

			if( value is TimeSpan)
				время = (TimeSpan)value;

			// A zero time leaves nothing to start from, so the value passes through unedited.
			if( время == TimeSpan.Zero) return value;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if( edSvc != null)
			{
                var диалог = new ВремяDialog();
                диалог.Часы = время.Hours;
                диалог.Минуты = время.Minutes;
                диалог.Секунды = время.Seconds;
				edSvc.DropDownControl( диалог);
                var результат = new TimeSpan(диалог.Часы,
                                             диалог.Минуты,
                                             диалог.Секунды);
                // Compares whole seconds, so an unchanged time returns TimeSpan.Zero rather than
                // the time itself: keeping 10:15:30 gives zero.
                if ((int)результат.TotalSeconds == (int)время.TotalSeconds)
                    return TimeSpan.Zero;
				return результат;
			}
			return value;
		}
	}
}
