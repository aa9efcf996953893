/*
 * Shows its value as a zero-padded two-digit integer and undoes changes while ReadOnly.
 * OnValueChanged stores each accepted value in OldValue; in read-only mode it calls
 * RestoreOldValue instead, whose flag keeps that reassignment from re-entering the check. Text
 * saved on entry is compared after validation, and a difference raises a value change.
 */
using System;
using System.Windows.Forms;

namespace CommonControls.DateAndTime
{
    public class TimeUpDown : NumericUpDown
    {
        private decimal OldValue = 0;

        private string was_text;

        public bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                // Also disables the first child control, not just text editing.
                this.Controls[0].Enabled = !value;
            }
        }


        bool restoringOldValue;

        public void RestoreOldValue()
        {
            restoringOldValue = true;
            Value = OldValue;
            restoringOldValue = false;
        }

        protected override void OnValueChanged(EventArgs e)
        {
            if (restoringOldValue) return;

            if (ReadOnly)
            {
                RestoreOldValue();
                return;
            }

            base.OnValueChanged(e);
            OldValue = Value;
        }

        protected override void UpdateEditText()
        {
            // The cast truncates: 7.9 shows as "07", and 123 stays "123".
            var text = ((int)Value).ToString().PadLeft(2, '0');
            if (Text != text)
            {
                Text = text;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            was_text = this.Text;
            base.OnEnter(e);
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            if (this.Text != was_text)
            {
                OnValueChanged(e);
            }
        }
    }
}
