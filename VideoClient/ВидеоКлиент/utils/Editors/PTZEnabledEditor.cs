/*
 * Drop-down property editor that lets a user switch PTZ control on or off for an IP camera.
 * EditValue gets the drop-down service, dialog manager and log from the provider, then asks the
 * ONVIF resolver for a WPF editor wired with two callbacks: one writes the flag onto the camera,
 * the other saves the ONVIF manager to the server. The WPF element is wrapped in an ElementHost
 * and shown through DropDownControl, which blocks until the drop-down closes. Changes reach the
 * camera through the callbacks rather than through the return value.
 */
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Integration;
using CommonControls.Dialogs;
using vi;

namespace ВидеоКлиент.utils.Editors
{
    class PTZEnabledEditor : UITypeEditor
    {
        /// <summary>
        /// Fetched again from the provider on every EditValue call.
        /// </summary>
        IДиалогManager _диалогManager;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Null context, null provider or a non-camera instance all end the edit with null.
            if (context == null)
            {
                return null;
            }

            if (provider == null)
            {
                return null;
            }

            var camera = context.Instance as IPКамера;
            if (camera == null)
            {
                return null;
            }

            var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null)
            {
                // Without a drop-down service, the base editor handles the value.
                return base.EditValue(context, provider, value);
            }

            this._диалогManager = (IДиалогManager)provider.GetService(typeof(IДиалогManager));
            var log = (ILogSystem)provider.GetService(typeof(ILogSystem));
            if (this._диалогManager == null || log == null)
            {
                // A missing dialog manager or log leaves the value unchanged.
                return value;
            }

            if (camera.OnvifCameraDispatcher.OnvifCameraManager == null)
            {
                throw new OnvifException("camera.OnvifCameraManager is null");
            }

            UIElement settings = OnvifDependencyResolver.Instance.GetOnvifPTZEnableEditor(
                camera.PTZ_Enabled, camera.OnvifCameraDispatcher.OnvifCameraManager,
                ptzEnabled =>
                    {
                        camera.PTZ_Enabled = ptzEnabled;
                        // The media type follows the flag: true gives ипцммPanTilt and false gives
                        // ипцммNone.
                        camera.Enabled_IPPTZ = ptzEnabled ? IPCamMediaType.ипцммPanTilt : IPCamMediaType.ипцммNone;
                    },
                () =>
                    {
                        camera.OnvifCameraDispatcher.SaveOnvifManagerToServer();
                    },
                new PTZVelocitySettings(camera)
            );

            // Hosts the WPF element in WinForms; the anchors stretch its width and the height is
            // fixed at 135.
            var host = new ElementHost
                       {
                           Child = settings,
                           Anchor = AnchorStyles.Left | AnchorStyles.Right,
                           Height = 135
                       };

            service.DropDownControl(host);
            return null;
        }
    }
}
