/*
 * Contract with Закрыть returning bool, ShowDialog taking a parent, manager and continuation, and
 * Size and Dock layout properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Dialogs
{
    public interface IДиалог
    {
        bool Закрыть();

        void ShowDialog(Control parent, IДиалогManager dialogManager, Action<IДиалог, IДиалогManager> продолжение);

        Size Size { get; set; }

        DockStyle Dock { get; set; }
    }
}
