/*
 * Edits a camera's ONVIF detector on/off setting from a property grid drop-down. EditValue first
 * shows a waiting label and starts a background capability query on the camera's ONVIF device
 * manager. Once pull-point event support is confirmed, the label is swapped for a two-item list.
 * The dropDownClosed flag is shared between the blocking DropDownControl call and the UI callback,
 * and it stops the swap once the user has already closed the drop-down. The picked item is mapped
 * back to the enum on return.
 */
using CommonControls.Dialogs;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Onvif;
using vi;

namespace ВидеоКлиент.utils.Editors
{
    public class OnvifDetectorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
            object value)
        {
            var cam = context?.Instance as Imp.IPКамера;
            // A non-camera instance yields null rather than the incoming value.
            if(cam == null)
                return null;

            var edSvc = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if(edSvc == null) 
                return base.EditValue(context, provider, value);

            var dialogManager = provider.GetService(typeof(IДиалогManager)) as IДиалогManager;
            var logSystemService = provider.GetService(typeof(ILogSystem)) as ILogSystem;

            // Missing dialog or log services, or a missing ONVIF manager below, return the current
            // value unchanged.
            if (dialogManager == null || logSystemService == null)
                return value;

            var onvifCameraManager = cam.OnvifCameraDispatcher?.OnvifCameraManager;
            if(onvifCameraManager == null)
                return value;

            var messageLabel = new Label
            {
                AutoSize = true,
                Text = "Получение параметров камеры..."
            };
            // Stays null unless the user picks an item, in which case the current value is kept.
            bool? newValue = null;
            bool dropDownClosed = false;

            var listBox = new ListBox
            {
                Tag = edSvc,
                AutoSize = true,
                Height = 30
            };
            listBox.Items.Add(ВклВыклType.Вкл);
            listBox.Items.Add(ВклВыклType.Выкл);
            // Any value other than Вкл preselects index 1 (Выкл). This runs before the handler is
            // attached, so the preselection neither closes the drop-down nor sets newValue.
            listBox.SelectedIndex = (cam.OnvifDetector == ВклВыклType.Вкл) ? 0 : 1;
            listBox.SelectedIndexChanged += (sender, args) =>
            {
                // Index 0 holds Вкл, so picking it gives true and picking Выкл gives false.
                bool selected = (listBox.SelectedIndex == 0);
                newValue = selected;
                ((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
            };

            // Capabilities are fetched in the background while the label is shown. Updates go back
            // through BeginInvoke on the label's UI thread.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    await onvifCameraManager.OnvifDeviceManager.FillCapabilitiesAsync();

                    // The no-detector message is shown only when the support flag compares equal
                    // to false; any other result takes the list branch.
                    if (onvifCameraManager.OnvifDeviceManager.Events_PullPointSupport == false)
                        messageLabel.BeginInvoke((Action)(() =>
                        {
                            messageLabel.Text = "Камера не имеет детектора.";
                        }));
                    else
                        messageLabel.BeginInvoke((Action)(() =>
                        {
                            // Replaces the waiting label with the on/off list only when the camera
                            // supports pull-point events.
                            if (dropDownClosed)
                                return;
                            edSvc.CloseDropDown();
                            edSvc.DropDownControl(listBox);
                        }));
                }
                catch (Exception ex)
                {
                    // Any failure in the capability query, including one thrown by
                    // FillCapabilitiesAsync, replaces the label text with the exception message.
                    messageLabel.BeginInvoke((Action)(() =>
                    {
                        messageLabel.Text = "Ошибка получения параметров камеры:\r\n" + ex.Message;
                    }));
                }
            });

            // Blocks until the drop-down closes, which may happen after the label has been swapped
            // for the list.
            edSvc.DropDownControl(messageLabel);
            // Set once the blocking call returns, so a callback arriving later does not reopen the
            // drop-down with the list.
            dropDownClosed = true;

            // true maps back to Вкл and false to Выкл.
            if (newValue != null)
                return (newValue == true) ? ВклВыклType.Вкл : ВклВыклType.Выкл;
            return value;
        }
    }
}
