/*
 * Toggles SNMP trap sending for a Сервер through a two-item drop-down. The drop-down button
 * appears only when the server's SnmpTrapSettings.Exist is true. Choosing the first item sets
 * Enabled to true, and choosing the second sets it to false.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class SNMPTrapEditor : UITypeEditor
	{
		
		
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{	
			Сервер context_obj = context?.Instance as Сервер;
			bool enabled = context_obj?.SnmpTrapSettings.Exist == true;
			return enabled ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var instance = context?.Instance as Сервер;
			var service = (IWindowsFormsEditorService)provider?.GetService(typeof(IWindowsFormsEditorService));
			if (service == null ||instance == null) {
				return base.EditValue(context, provider, value);
			}
			System.Windows.Forms.ListBox lb = new System.Windows.Forms.ListBox();
			lb.Items.Add("Вкл");
			lb.Items.Add("Выкл");
			lb.SelectedIndexChanged += (sender, args) =>
				service.CloseDropDown();

			if (value != null) {
				lb.SelectedItem = value.ToString();
			}
			service.DropDownControl(lb);
			
			if (lb.SelectedIndex < 0) {
				return base.EditValue(context, provider, value);
			}
			// The choice is written straight into SnmpTrapSettings, and the edited property gets
			// back its original value.
			var state = lb.SelectedIndex == 0;
			instance.SnmpTrapSettings.Enabled = state;
			return value;
		}
	}
}
