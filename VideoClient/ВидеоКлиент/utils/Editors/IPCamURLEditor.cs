/*
 * Offers a drop-down of the URL variants described for the edited camera's model and returns the
 * URL string of the chosen entry.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using vi;
using ВидеоКлиент.Imp;
using System.Windows.Forms;
using System.Linq;

namespace ВидеоКлиент.utils.Editors
{
	public class IPCamURLEditor : UITypeEditor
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
			IPCamDescription description = null;
			var collection = context.Instance as System.Collections.ICollection;
			// For a multi-selection, the list is built only when every camera has the same Model
			// as the first one. Otherwise, as with an empty collection or a non-camera instance,
			// the value is returned unchanged.
			if (collection != null && collection.Count > 0) {
				var firstCam = collection.Cast<IPКамера>().First();
				if (collection.Cast<IPКамера>().All(camera => camera.Model == firstCam.Model))
					description = firstCam.Description;
			}
			else {
				var item = context.Instance as IPКамера;
				if (item != null)
					description = item.Description;
			}
			if(description == null)
			{
				return base.EditValue(context, provider, value);
			}

			// The service is kept in Tag so the handler can close the drop-down as soon as an item
			// is chosen.
			var list = new ListBox {Tag = service};
			list.SelectedIndexChanged += (sender, args) => ((IWindowsFormsEditorService)((ListBox)sender).Tag).CloseDropDown();
			var currentCam = (string)value;
			var selectedIndex = -1;
			if (description.PossibleUrls != null) {
				foreach (var possibleUrl in description.PossibleUrls) {
					var index = list.Items.Add(possibleUrl);
					if (possibleUrl.URL == currentCam)
						selectedIndex = index;
				}	
			}
			else {
				// Without PossibleUrls, the model's single URL is wrapped so the selection can be
				// read the same way below.
				list.Items.Add(new IPCamURLDescription(description.URL));
				if (description.URL == currentCam)
					selectedIndex = 0;
			}
			list.SelectedIndex = selectedIndex;
			service.DropDownControl(list);
			return list.SelectedItem != null ? ((IPCamURLDescription)list.SelectedItem).URL : base.EditValue(context, provider, value);
		}
	}
}
