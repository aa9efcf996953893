/*
 * Extends IMessageBoxManager with two show/close method pairs, each show taking a continuation and
 * returning bool, plus PanelWidth, Handle and Icon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CommonControls.Dialogs
{
    /// <summary>
    /// Kept out of COM type exposure.
    /// </summary>
    [ComVisible(false)]
    public interface IДиалогManager : IMessageBoxManager
    {
        bool показатьДиалогСбоку(IДиалог диалог, Action<IДиалог, IДиалогManager> продолжение);

        void закрытьДиалогСбоку();

        bool показатьДиалог(ДиалогBase диалог, Action<IДиалог, IДиалогManager> продолжение);

        void закрытьДиалог();

        int PanelWidth { get; }

        IntPtr Handle { get; }

        Icon Icon { get; }
    }
}
