using System;
using System.Text;
using System.Windows.Forms;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.WinApi;

namespace Alrelin.BL.BaseControls
{
    /// <summary>
    /// Input of a plate as two boxes, number and region: the number box takes only plate symbols,
    /// the region box only digits (other keys beep); Enter in the number box goes on to the region,
    /// Enter in the region accepts the plate (CarNoAccepted). CarNo joins them as "number|region".
    /// </summary>
    public class TextBoxCarChecker
    {
        private readonly TextBox _carNo;
        private readonly TextBox _region;

        public event EventHandler CarNoAccepted;

        /// <summary>Backspace, Enter and Escape pass everywhere.</summary>
        private static bool IsControlKey(char symbol)
        {
            return symbol == '\b' || symbol == '\r' || symbol == (char)27;
        }

        /// <summary>A symbol a plate number may hold (checked in upper case).</summary>
        public static bool CheckSymbol(char symbol)
        {
            return IsControlKey(symbol) || DBRequester.CheckSymbolToAllowed(symbol);
        }

        public TextBoxCarChecker(TextBox carNo, TextBox region)
        {
            _carNo = carNo;
            _region = region;
            _carNo.KeyPress += CarNo_KeyPress;
            _region.KeyPress += Region_KeyPress;
        }

        public string CarNo
        {
            get
            {
                StringBuilder sb = new StringBuilder(_carNo.Text);
                if (_region.Text != String.Empty)
                {
                    sb.Append('|');
                    sb.Append(_region.Text);
                }
                return sb.ToString();
            }
        }

        private void CarNo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                _region.Focus();
                _region.SelectAll();
                e.Handled = true;
            }
            else if (!CheckSymbol(char.ToUpper(e.KeyChar)))
            {
                Beeper.Beep();
                e.Handled = true;
            }
        }

        private void Region_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                CarNoAccepted?.Invoke(this, EventArgs.Empty);
            }
            else if (!IsControlKey(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                Beeper.Beep();
                e.Handled = true;
            }
        }
    }
}
