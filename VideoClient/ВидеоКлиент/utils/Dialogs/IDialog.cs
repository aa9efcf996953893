/*
 * Dialog contract: Закрыть returns a bool, ShowDialog takes a parent control and callback, and
 * Size and Dock are settable.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace ВидеоКлиент.utils.Dialogs
{
    public interface IДиалог
    {
        bool Закрыть();
        void ShowDialog(Control parent, EventHandler продолжение);

        Size Size { get; set; }
        DockStyle Dock { get; set; }
    }
}
