/*
 * Declares a contract for showing a control as a drop-down and closing it.
 */
using System.Windows.Forms;

namespace ListViewEx
{
    public interface IWindowsFormsBrowserService
    {
        void DropDownControl(Control control);
        void CloseDropDown();
    }
}
