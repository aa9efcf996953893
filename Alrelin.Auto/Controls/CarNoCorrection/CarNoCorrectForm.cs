/*
 * Builds in code a dialog with a property grid bound to an AutoOwner beside a zoomed photo of the
 * car, and OK and Cancel buttons along the bottom. Cancel closes through its DialogResult alone.
 * OK first checks the owner's Correct flag. Only a correct owner is written through
 * CarOwnersRequester.AddCar, after which the dialog closes with OK. The AutoOwner property then
 * returns the edited object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Controls.CarNoCorrection
{
    /// <summary>
    /// The owner card of a car: its plate and owner details (edited in a property grid, as AutoOwner
    /// is marked for) beside the car's photo. OK saves the card to the owners' table.
    /// </summary>
    public class CarNoCorrectForm : Form
    {
        private readonly AutoOwner _owner;

        public CarNoCorrectForm(AutoOwner owner, Image carImage)
        {
            // A null owner is replaced by AutoOwner.Empty(), and that object is what the grid
            // edits and AutoOwner returns.
            _owner = owner ?? AutoOwner.Empty();
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = _owner, ToolbarVisible = false };
            PictureBox picture = new PictureBox { Dock = DockStyle.Left, Width = 320, SizeMode = PictureBoxSizeMode.Zoom, Image = carImage };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            Button ok = new Button { Text = "OK", Location = new Point(520, 6) };
            Button cancel = new Button { Text = "Отмена", Location = new Point(600, 6), DialogResult = DialogResult.Cancel };
            ok.Click += buttonOK_Click;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(grid);
            Controls.Add(picture);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(680, 300);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Карточка владельца";
        }

        public AutoOwner AutoOwner
        {
            get { return _owner; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (!_owner.Correct)
            {
                MessageBox.Show(this, "Номер задан не полностью или не заполнены данные владельца", App.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // DialogResult is left unset here, so the dialog stays open for the user to
                // complete the card.
                return;
            }
            CarOwnersRequester.AddCar(_owner, true);
            DialogResult = DialogResult.OK;
        }
    }
}
