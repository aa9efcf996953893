/*
 * Extends the shared CommonControls dialog manager with showing and closing side dialogs and
 * regular dialogs, plus PanelWidth and a window Handle.
 */
using System;
using System.Runtime.InteropServices;
using CommonControls.Dialogs;

namespace ВидеоКлиент
{
    [ComVisible(false)]
    public interface IДиалогManager : CommonControls.Dialogs.IДиалогManager
    {
        /// <summary>
        /// Each continuation receives the dialog and this manager.
        /// </summary>
        bool показатьДиалогСбоку(IДиалог диалог, Action<IДиалог, IДиалогManager> продолжение);
        void закрытьДиалогСбоку();

        bool показатьДиалог(ДиалогBase диалог, Action<IДиалог, IДиалогManager> продолжение);
		void закрытьДиалог();

        int PanelWidth { get; }

		IntPtr Handle { get; }
        
    }
}
