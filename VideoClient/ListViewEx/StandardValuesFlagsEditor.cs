/*
 * Provides a drop-down editor for flag enums. It shows the converter's standard values in a
 * CheckedListBox with the zero member left out. Boxes are checked when their member name appears
 * in the current value's "g" format string. After the drop-down closes, the checked names are
 * joined with commas and parsed back into the enum, so combinations round-trip through Enum.Parse.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ListViewEx
{
	public class StandardValuesFlagsEditor : System.Drawing.Design.UITypeEditor
	{
		private TypeConverter convertor;
		private Type enumType;
		public StandardValuesFlagsEditor(TypeConverter convertor, Type enumType)
		{
			this.convertor = convertor;
			this.enumType = enumType;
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

			ICollection values = convertor.GetStandardValues(context);
			if (values == null || values.Count == 0)
				return value;

			CheckedListBox checkedListBox = new CheckedListBox();
			checkedListBox.CheckOnClick = true;

			object vz = null;
			try
			{
				// Finds the zero member so it can be skipped. If parsing fails, vz stays null and
				// no value is excluded.
				vz = Enum.Parse(enumType, "0");
			}
			catch{}

			string sval = Enum.Format(enumType, value, "g");

			foreach (object val in values)
			{
				if (!Object.Equals(val, vz))
				{
					// The "g" format lists set flags by name, for example "Read, Write". A member
					// named Read is therefore checked because its name occurs in that text.
					bool ch = sval.IndexOf(Enum.GetName(enumType, val)) >= 0;
					checkedListBox.Items.Add(convertor.ConvertTo(context, Application.CurrentCulture, val, typeof(string)), ch);
				}
			}

			service.DropDownControl(checkedListBox);

			string val1 = String.Empty;

			foreach (object obj in checkedListBox.CheckedItems)
			{
				object item = convertor.ConvertFrom(context, Application.CurrentCulture, obj);
				val1 += Enum.GetName(enumType, item) + ",";
			}
			// For example, checked Read and Write give "Read,Write". When nothing is checked, "0"
			// is used, which parses to the empty value. If parsing fails, the original value is
			// returned.
			val1 = val1.TrimEnd(',');
			if (val1 == String.Empty)
				val1 = "0";
			try
			{
				return Enum.Parse(enumType, val1);
			}
			catch{}
			return value;
		}
	}
}
