/*
 * Edits the two flags of a contact event through a checked list shown inside a combo-style wrapper
 * whose text summarises the selection. The list's Tag points back to the wrapper, so the shared
 * handlers can update the summary without per-edit fields on the editor. After the drop-down
 * closes, the handlers are detached and the flags are read back from the checked indexes.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils.Convertors.События;

namespace ВидеоКлиент.utils.Editors.События
{
    public class АргументыСобытияДляКонтактаEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            АргументыСобытияДляКонтакта args = value as АргументыСобытияДляКонтакта;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null && args != null)
            {
                // With CheckOnClick, a single click toggles an item instead of first selecting it.
                CheckedListBox listBox = new CheckedListBox();
                listBox.CheckOnClick = true;
                // Item order fixes the indexes read back later: 0 is Замыкание and 1 is
                // Размыкание.
                listBox.Items.Add("Замыкание", args.Замыкание);
                listBox.Items.Add("Размыкание", args.Размыкание);
                ComboBoxСЛюбойХренью contol = new ComboBoxСЛюбойХренью();
                // This back-reference is how listBox_ItemCheck finds the wrapper whose text it
                // must refresh.
                listBox.Tag = contol;
                contol.Хрень = listBox;
                contol.Text = АргументыСобытияДляКонтактаConvertor.convert2string(args.Замыкание, args.Размыкание);
                listBox.ItemCheck += new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize += new EventHandler(listBox_Resize);
                // This call blocks until the drop-down closes, so the handlers can be detached and
                // the checked state read immediately afterwards.
                edSvc.DropDownControl(contol);
                listBox.ItemCheck -= new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize -= new EventHandler(listBox_Resize);
                args.Замыкание = listBox.CheckedIndices.Contains(0);
                args.Размыкание = listBox.CheckedIndices.Contains(1);
                return args;
            }
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// ItemCheck fires before CheckedIndices changes, so the item being clicked is inverted by
        /// hand. For example, with only index 0 checked and a click on index 1, CheckedIndices is
        /// still {0}. размыкание flips to true, and the summary shows both flags.
        /// </summary>
        void listBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            ComboBoxСЛюбойХренью contol = (ComboBoxСЛюбойХренью)listBox.Tag;
            bool замыкание = listBox.CheckedIndices.Contains(0);
            bool размыкание = listBox.CheckedIndices.Contains(1);
            if (e.Index == 0)
                замыкание = !замыкание;
            else if (e.Index == 1)
                размыкание = !размыкание;
            contol.Text = АргументыСобытияДляКонтактаConvertor.convert2string(замыкание, размыкание);
        }
        void listBox_Resize(object sender, EventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            // Keeps the list at least two item rows tall, so both options stay visible when the
            // drop-down sizes it.
            if (listBox.Height < 2 * listBox.GetItemHeight(0))
                listBox.Height = 2 * listBox.GetItemHeight(0);
        }
    }
}
