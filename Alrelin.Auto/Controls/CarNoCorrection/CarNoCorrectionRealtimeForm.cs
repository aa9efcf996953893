using System;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD;

namespace Alrelin.Auto.Controls.CarNoCorrection
{
    /// <summary>
    /// A channel's plate correction on the realtime server: RealtimeCarCorrectionDispatcher asks for it
    /// (CarNo), the operator accepts the plate (UserCorrection) or drops it (CorrectionBreak).
    /// </summary>
    public class CarNoCorrectionRealtimeForm : Form
    {
        private readonly int _id;
        private readonly Control _owner;
        private TextBox textBoxCarNo;
        private Button buttonOK;
        private Button buttonCancel;
        private bool _answered;

        public event EventHandler UserCorrection;
        public event EventHandler CorrectionBreak;

        public CarNoCorrectionRealtimeForm(int id, Control owner)
        {
            _id = id;
            _owner = owner;
            textBoxCarNo = new TextBox();
            textBoxCarNo.Location = new Point(8, 8);
            textBoxCarNo.Size = new Size(224, 20);
            buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.Location = new Point(8, 40);
            buttonOK.Click += delegate { Answer(true); };
            buttonCancel = new Button();
            buttonCancel.Text = "Отмена";
            buttonCancel.Location = new Point(96, 40);
            buttonCancel.Click += delegate { Answer(false); };
            Controls.Add(textBoxCarNo);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(240, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            Text = string.Format("Коррекция номера: канал {0}", id + 1);
        }

        public int ID
        {
            get { return _id; }
        }

        /// <summary>Setting it shows the form with the recognised plate for the operator to correct.</summary>
        public string CarNo
        {
            get { return textBoxCarNo.Text; }
            set
            {
                textBoxCarNo.Text = value;
                _answered = false;
                if (!Visible)
                    Show(_owner != null ? _owner.FindForm() : null);
                Activate();
            }
        }

        /// <summary>The car has left: the plate shown is kept as corrected.</summary>
        public void OnCarLost(ref CarDescription car)
        {
            SavingClose();
        }

        /// <summary>Closes the form, keeping the plate shown as the correction.</summary>
        public void SavingClose()
        {
            if (Visible)
                Answer(true);
        }

        private void Answer(bool accepted)
        {
            Hide();
            if (_answered)
                return;
            _answered = true;
            EventHandler h = accepted ? UserCorrection : CorrectionBreak;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The form is reused for the channel's next car: closing by the window's button drops it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Answer(false);
            }
            base.OnFormClosing(e);
        }
    }
}
