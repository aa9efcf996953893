/*
 * Opens a side dialog for editing the ONVIF settings of the IP camera whose property is being
 * edited. It also passes the dialog manager a callback that saves the camera's ONVIF manager to
 * the server. It returns null when the context, provider or IP camera is missing, and returns the
 * original value when the dialog manager or log system service is unavailable.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using CommonControls.Dialogs;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using ВидеоКлиент.utils.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Editors
{
    public class OnvifCameraSettingsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// These fields hold the manager, dialog wrapper and dialog manager of the latest edit, and
        /// each EditValue call overwrites them.
        /// </summary>
        private IOnvifManager _onvifCameraManager;
        private OnvifCameraSettingsEditorViewWrapper _dialogWrapper;
        private CommonControls.Dialogs.IДиалогManager _диалогManager;
        private readonly NLog.Logger _logger = NLog.LogManager.GetLogger("Onvif");

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null)
                return null;
            if (provider == null)
                return null;
            var selectedIPCam = context.Instance as IPКамера;
            if (selectedIPCam == null)
                return null;

            _диалогManager = (CommonControls.Dialogs.IДиалогManager)provider.GetService(typeof(CommonControls.Dialogs.IДиалогManager));

            var logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));
            if (_диалогManager == null || logSystem == null)
                return value;

            _logger.Trace($"Запущено редактирование настроек камеры {selectedIPCam.IP}");
            _onvifCameraManager = selectedIPCam.OnvifCameraDispatcher.OnvifCameraManager;

            // The wrapper receives the camera's ChangeActiveCameraSettings method, so changes
            // reach the camera through it rather than through the return value.
            _dialogWrapper = new OnvifCameraSettingsEditorViewWrapper(_onvifCameraManager, selectedIPCam, selectedIPCam.ChangeActiveCameraSettings, logSystem);            
            // The camera's ONVIF info is loaded into the wrapper before the dialog is shown.
            _dialogWrapper.FillOnvifInfo();
            _диалогManager.показатьДиалогСбоку(_dialogWrapper, (диалог, manager) =>
            {
                selectedIPCam.OnvifCameraDispatcher.SaveOnvifManagerToServer();
            });
            // Null is returned after the dialog is shown; the edited value itself is not replaced
            // here.
            return null;
        }
    }
}
