/*
 * Offers the IP camera model as a drop-down tree grouped by brand. Entries come from two sources:
 * the IPCamDescriptionList service, filtered by the edited camera's server version, and the
 * IPCamModelType enum values, whose group comes from GetBrand. Each selectable node carries an
 * IPCamDescription in Tag, and the chosen node's Index becomes the returned model. Internal models
 * are greyed out and, like group nodes without a Tag, cannot be picked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class IPCamModelEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{			
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if(service == null) {
				return base.EditValue(context, provider, value);
			}

			// Version stays null when no IPКамера is found. With a multi-selection, the first
			// camera's server decides which models are listed.
			ВерсияСервера version = null;
			var collection = context.Instance as System.Collections.ICollection;
			var sample = collection != null 
				? collection.OfType<IPКамера>().FirstOrDefault() 
				: context.Instance as IPКамера;
			if (sample != null)
				version = sample.Сервер.Версия;

			var c = new TreeView();
			c.HandleCreated += (sender, args) => c.Height = 250;
			// The current model as an int, or -1 when value is not an IPCamModelType, so that
			// nothing matches it.
			var list = value is IPCamModelType ? (int)(IPCamModelType)value : -1;
			TreeNode selectedNode = null;
			var descriptionList = (IPCamDescriptionList) context.GetService(typeof(IPCamDescriptionList));
			foreach (var item in descriptionList.Where(desc => desc.Supported(version)))
			{
				// Groups are looked up by key, and the key is the brand text, so all descriptions
				// of one brand share one top-level node.
				var group = c.Nodes.Find(item.Brand, false).FirstOrDefault() ?? c.Nodes.Add(item.Brand, item.Brand);
				// A description with no Name is represented by its group node itself.
				var node = string.IsNullOrEmpty(item.Name) ? group : group.Nodes.Add(item.Name, item.Name);
				node.Tag = item;
				node.ForeColor = ((IPCamModelType)item.Index).IsInternal() ? SystemColors.GrayText : SystemColors.ControlText;
				if (item.Index == list)
					selectedNode = node;
			}
			var converter = context.PropertyDescriptor != null
				? context.PropertyDescriptor.Converter
				: null;
			foreach (var model in Enum.GetValues(typeof(IPCamModelType)).Cast<IPCamModelType>().Where(model => model.Supported(version, descriptionList)).OrderBy(model => converter != null ? converter.ConvertToString(context, model) : model.ToString())) {
				var brand = GetBrand(model);
				var group = c.Nodes.Find(brand, false).FirstOrDefault() ?? c.Nodes.Add(brand, brand);
				var s = converter != null 
					? converter.ConvertToString(context, model)
					: model.ToString();
				// When the display text equals the brand (ignoring case) and the group has no
				// children yet, the group node itself stands for the model; otherwise a child node
				// is added.
				var node = (string.Equals(s, brand, StringComparison.InvariantCultureIgnoreCase) && group.Nodes.Count == 0) ? group : group.Nodes.Add(s);
				// Nodes that already hold a description, such as a group reused from the first
				// loop, keep it; every other node gets one built from the enum value.
				if(node.Tag == null)
					node.Tag = new IPCamDescription { Index = (int)model, Brand = brand, Name = s};
				if ((int)model == list)
					selectedNode = node;
			}
			c.Sort();
			// When nothing matches the current value, a placeholder node without a Tag is added
			// and selected, so the tree still shows a selection.
			if (selectedNode == null)
				selectedNode = c.Nodes.Add("Неизвестная модель. Обновите ПО.");
			c.SelectedNode = selectedNode;
			selectedNode.EnsureVisible();
			// These handlers are attached after the initial selection, so the placeholder or an
			// internal model can appear selected at first. From then on, nodes without a
			// description and internal models are refused.
			c.BeforeSelect += (sender, args) =>
			{
				var tag = (IPCamDescription) args.Node.Tag;
				if (tag == null || ((IPCamModelType)tag.Index).IsInternal())
					args.Cancel = true;
			};
			c.AfterSelect += (sender, args) =>
			{
				if (args.Node?.Tag != null)
					service.CloseDropDown();
			};
			service.DropDownControl(c);

			// Closing on an allowed node returns its model. If the selected node has no Tag, as
			// with the placeholder, the original value is returned.
			var selected = (IPCamDescription)c.SelectedNode?.Tag;
			if (selected != null)
				return (IPCamModelType)selected.Index;
			return base.EditValue(context, provider, value);
		}

		/// <summary>
		/// Maps enum values to brand group names. Some names are returned from separate cases, so
		/// those models merge into one group, and every unlisted value gets the default name and
		/// shares a single group.
		/// </summary>
		static string GetBrand(IPCamModelType model)
		{
			switch (model) {
				case IPCamModelType.unknown:
				case IPCamModelType.multicast:
				case IPCamModelType.rtspСтрим:
				case IPCamModelType.avigilon:
					return "Неизвестная";
				case IPCamModelType.axisQ1755:
				case IPCamModelType.axisQ1790:
				case IPCamModelType.axisMQ1775_BE:
				case IPCamModelType.axisQ3515_LVE:
				case IPCamModelType.axisQ3517_LVE:
				case IPCamModelType.axisQ1775:
				case IPCamModelType.axisQ1928:
				case IPCamModelType.axisQ1795:
					return "AXIS";
				case IPCamModelType.iqinvision50:
					return "IQ";
				case IPCamModelType.garnelioRMP:
					return "Garnelio";
				case IPCamModelType.hikivisionDS2CD8254F_EGelevator:
				case IPCamModelType.hikivisionIDS2CD6412FWDIA:
					return "HikVision";
				case IPCamModelType.samsungSND3080:
					return "Samsung";
				case IPCamModelType.dynacolorPT3620SD:
					return "Dynacolor";
				case IPCamModelType.bewardD31:
				case IPCamModelType.bewardD53:
					return "Beward";
				case IPCamModelType.MD6663:
					return "MicroDigital";
				case IPCamModelType.bricom_BVM_365V_IRT:
					return "BrickCom";
				case IPCamModelType.panasonic_WV_SUD668:
					return "Panasonic";
				case IPCamModelType.evidence_IR3MPMiniIntercomV2:
					return "Evidence";
				case IPCamModelType.rviIPC13VF:
				case IPCamModelType.rviIP4V:
				case IPCamModelType.rviIPC11:
				case IPCamModelType.rviIPC111:
					return "RVi";
				case IPCamModelType.ganzZN4MVC360:
					return "GANZ";
				case IPCamModelType.acti:
					return "ACTi";
				case IPCamModelType.huntHMC200:
					return "Hunt";
				case IPCamModelType.j2000_ZG_IPCB6300VF:
				case IPCamModelType.j2000_DTV108vzoom:
				case IPCamModelType.j2000_ST2000fx:
					return "J2000";
				case IPCamModelType.sunell_SN_PTZ3326IRE:
				case IPCamModelType.sunell_SN_PTZ2036:
					return "Sunell";
				case IPCamModelType.etrovisionEV_10N20_434H:
					return "Etrovision";
				case IPCamModelType.evidenceAPIX_2_0MP:
					return "Evidence";
				case IPCamModelType.sonyBRC_300_P:
					return "Sony";
				case IPCamModelType.zenroRix_IPC_670virtualPTZ12x:
					return "zenroRix";
				case IPCamModelType.itxISR_360MNW:
					return "ITX";
				case IPCamModelType.ltv_LPB_1362:
					return "LTV";
				case IPCamModelType.everFocus_EPIP_720WIRm:
				case IPCamModelType.everFocus_EPPZ127MIR:
					return "EverFocus";
				case IPCamModelType.surveonCAM5632:
					return "Surveon";
				case IPCamModelType.s3VisionS3_IPC_ZIR360I:
					return "3S Vision";
				case IPCamModelType.lanthTDN408D_56IRWQ:
					return "Samsung";
				default:
					return "";
			}
		}
		
	}
}
