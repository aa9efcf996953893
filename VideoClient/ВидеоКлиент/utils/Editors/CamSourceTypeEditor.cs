/*
 * Offers a drop-down list that switches a camera's source between an IP camera and a capture card,
 * storing the choice in the edited IPAddress value. IPAddress.Any means a capture card and a real
 * address means an IP camera. The list closes on its first selection change, using the editor
 * service kept in its Tag.
 */
using System;
using Domination.VideoOutput;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Editors
{
    public class CamSourceTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSvc == null)
                return value;
            
            ListBox flowPanel = new ListBox();
            flowPanel.Tag = edSvc;
            
            flowPanel.Items.Add("IP-камера");
            flowPanel.Items.Add("Плата видеозахвата");

            IPAddress ip = value as IPAddress;
            // A null value, a value that is not an IPAddress, Any and None all count as "not an IP
            // camera", so the capture card row is preselected for them.
            bool ipCam = ip != null && !ip.Equals(IPAddress.Any) && !ip.Equals(IPAddress.None);
            flowPanel.SelectedIndex = ipCam ? 0 : 1;

            flowPanel.SelectedIndexChanged += new EventHandler(control_SelectedIndexChanged);
            edSvc.DropDownControl(flowPanel);
            // DropDownControl blocks until the list closes. Choosing the IP camera row keeps the
            // existing address when there was one; otherwise it supplies a fixed default address.
            if (flowPanel.SelectedIndex == 0)
            {
                return ipCam ? ip : IPAddress.Parse("192.168.0.100");
            }
            else
                if (flowPanel.SelectedIndex == 1)
                    return IPAddress.Any;
          
            return value;
        }

        private void control_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // The service comes from Tag because this handler has no other reference to the
            // EditValue call that opened the list.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)((ListBox)sender).Tag;
            edSvc.CloseDropDown();
        }
    }
}
