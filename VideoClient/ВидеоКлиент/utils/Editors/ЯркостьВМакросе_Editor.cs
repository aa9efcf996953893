/*
 * Drop-down number pickers for brightness in a macro, limited to -127..127. Values outside the
 * range are clamped, so 200 becomes 127 and -300 becomes -127. A null value starts at 0. The
 * contrast editor inherits this behaviour unchanged and therefore uses the same range.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel;

	/// <summary>
	/// Yarkost' v Mkrose
	/// </summary>
	public class ЯркостьВМакросе_Editor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService служебныйНабор = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (служебныйНабор == null)
				return value;

			var numericUpDown = new NumericUpDown();
			numericUpDown.Minimum = -127;
			numericUpDown.Maximum = 127;
			int x = value != null ? Math.Max(Math.Min((int)value, 127), -127) : 0;
			numericUpDown.Value = x;
			служебныйНабор.DropDownControl(numericUpDown);
			return (int)numericUpDown.Value;
		}
	}

	/// <summary>
	/// Kontrast v Mkrose
	/// </summary>
	public class КонтрастВМакросе_Editor : ЯркостьВМакросе_Editor
	{
	}

}
