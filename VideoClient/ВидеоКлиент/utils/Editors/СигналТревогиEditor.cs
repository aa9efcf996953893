/*
 * Opens the alarm-signal selection dialog beside the current view for the edited object or
 * objects. The dialog starts at the current file name, or at the user's Music folder when there is
 * none. EditValue returns the incoming value unchanged on every path, and the dialog gets the
 * edited objects themselves.
 */
using System;
using System.Collections.Generic;
using CommonControls.Dialogs;
using System.Drawing.Design;
using vi;
using System.ComponentModel;
using System.Collections;
using ВидеоКлиент.utils.Dialogs;
using IДиалог = CommonControls.Dialogs.IДиалог;

namespace ВидеоКлиент.utils.Editors
{
    public class СигналТревогиEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // No context or a read-only property hides the edit button.
            if (context == null || context.PropertyDescriptor.IsReadOnly == true)
                return UITypeEditorEditStyle.None;
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ILogSystem logSystem = (ILogSystem)provider.GetService(typeof(ILogSystem));
            IДиалогManager диалогManager = (IДиалогManager)provider.GetService(typeof(IДиалогManager));
            // Without both services no dialog opens and the value stays as it was.
            if (logSystem == null || диалогManager == null)
                return value;

            // A multi-selection arrives as an array and is flattened, so the dialog gets every
            // edited object rather than the array.
            ArrayList y = new ArrayList();
            if (context.Instance is Array)
                y.AddRange((System.Array)context.Instance);
            else
                y.Add(context.Instance);

            ВыборСигналаТревогиДиалог служебная = new ВыборСигналаТревогиДиалог(y, logSystem);
            if (value != null && value.ToString() != String.Empty)
                служебная.FileName = value.ToString();
            else
                служебная.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            диалогManager.показатьДиалогСбоку(служебная, 
                delegate(IДиалог s, IДиалогManager m)
                {
                    // The close callback only dismisses the side dialog; it does not touch the
                    // returned value.
                    m.закрытьДиалогСбоку();
                });

            return value;
        }
    }
}
