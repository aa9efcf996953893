/*
 * Gets and sets images by path string and exposes a WinForms ImageList.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.Логика
{
    public interface IPinsImageList
    {
        Image this[string path] { get; set; }
        ImageList ImageList { get; }
    }
}
