/*
 * A drop-down number picker that limits the camera number to 0..255. Values outside the range are
 * clamped first, so 300 shows as 255 and -5 as 0. A null value starts at 0. The result is always
 * returned as an int.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Редактор номеров воспроизведения камер для Ориона
	/// </summary>
	public class НомерКамерыВОрионе_Editor : UITypeEditor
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
			var min = 0;
			var max = 255;
			numericUpDown.Minimum = min;
			numericUpDown.Maximum = max;
			int x = value != null ? Math.Max(Math.Min((int)value, max), min) : min;
			numericUpDown.Value = x;
			служебныйНабор.DropDownControl(numericUpDown);
			return (int)numericUpDown.Value;
		}
	}
}
