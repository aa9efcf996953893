/*
 * Edits the ONVIF PTZ preset argument of a КомандаPTZ by fetching the camera's presets and showing
 * them in a drop-down dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.utils.Dialogs.Макросы;
using vi;

namespace ВидеоКлиент.utils.Editors
{
	public class КомандаOnvifPTZ_ЗначениеEditor: UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (service == null)
				return value;

			КомандаPTZ instance;
			if ((instance = context?.Instance as КомандаPTZ) == null)
				return value;

			var presetList = LoadPresetsList(instance);
			// A missing service, a non-КомандаPTZ instance or an empty preset list each leave the
			// value unchanged.
			if (presetList == null || presetList.Count == 0)
				return value;
			
			var args = (OnvifPTZArgs)value;

			// A missing value starts from a null token, with both numeric settings at 1.
			if (args == null)
				args = new OnvifPTZArgs(null, 1, 1);

			var control = new КоммандаOnvifPTZ_ЗначениеДиалог(presetList) {
				Token = args.Token,
				Блокировка = args.Блокировка,
				Приоритет = args.Приоритет
			};

			service.DropDownControl(control);
			// A new OnvifPTZArgs is built from the dialog state every time, even when nothing was
			// changed.
			return new OnvifPTZArgs(control.Token, control.Блокировка, control.Приоритет);
		}

		/// <summary>
		/// Presets are read only for an IPКамера whose Enabled_IPPTZ is an ONVIF kind and which has
		/// a dispatcher. The call blocks on Result, with a token that cancels after 8 seconds. Any
		/// exception, cancellation included, leaves the result null.
		/// </summary>
		private static System.Collections.Generic.ICollection<Imp.Onvif.OnvifPTZPreset> LoadPresetsList(КомандаPTZ instance)
		{
			System.Collections.Generic.ICollection<Imp.Onvif.OnvifPTZPreset> presetList = null;
			var ipCam = instance.Камера as IPКамера;
			if (ipCam != null && ipCam.Enabled_IPPTZ.IsKindOfOnvif() && ipCam.OnvifCameraDispatcher != null)
			{
				using (var cancellationTokenSource = new CancellationTokenSource())
				{
					cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(8));
					try
					{
						presetList = ipCam.OnvifCameraDispatcher.OnvifCameraManager.OnvifPTZManager.GetPresetsAsync(true, cancellationTokenSource.Token).Result;
					}
					catch (Exception)
					{
					}
				}
			}

			return presetList;
		}
	}
}
