/*
 * Adds WS_EX_CONTROLPARENT to the tab control's extended window style, so dialog keyboard
 * navigation treats it as a container of the controls on its pages.
 */
using System.Windows.Forms;

namespace MyMenu
{
    public class SafeTabControl : TabControl
    {
        private const int WS_EX_CONTROLPARENT = 0x00010000;

        public SafeTabControl()
        {
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams result = base.CreateParams;
                result.ExStyle |= SafeTabControl.WS_EX_CONTROLPARENT;
                return result;
            }
        }
    }
}
