/*
 * A number box that shows its value as a whole number padded to two digits, and that reverts any
 * change to the last accepted value while ReadOnly is set. OnValueChanged stores each accepted
 * value in OldValue, and RestoreOldValue writes it back behind a flag. Focus entry saves the text,
 * and validation calls OnValueChanged again if that text has changed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
    public class TimeUpDown : NumericUpDown
    {
        private decimal OldValue = 0;
        private bool restoringOldValue;
        private string was_text;

        public bool ReadOnly
        {
            get { return base.ReadOnly; }
            set
            {
                base.ReadOnly = value;
                this.Controls[0].Enabled = !value;
            }
        }

        public void RestoreOldValue()
        {
            // The flag makes OnValueChanged return at once while Value is reset, so the restore
            // neither repeats nor overwrites OldValue.
            restoringOldValue = true;
            Value = OldValue;
            restoringOldValue = false;
        }



        protected override void OnValueChanged(EventArgs e)
        {
            if (restoringOldValue)
            {
                return;
            }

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
            // The cast drops any fraction, and padding only reaches two digits: 5.7 shows "05",
            // and 123 stays "123".
            string new_value = ((int)Value).ToString().PadLeft(2, '0');

            if (this.Text != new_value)
            {
                this.Text = new_value;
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
            
            // Edited text that differs from the text held on entry raises the value-changed path
            // again.
            if (this.Text != was_text)
            {
                this.OnValueChanged(e);
            }
        }
    }
}
