/*
 * Edits a TimeSpan as whole seconds on a track bar limited to MinValue..MaxValue, which is 0 to 20
 * unless a subclass overrides these properties. A value of zero is shown as "Выкл.". The result is
 * rebuilt from the slider's integer.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
    public class ЧислоСекундEditor : UITypeEditor
    {
        /// <summary>
        /// Held in a field so control_ValueChanged can reach the control of the edit in progress;
        /// each EditValue call replaces it.
        /// </summary>
        private myTrackBar control;

        protected virtual int MinValue { get { return 0; } }
        protected virtual int MaxValue { get { return 20; } }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            TimeSpan defValue = TimeSpan.Zero;
            // Any value that is not a TimeSpan is treated as zero.
            if (value is TimeSpan)
                defValue = (TimeSpan)value;

            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null)
            {
                control = new myTrackBar();
                control.min = MinValue;
                control.max = MaxValue;
                control.TrackBar.SetRange(MinValue, MaxValue);
                // With the default maximum of 20, ticks fall every 2 seconds. The integer division
                // gives 0 for any maximum below 10.
                control.TrackBar.TickFrequency = MaxValue/10;
                control.приписка = " сек.";
                control.ValueChanged += new EventHandler(control_ValueChanged);
                // TotalSeconds is truncated by the int cast, so 2.7 seconds starts the slider at
                // 2.
                control.Value = (int)defValue.TotalSeconds;
                // Checked directly as well, since the handler only runs when the value changes.
                if (control.Value == 0)
                    control.Text = "Выкл.";
                edSvc.DropDownControl(control);
                control.ValueChanged -= new EventHandler(control_ValueChanged);
                // The returned TimeSpan always holds a whole number of seconds.
                return TimeSpan.FromSeconds((double)control.Value);
            }
            return value;
        }

        void control_ValueChanged(object sender, EventArgs e)
        {
            if (control.Value == 0)
                control.Text = "Выкл.";
        }
    }
}
