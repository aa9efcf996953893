/*
 * Edits a daily timer's time of day with a TimeControl drop-down. It always returns a fresh
 * ЕжедневныйТаймер built from the chosen time and the current moment, rather than the incoming
 * object.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using ВидеоКлиент.Imp.События;

namespace ВидеоКлиент.utils.Editors.События
{
    public class ЕжедневныйТаймерEditor : ВремяEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without an editor service, the value is returned untouched.
            if (edSvc == null)
                return value;

            АргументыТаймера time_args = value as АргументыТаймера;
            TimeControl control = new TimeControl();
            if (time_args != null)
            {
                // If reading Time or assigning it to the control throws, the control falls back to
                // zero.
                try
                {
                    control.Value = time_args.Time;
                }
                catch {control.Value = new TimeSpan(0);}
            }

            edSvc.DropDownControl(control);
            // This is reached even when the value was null or another type, in which case the
            // control's own starting value is used.
            time_args = new ЕжедневныйТаймер(control.Value, DateTime.Now);
            return time_args;
        }
    }
}
