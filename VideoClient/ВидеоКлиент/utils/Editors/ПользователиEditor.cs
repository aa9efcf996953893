/*
 * A modal editor that opens a side dialog for the users of one object or of a multi-selection.
 * Arrays of selected objects are wrapped in a UsersComposition, which is disposed when the
 * dialog's continuation runs. The value itself is returned unchanged, so changes are not passed
 * back through the return value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class ПользователиEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		
	    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	    {
	    	var системныеОбъекты = (СистемныеОбъекты)provider.GetService(typeof(СистемныеОбъекты));
	    	// Without system objects the method returns null, not the original value.
	    	if(системныеОбъекты == null)
	    		return null;
	    	
			var массивОбъектов = context.Instance as System.Array;
			
			UsersComposition composition = null;
			IОбъектСПользователями объект;
			// Each array element is cast to IОбъектСПользователями when the sequence is
			// enumerated, and an element of another type throws at that point.
			if(массивОбъектов != null)
				объект = composition = new UsersComposition(массивОбъектов.Cast<IОбъектСПользователями>());
			else 
				объект = context.Instance as IОбъектСПользователями;
	    	
			if(объект == null)
	    		return null;

	    	var диалог = new Dialogs.ПользователиDialog(объект, системныеОбъекты.logSystem);

			системныеОбъекты.диалогManager.показатьДиалогСбоку(диалог,
			(sender, m) 
			                                    =>
			                                    {
			                                    	// A composition exists only for array selections and
			                                    	// is disposed before the side dialog closes.
			                                    	if(composition != null)
			                                    		composition.Dispose();
			                                    	m.закрытьДиалогСбоку();
			                                    });
	    	return value;
	    }
	}
}
