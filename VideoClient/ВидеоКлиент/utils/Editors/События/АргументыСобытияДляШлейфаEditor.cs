/*
 * Edits a loop event's arm, disarm and alarm flags through a three-item checked list inside a
 * combo-style wrapper whose text shows a summary. The list's Tag holds the wrapper, so the
 * ItemCheck handler can keep the summary current while the user clicks. When the blocking
 * drop-down returns, the handlers are detached and the three flags are copied from the checked
 * indexes into the same arguments object.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils.Convertors.События;

namespace ВидеоКлиент.utils.Editors.События
{
    public class АргументыСобытияДляШлейфаEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            АргументыСобытияДляШлейфа args = value as АргументыСобытияДляШлейфа;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null && args != null)
            {
                CheckedListBox listBox = new CheckedListBox();
                listBox.CheckOnClick = true;
                // Indexes follow Add order: 0 is ПоставилиНаОхрану, 1 is СнялиСОхраны and 2 is
                // Тревога. The read-back below depends on this order.
                listBox.Items.Add("Постановка", args.ПоставилиНаОхрану);
                listBox.Items.Add("Снятие", args.СнялиСОхраны);
                listBox.Items.Add("Тревога", args.Тревога);
                ComboBoxСЛюбойХренью contol = new ComboBoxСЛюбойХренью();
                listBox.Tag = contol;
                contol.Хрень = listBox;
                // The initial text uses the converter overload that takes the whole arguments
                // object, while the handler uses the three-flag overload.
                contol.Text = АргументыСобытияДляШлейфаConvertor.convert2string(args);
                listBox.ItemCheck += new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize += new EventHandler(listBox_Resize);
                // Blocks until the drop-down is closed.
                edSvc.DropDownControl(contol);
                listBox.ItemCheck -= new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize -= new EventHandler(listBox_Resize);
                args.ПоставилиНаОхрану = listBox.CheckedIndices.Contains(0);
                args.СнялиСОхраны = listBox.CheckedIndices.Contains(1);
                args.Тревога = listBox.CheckedIndices.Contains(2);
                return args;
            }
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// ItemCheck runs before the checked state changes, so the clicked index is inverted from
        /// its current state. For example, with nothing checked, clicking index 2 yields тревога
        /// true and the others false.
        /// </summary>
        void listBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            ComboBoxСЛюбойХренью contol = (ComboBoxСЛюбойХренью)listBox.Tag;
            bool постановкаОхрану = listBox.CheckedIndices.Contains(0);
            bool снятие = listBox.CheckedIndices.Contains(1);
            bool тревога = listBox.CheckedIndices.Contains(2);
            if (e.Index == 0)
                постановкаОхрану = !постановкаОхрану;
            else if (e.Index == 1)
                снятие = !снятие;
            else if (e.Index == 2)
                тревога = !тревога;
            contol.Text = АргументыСобытияДляШлейфаConvertor.convert2string(постановкаОхрану, снятие, тревога);
        }

        void listBox_Resize(object sender, EventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            // Keeps the list at least three item rows tall, one row for each option.
            if (listBox.Height < 3 * listBox.GetItemHeight(0))
                listBox.Height = 3 * listBox.GetItemHeight(0);
        }
    }
}
