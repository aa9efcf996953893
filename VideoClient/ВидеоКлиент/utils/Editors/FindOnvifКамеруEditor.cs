/*
 * Lets the user pick a discovered ONVIF device for an IPКамера and copies that device's settings
 * onto the camera. EditValue gathers the dialog manager and log system, stores the log system in a
 * field and opens OnvifCamerasFinderView with OnSelectOnvifCamera as its callback. The edit itself
 * returns null, and the camera changes only when that callback runs. The callback validates the
 * chosen device, then writes the media type, address, account, ports and stream URLs, logging a
 * warning when a check fails.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Net;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils.Dialogs;
using vi;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
	public class FindOnvifКамеруEditor: UITypeEditor
	{
		/// <summary>
		/// Set by EditValue before the dialog is shown. VerifyInputData and OnSelectOnvifCamera log
		/// through this field, so the callback must not run before EditValue has been called.
		/// </summary>
		ILogSystem _logSystem;
		
		/// <summary>
		///     Возвращает способ отображения редактора свойств
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		string PrepareStreamURI(string fullUri, string rtspPort)
		{
			var firstCharIndex = fullUri.IndexOf(":" + rtspPort, StringComparison.Ordinal);
			if (firstCharIndex < 0)
			{
				Uri parsedUri;
				if (Uri.TryCreate(fullUri, UriKind.Absolute, out parsedUri))
					return parsedUri.PathAndQuery.TrimStart('/');
				return fullUri;
			}
			var resultString = fullUri.Remove(0, firstCharIndex + rtspPort.Length + 2);
			return resultString;
		}
		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{			
			//Тут получаем всевозможные сервисы, необходимисе для работы
			if (context == null)
				return null;
			
			if (provider == null)
				return null;
			
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (service == null)
				return value;
			
			var dialogManager = (IДиалогManager)provider.GetService(typeof(IДиалогManager));

			var logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));
			
			if (dialogManager == null || logSystem == null)
				return value;
			
			// Only a single IPКамера opens the dialog; any other instance, including a
			// multi-selection array, returns null.
			var selectedIPCam = context.Instance as IPКамера;
			
			if (selectedIPCam == null)
			{
				return null;
			}
			
			//Создаём диалог
			var onvifScanningDialog = new OnvifCamerasFinderView(selectedIPCam.Сервер.OnvifServerInteractionManager, selectedIPCam, logSystem, dialogManager, OnSelectOnvifCamera, new NetworkCredential("", ""), selectedIPCam.ПорядковыйНомер);
			
			_logSystem = logSystem;
			
			//Показываем диалог
			dialogManager.показатьДиалогСбоку(onvifScanningDialog, (s, m) => { });

			return null;
		}

		/// <summary>
		/// Checks the camera, the manager, the device info and then compliance, in that order, and
		/// logs a warning for the first failure only.
		/// </summary>
		bool VerifyInputData(IPКамера selectedIPCam, IOnvifManager selectedCameraManager)
		{
			if (selectedIPCam == null)
			{
				_logSystem.log_добавитьСобытие(new Событие("Добавление onvif-камеры не выполнено: не выбрана камера", ТипСобытияEnum.Warning));
				return false;
			}
			
			if (selectedCameraManager == null)
			{
				_logSystem.log_добавитьСобытие(new Событие("Добавление onvif-камеры не выполнено: не подхвачены настройки камеры", ТипСобытияEnum.Warning));
				return false;
			}
			
			if(selectedCameraManager.OnvifDeviceManager == null)
			{
				_logSystem.log_добавитьСобытие(new Событие("Добавление onvif-камеры не выполнено: отсутствует информация onvif", ТипСобытияEnum.Warning));
				return false;
			}
			
			if (selectedCameraManager.OnvifDeviceManager.IsCompliant == false)
			{
				_logSystem.log_добавитьСобытие(new Событие("Добавление onvif-камеры не выполнено: отсутствует информация о возможностях камеры", ТипСобытияEnum.Warning));
				return false;
			}
			return true;
		}
		
		void OnSelectOnvifCamera(IPКамера selectedIPCam, IOnvifManager newOnvifCameraManager, StreamUriDescriptor firstThreadStreamUri, StreamUriDescriptor secondThreadStreamUri, string eventsUri)
		{
			if (!VerifyInputData(selectedIPCam, newOnvifCameraManager))
				return;
			
			selectedIPCam.OnvifCameraDispatcher.OnvifCameraManager = newOnvifCameraManager;
            selectedIPCam.MediaType = newOnvifCameraManager.OnvifDeviceManager.Events_PullPointSupport ? IPCamMediaType.Onvif_PullPoint : IPCamMediaType.onvif;
            selectedIPCam.IPDirectly = IPAddress.Parse(newOnvifCameraManager.Uri.Host);
			
			SetAccountToIPCamera(selectedIPCam, newOnvifCameraManager.OnvifAccount);
			
			selectedIPCam.PortOnvif = newOnvifCameraManager.Uri.Port;
			// PortRTSP must be assigned before the URLs below, because PrepareStreamURI strips
			// that port from them. A device without an RTSP port leaves the camera's existing port
			// in use.
			if (newOnvifCameraManager.OnvifDeviceManager.RTSPPort != null)
				selectedIPCam.PortRTSP = (int) newOnvifCameraManager.OnvifDeviceManager.RTSPPort;
			if (newOnvifCameraManager.OnvifDeviceManager.HTTPPort != null)
				selectedIPCam.PortForAudio = (int) newOnvifCameraManager.OnvifDeviceManager.HTTPPort;

			// Returning here keeps the settings already written above but leaves URL, URL2 and the
			// events URL untouched.
			if (firstThreadStreamUri == null)
			{
				_logSystem.log_добавитьСобытие(new Событие("Ошибка получения URL первого потока", ТипСобытияEnum.Warning));
				return;
			}
			
			selectedIPCam.URL = PrepareStreamURI(firstThreadStreamUri.Uri, selectedIPCam.PortRTSP.ToString());
            if (secondThreadStreamUri != null)
            {
            	selectedIPCam.URL2 = PrepareStreamURI(secondThreadStreamUri.Uri, selectedIPCam.PortRTSP.ToString());
            }

            if (eventsUri != null)
            selectedIPCam.OnvifEventsUrl = eventsUri;
            
        }

		/// <summary>
		/// The account is copied only when both the user name and the password are non-null;
		/// otherwise the camera keeps its current account.
		/// </summary>
		static void SetAccountToIPCamera(IPКамера selectedIPCam, NetworkCredential onvifAccount)
		{
			if (onvifAccount.UserName != null && onvifAccount.Password != null)
			{
			    selectedIPCam.УчётнаяЗапись.Имя = onvifAccount.UserName;
			    selectedIPCam.УчётнаяЗапись.Пароль = onvifAccount.Password;
			}
		}

	}
}
