/*
 * Property-grid editors that open the camera account dialog in the side panel instead of a modal
 * window. EditValue takes the editor service, dialog manager and log system from the provider. It
 * asks the subclass's new_Dialog to build the dialog for the selected object or objects, then
 * shows it with a close callback. If a service is missing or new_Dialog returns null, no dialog
 * opens. One subclass reads the cameras straight from the selection; the other reaches them
 * through their AXIS Media Control settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using CommonControls;
using vi;
using CommonControls.Dialogs;
using System.Collections;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Imp;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.utils.Editors
{
    /// <summary>
    /// Opens a non-modal account dialog in the side panel. Subclasses build the dialog for the
    /// selected cameras.
    /// </summary>
    public abstract class УчётнаяЗаписьEditorBase : UITypeEditor
    {
        /// <summary>
        /// Returns null when the instance is not of the kind the subclass handles; EditValue then
        /// leaves the value as it is.
        /// </summary>
        public abstract УчётнаяЗаписьДиалогBase new_Dialog(object instance, ILogSystem logSystem, IДиалогManager диалогManager);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A read-only property or a missing context shows no edit button.
            if (context == null || context.PropertyDescriptor.IsReadOnly == true)
                return UITypeEditorEditStyle.None;
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
              provider.GetService(typeof(IWindowsFormsEditorService));

            // Each missing service means no dialog and the value kept as it was.
            if (slv == null)
                return value;

            IДиалогManager dialogManager = (IДиалогManager)provider.GetService(typeof(IДиалогManager));
            ILogSystem logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));

            if (dialogManager == null || logSystem == null)
                return value;

            УчётнаяЗаписьДиалогBase dialog = new_Dialog(context.Instance, logSystem, dialogManager);
            if(dialog == null)
                return value;

            // The dialog keeps the manager that shows it in its Tag.
            dialog.Tag = dialogManager;
            // When the dialog asks to close, the callback closes the side panel through the
            // manager it is given.
            dialogManager.показатьДиалогСбоку(dialog, 
                delegate(IДиалог s, IДиалогManager m)
                {
                    m.закрытьДиалогСбоку();
                });

            // The dialog applies account changes directly, so the grid value is returned
            // unchanged.
            return value;
        }
    }

    public class УчётнаяЗаписьEditor : УчётнаяЗаписьEditorBase
    {
        public override УчётнаяЗаписьДиалогBase new_Dialog(object instance, ILogSystem logSystem, IДиалогManager диалогManager)
        {
            IEnumerable<IPКамера> enm;
            // A multiple selection arrives as an Array; OfType drops elements that are not
            // cameras, so a selection without cameras still opens a dialog, with an empty name and
            // nothing to apply to.
            if (instance is Array)
                enm = ((Array)instance).OfType<IPКамера>();
            else if (instance is IPКамера)
                enm = new IPКамера[] { (IPКамера)instance };
            else
                return null;

            return new УчётнаяЗаписьДиалог(enm.ToArray(), logSystem, диалогManager);
        }
    }

    public class УчётнаяЗаписьAXIS_PTZ_Editor : УчётнаяЗаписьEditorBase
    {
        public override УчётнаяЗаписьДиалогBase new_Dialog(object instance, ILogSystem logSystem, IДиалогManager диалогManager)
        {
            IPКамера[] cameras = null;
            if (instance is Array)
            {
                Array ar = (Array)instance;
                // Each element is cast to НастройкиAMC, so every element of the selection must be
                // one; the dialog gets the camera that owns each settings object.
                cameras = new IPКамера[ar.Length];
                for (int i = 0; i < ar.Length; i++)
                    cameras[i] = ((IPКамера.НастройкиAMC)ar.GetValue(i)).Камера;
            }
            else if (instance is IPКамера.НастройкиAMC)
                cameras = new IPКамера[] { ((IPКамера.НастройкиAMC)instance).Камера };
            else
                return null;

            return new УчётнаяЗаписьAXIS_PTZ_Диалог(cameras, logSystem, диалогManager);
        }
    }
}
