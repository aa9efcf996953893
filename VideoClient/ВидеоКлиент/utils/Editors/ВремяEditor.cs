/*
 * Drop-down editor for a TimeSpan property that shows a time control, seeded with the current
 * value or zero when null, and returns what the control holds once the drop-down closes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;


namespace ВидеоКлиент.utils.Editors
{
	public class ВремяEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
			// Without the editor service the value comes back untouched.
			if( edSvc == null) return value;

			TimeControl timeBox = new TimeControl();
			timeBox.Value = value != null ? (TimeSpan)value : TimeSpan.Zero;

			edSvc.DropDownControl( timeBox);
			return timeBox.Value;
		}
	}
}
