/*
 * Provides a property-grid drop-down that lists the converter's standard values in a ComboBox as
 * strings in the current culture. The selected position is mapped back to the original value
 * object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ListViewEx
{
	public class StandardValuesEditor : UITypeEditor
	{
		TypeConverter convertor;

		public StandardValuesEditor(TypeConverter convertor)
		{
			this.convertor = convertor;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
				return value;

			// When there is no editor service or no standard values, the incoming value is
			// returned unchanged.
			ICollection values = convertor.GetStandardValues(context);
			if (values == null || values.Count == 0)
				return value;

			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (object val in values)
				comboBox.Items.Add(convertor.ConvertTo(context, Application.CurrentCulture, val, typeof(string)));
			// Preselection matches by string; if the current value's text is not among the items,
			// nothing is selected.
			comboBox.SelectedItem = convertor.ConvertTo(context, Application.CurrentCulture, value, typeof(string));

			service.DropDownControl(comboBox);

			if (comboBox.SelectedIndex < 0)
				return value;
			// The combo items were added in the same enumeration order as values, so SelectedIndex
			// addresses the matching original value. Copying into an ArrayList gives that indexed
			// access.
			return new ArrayList(values)[comboBox.SelectedIndex];
		}
	}
}
