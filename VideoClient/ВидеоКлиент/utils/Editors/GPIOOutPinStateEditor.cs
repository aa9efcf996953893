/*
 * Edits an on/off pin state through a two-item drop-down list, where the first item maps to true
 * and the second to false. Choosing an item closes the drop-down at once.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using vi;

namespace ВидеоКлиент.utils.Editors
{
	public class GPIOOutPinStateEditor : UITypeEditor
	{
		
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{	
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if(service == null)
			{
				return base.EditValue(context, provider, value);
			}
			
			var lb = new System.Windows.Forms.ListBox();
			lb.Items.Add("Вкл");
			lb.Items.Add("Выкл");
			lb.SelectedIndexChanged += (sender, args) =>
			{
				service.CloseDropDown();
			};
			
			// An item is preselected only when the string form of value equals one of the item
			// texts.
			if (value != null)
			{
				lb.SelectedItem = value.ToString();
			}
			
			service.DropDownControl(lb);
			// Closing the list without a selection returns the original value.
			if(lb.SelectedIndex < 0)
			{
				return base.EditValue(context, provider, value);
			}
			
			return lb.SelectedIndex == 0 ;
		}
	}
}
