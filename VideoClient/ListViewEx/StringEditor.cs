/*
 * Provides a drop-down TextBox that edits any value as free text. It always returns the text as a
 * string, even when the text is unchanged or the original value was not a string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ListViewEx
{
	public class StringEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
				return value;

			TextBox textBox = new TextBox();

			// A null value starts with an empty box.
			if (value != null)
				textBox.Text = value.ToString();
			service.DropDownControl(textBox);

			return textBox.Text;
		}
	}
}
