using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.AutoClient.Controls.ClientListView;
using Alrelin.BL.BD.AutoOwners;

namespace Alrelin.AutoClient.Controls
{
    /// <summary>
    /// Remote registration of a car (of an event, or a new one from the menu): its owner card (as AutoOwner is edited, in a
    /// property grid); the client sends the card to the recognition server on OK.
    /// </summary>
    public class RemoteAddOwnerForm : Form
    {
        public AutoOwner AutoOwner { get; private set; }

        public AutoEvent AutoEvent { get; private set; }

        public RemoteAddOwnerForm(AutoEvent evn)
        {
            AutoEvent = evn;
            // the card starts empty (the menu's registration has no event), its fields empty strings: the packet writes each
            AutoOwner = new AutoOwner(0, evn?.carNo ?? "", "", "", "", AutoOwner.Empty().Division, new byte[0], "");
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = AutoOwner, ToolbarVisible = false };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            Button ok = new Button { Text = "OK", Location = new Point(200, 6) };
            Button cancel = new Button { Text = "Отмена", Location = new Point(280, 6), DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                if (!AutoOwner.Correct)
                {
                    MessageBox.Show(this, "Номер задан не полностью или не заполнены данные владельца", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                DialogResult = DialogResult.OK;
            };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(360, 280);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Регистрация автомобиля";
        }
    }
}
