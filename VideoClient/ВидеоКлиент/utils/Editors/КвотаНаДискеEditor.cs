/*
 * Two list editors for quotas, one for disk and one for player memory, each built on a
 * standard-values editor with a tooltip and its own converter. Both add a "другая" entry after the
 * standard values, and choosing it clears the tooltip and keeps the previous value. The
 * player-memory editor also warns through the tooltip when the quota goes from zero to a non-zero
 * value.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.utils.Editors
{
    public class КвотаНаДискеEditor: StandartValuesEditorWithToolTip
    {
        private const string ДРУГАЯ = "другая";

        public КвотаНаДискеEditor()
            : base(new КвотаConverter())
        {
        }

        protected override void BeforeDropDown(ListBox listBox)
        {
            // Added after the standard entries, so its index equals the number of standard values.
            listBox.Items.Add(ДРУГАЯ);
        }

        protected override object get_SelectedValue(ListBox listBox, ArrayList stdValues, IServiceProvider provider, object defaultValue)
        {
            // An index at or past the end of the standard list means the extra entry was picked.
            if (listBox.SelectedIndex >= stdValues.Count)
            {
                показатьToolTip(provider, "");
                return defaultValue;
            }
            return base.get_SelectedValue(listBox, stdValues, provider, defaultValue);
        }
    }

    public class КвотаПамятиВПлеереEditor : StandartValuesEditorWithToolTip
    {
        private const string ДРУГАЯ = "другая";

        public КвотаПамятиВПлеереEditor()
            : base(new КвотаПамятиConverter())
        {
        }

        protected override void BeforeDropDown(ListBox listBox)
        {
            listBox.Items.Add(ДРУГАЯ);
        }

        protected override object get_SelectedValue(ListBox listBox, ArrayList stdValues, IServiceProvider provider, object defaultValue)
        {
            if (listBox.SelectedIndex >= stdValues.Count)
            {
                показатьToolTip(provider, "");
                return defaultValue;
            }
            ulong value = (ulong)base.get_SelectedValue(listBox, stdValues, provider, defaultValue);
            // With no previous value there is nothing to compare, so no warning is shown.
            if (defaultValue == null)
                return value;
            // A previous value of 0 and a new value of 512 shows the export-time warning; a
            // previous value of 256 does not.
            if( value != 0 && (ulong)defaultValue == 0) 
                показатьToolTip(provider, "Внимание!" + Environment.NewLine + "Может значительно увеличиться время экспорта из архива.");
            return value;
        }
    }
}
