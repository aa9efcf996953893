/*
 * Opens the Garnelio parameter dialog in the side panel for one IP camera or a multiple selection.
 * The editor button is offered only when at least one selected camera is connected without a
 * connection error; otherwise the edit style is None. The dialog receives the Garnelio parameters
 * of every selected Garnelio camera, together with the log and the provider. The property value is
 * returned unchanged.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using CommonControls.Dialogs;
	using vi;
	using ВидеоКлиент.utils.Dialogs;
	using ВидеоКлиент.Imp;

	public class ПараметрыGarnelioEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			foreach (var o in getValues(context))
				if (o.Камера.Connected && !o.Камера.ConnectError)
					return UITypeEditorEditStyle.Modal;
			return UITypeEditorEditStyle.None;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Both the editor service and the dialog manager and log are required. If any is
			// missing, the value is returned without opening a dialog.
			if ((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) == null)
				return value;
			var panel = (IДиалогManager)provider.GetService(typeof(IДиалогManager));
			var log = (ILogSystem)provider.GetService(typeof(ILogSystem));
			if (panel == null || log == null)
				return value;

			var dlg = new ПараметрыGarnelioDialog(getValues(context), log, provider);
			dlg.Tag = panel;
			panel.показатьДиалогСбоку(dlg, (s, m) => m.закрытьДиалогСбоку());
			return value;
		}

		/// <summary>
		/// A single IP camera always contributes its parameters. In a collection, only IP cameras
		/// whose model is Garnelio are used.
		/// </summary>
		private ПараметрыGarnelioImp[] getValues(ITypeDescriptorContext context)
		{
			// An empty array is returned when there is no context or no Garnelio camera in the
			// selection.
			var result = new ПараметрыGarnelioImp[0];
			if (context == null)
				return result;
			if (context.Instance is ICollection)
			{
				var col = new ArrayList();
				foreach (var o in (ICollection)context.Instance)
				{
					var cam = o as IPКамера;
					if (cam == null)
						continue;
					// Non-Garnelio cameras in a multiple selection are skipped.
					if (IPCamModelHelper.IsGarnelio(cam.Model))
						col.Add(cam.ПараметрыGarnelio);
				}
				result = (ПараметрыGarnelioImp[])col.ToArray(typeof(ПараметрыGarnelioImp));
			}
			else if (context.Instance is IPКамера)
			{
				result = new[] { ((IPКамера)context.Instance).ПараметрыGarnelio };
			}

			return result;
		}
	}
}
