/*
 * Adds a WinForms MenuItem to the main menu at a given path string.
 */
using System.Windows.Forms;

namespace ВидеоКлиент.UI
{
    public interface IMainMenu
    {
        MenuItem Add(string path);
    }
}
