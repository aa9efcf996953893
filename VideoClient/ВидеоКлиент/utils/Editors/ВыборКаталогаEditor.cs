/*
 * Modal editor that opens a folder-choice side dialog for one or several selected objects and
 * passes them all to the dialog together with the log system. The system-objects service supplies
 * the log and the dialog manager; without it the value is returned unchanged. The editor itself
 * returns the value as it received it.
 */
using ВидеоКлиент.Imp;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using vi;
using ВидеоКлиент.utils.Dialogs;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
	public class ВыборКаталогаEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// With no context, or when the property is read-only, no edit button is shown.
			if( context == null || context.PropertyDescriptor.IsReadOnly)
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var СистемныеОбъекты = (СистемныеОбъекты)provider.GetService( typeof(СистемныеОбъекты));
			if( СистемныеОбъекты == null) return value;

			var объекты = new ArrayList();
			// A multi-selection arrives as an array and is spread into the list.
			if( context.Instance is System.Array) 
				объекты.AddRange( (System.Array)context.Instance);
			else 
				объекты.Add( context.Instance);

			var диалог = new ВыборПутиЭкспортаДиалог( объекты, СистемныеОбъекты.logSystem);
			диалог.Text = "Выберете папку.";
			СистемныеОбъекты.диалогManager.показатьДиалогСбоку( диалог, (sender, m) => m.закрытьДиалогСбоку());

			if( value != null)
				диалог.Путь = value.ToString();

			return value;
		}
	}
}
