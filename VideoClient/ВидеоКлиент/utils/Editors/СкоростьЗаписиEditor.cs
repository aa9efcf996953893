/*
 * Holds drop-down editors for a recording speed stored as an int period. The base editor turns the
 * period into a number and unit with СкоростьЗаписиConverter.ПеревестиПериодВСкорость, shows them
 * in СкоростьЗаписиDialog, and parses the edited "number unit" text back into a period. Subclasses
 * mostly change which table of allowed speeds the dialog is built from, by overriding
 * new_СкоростьЗаписиDialog. СкоростьЗаписиEditor2 maps 0 to -1 on the way in and out. The IP
 * editor swaps in a fixed text list when all inputs are H.264.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.Imp;
using System.Linq;

namespace ВидеоКлиент.utils.Editors
{
    public class СкоростьЗаписиEditor : UITypeEditor
    {
        /// <summary>
        /// Each table lists the speeds a dialog offers, and every table starts with 0. The
        /// subclasses below choose the table per device family.
        /// </summary>
        public static readonly int[] допустимыеЗначенияD7PROasMJPEG = new int[] { 0, 1, 2, 4, 8, 12, 25 };
        public static readonly int[] допустимыеЗначенияPRO25 = new int[] { 0, 1, 2, 4, 25 };
        public static readonly int[] допустимыеЗначения = new int[] { 0, 1, 2, 3, 4, 5, 6, 8, 12, 25 };
        public static readonly int[] допустимыеЗначенияD7MJPEG = new int[] { 0, 1, 2, 4, 6, 12 };
        public static readonly int[] допустимыеЗначенияHL = new int[] { 0, 1, 2, 4, 8, 12 };
        public static readonly int[] допустимыеЗначенияNVR = new int[] { 0, 1, 2, 4, 8, 12, 25 };
        public static readonly int[] допустимыеЗначенияDahuaNew = new int[] { 0, 1, 25 };

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
               provider.GetService(typeof(IWindowsFormsEditorService));
            // Returns null when there is no editor service, whereas СкоростьЗаписиEditor2 returns
            // the value.
            if (slv == null) return null;

            // A null or non-int value is edited as period 0.
            if (value == null || !(value is int)) value = 0;

            var dialog = new_СкоростьЗаписиDialog(context != null ? context.Instance : null);

            float v;
            string u;
            СкоростьЗаписиConverter.ПеревестиПериодВСкорость((int)value, out v, out u);
            // The dialog shows whole numbers, so a fractional speed is rounded before display.
            dialog.Значение = (int)Math.Round(v);
            dialog.Единицы = u;

            slv.DropDownControl(dialog);
            var conv = new СкоростьЗаписиConverter();
            try
            {
                // The dialog's number and unit are re-parsed through the converter; if parsing
                // fails, the original value comes back.
                return conv.ConvertFrom(dialog.Значение + " " + dialog.Единицы);
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// The instance is context.Instance and may be an array on multi-selection. The base
        /// ignores it and always offers допустимыеЗначения.
        /// </summary>
        protected virtual СкоростьЗаписиDialog new_СкоростьЗаписиDialog(object instance)
        {
            return new СкоростьЗаписиDialog(допустимыеЗначения);
        }
    }

    /// <summary>
    /// Treats 0 and -1 as the same stored state. An incoming 0, null or non-int value becomes -1
    /// before conversion, and a parsed 0 is returned as -1.
    /// </summary>
    public class СкоростьЗаписиEditor2 : СкоростьЗаписиEditor
    {
        public override object EditValue(ITypeDescriptorContext context,
          IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
              provider.GetService(typeof(IWindowsFormsEditorService));

            // Unlike the base, a missing editor service returns the value unchanged rather than
            // null.
            if (slv == null) return value;
            int k = value != null && value is int ? (int)value : -1;
            if (k == 0)
            {
                k = -1;
            }
            
            var dialog = new_СкоростьЗаписиDialog(context != null ? context.Instance : null);
            
            float v;
            string u;
            СкоростьЗаписиConverter.ПеревестиПериодВСкорость(k, out v, out u);
            dialog.Значение = (int)Math.Round(v);
            dialog.Единицы = u;
            
            slv.DropDownControl(dialog);
            var conv = new СкоростьЗаписиConverter();
            try
            {
                k = (int)conv.ConvertFrom(dialog.Значение + " " + dialog.Единицы);
            }
            catch
            {
                return value;
            }
            return k == 0 ? -1 : k;
        }
    }

    /// <summary>
    /// Picks between the PRO25 table and the wider D7PROasMJPEG table based on the video inputs of
    /// the edited modes.
    /// </summary>
    public class СкоростьЗаписиEditorPRO25 : СкоростьЗаписиEditor2
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog(object instance)
        {
            bool haveD7H264 = false, haveD7PROasMJPEG = false;
            if (instance != null)
            {
                if (instance is Array)
                {
                    foreach (object режим in (Array)instance)
                        detectModeType(режим as РежимЗаписиВидео, ref haveD7H264, ref haveD7PROasMJPEG);
                }
                else if (instance is РежимЗаписиВидео)
                    detectModeType((РежимЗаписиВидео)instance, ref haveD7H264, ref haveD7PROasMJPEG);
            }

            // The D7PROasMJPEG table is used only when at least one mode is D7PROasMJPEG and none
            // is H.264. For example, a selection holding one D7PROasMJPEG mode and one H.264 mode
            // gets the PRO25 table, and so does a null instance.
            if(haveD7H264 || !haveD7PROasMJPEG)
                return new СкоростьЗаписиDialog(допустимыеЗначенияPRO25);
            return new СкоростьЗаписиDialog(допустимыеЗначенияD7PROasMJPEG);
        }

        /// <summary>
        /// Null modes are skipped, including array items that are not РежимЗаписиВидео. An input
        /// flagged D7PROasMJPEG never counts as H.264, even if IsH264 is also set.
        /// </summary>
        private static void detectModeType(РежимЗаписиВидео режим, ref bool haveD7H264, ref bool haveD7PROasMJPEG)
        {
            if (режим != null)
                if (режим.Видеовход.IsD7PROasMJPEG)
                    haveD7PROasMJPEG = true;
                else
                    haveD7H264 |= режим.Видеовход.IsH264;
        }        
    }

    /// <summary>
    /// Adds nothing, so it behaves exactly like СкоростьЗаписиIPEditor.
    /// </summary>
    public class СкоростьЗаписиEditorDahuaNew : СкоростьЗаписиIPEditor
    {
    }

    public class СкоростьЗаписиEditorHL : СкоростьЗаписиEditor2
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog(object instance)
        {
            return new СкоростьЗаписиDialog(допустимыеЗначенияHL);
        }
    }

    public class СкоростьЗаписиEditorD7MJPEG : СкоростьЗаписиEditor2
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog(object instance)
        {
            return new СкоростьЗаписиDialog(допустимыеЗначенияD7MJPEG);
        }
    }

    public class СкоростьЗаписиIPEditor : СкоростьЗаписиEditor2
    {
        /// <summary>
        /// The selection is matched by the text СкоростьПросмотраConverter produces; a value whose
        /// text is not in this list opens with nothing selected.
        /// </summary>
        public static readonly string[] valuesH264 = new string[] { "Выкл", "1 к/м", "10 к/м", "1 к/с", "Только опорные", "Все кадры" };
        public override object EditValue(ITypeDescriptorContext context,
          IServiceProvider provider, object value)
        {
            if (value == null) value = 0;
            // Non-int values are returned as they are, without a drop-down.
            if (value.GetType() != typeof(int))
                return value;

            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
              provider.GetService(typeof(IWindowsFormsEditorService));

            if (slv != null)
            {
                СкоростьПросмотраConverter conv = new СкоростьПросмотраConverter();
                ListBox listBox = new ListBox();

                object видеовход = null;
                bool isH264 = true;

                // With a multi-selection, the list is used only if every mode's input is H.264,
                // and the array of inputs becomes the context instance.
                if (context.Instance is System.Collections.ICollection)
                {
                    var режимы = ((System.Collections.ICollection)context.Instance).Cast<РежимЗаписиВидео>();
                    isH264 = режимы.Aggregate(true, delegate(bool isAllH264, РежимЗаписиВидео режим) 
                    { 
                        return isAllH264 && режим.Видеовход.IsH264; 
                    });
                    видеовход = режимы.Select(режим => режим.Видеовход).ToArray();
                }
                else if (context.Instance is РежимЗаписиВидеоIPКамеры)
                {
                    Видеовход d = ((РежимЗаписиВидеоIPКамеры)context.Instance).Видеовход;
                    видеовход = d;
                    isH264 = d.IsH264;
                }

                // The local context carries the video input or inputs rather than the mode, and
                // both the converter and the fallback dialog receive it.
                ListViewEx.TypeDescriptorContext localContext = new ListViewEx.TypeDescriptorContext(видеовход, (System.ComponentModel.PropertyDescriptor)null, provider);
                // Inputs that are not all H.264 fall back to the numeric dialog of
                // СкоростьЗаписиEditor2.
                if (!isH264)
                    return base.EditValue(localContext, provider, value);

                listBox.Items.AddRange(valuesH264);
                listBox.SelectedItem = conv.ConvertTo(localContext, null, value, typeof(string)).ToString();
                listBox.Tag = slv;
                listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
                slv.DropDownControl(listBox);
                // If nothing is selected when the drop-down closes, the value is left unchanged.
                if (listBox.SelectedItem != null) value = conv.ConvertFrom(listBox.SelectedItem.ToString());
            }
            return value;
        }

        /// <summary>
        /// Closes the drop-down on the first selection change, using the editor service stored in
        /// Tag.
        /// </summary>
        void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ((System.Windows.Forms.Design.IWindowsFormsEditorService)((System.Windows.Forms.Control)sender).Tag).CloseDropDown();
        }
    }

    /// <summary>
    /// These export editors override VideoStreamSpeedEditor's parameterless factory and reuse the
    /// recording-speed tables defined above.
    /// </summary>
    public class СкоростьЗаписиПриЭкспортеEditorPRO25 : VideoStreamSpeedEditor
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog()
        {
            return new СкоростьЗаписиDialog(СкоростьЗаписиEditor.допустимыеЗначенияPRO25);
        }
    }

    public class СкоростьЗаписиПриЭкспортеEditorHL : VideoStreamSpeedEditor
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog()
        {
            return new СкоростьЗаписиDialog(СкоростьЗаписиEditor.допустимыеЗначенияHL);
        }
    }

    public class СкоростьЗаписиПриЭкспортеEditorD7MJPEG : VideoStreamSpeedEditor
    {
        protected override СкоростьЗаписиDialog new_СкоростьЗаписиDialog()
        {
            return new СкоростьЗаписиDialog(СкоростьЗаписиEditor.допустимыеЗначенияD7MJPEG);
        }
    }
}
