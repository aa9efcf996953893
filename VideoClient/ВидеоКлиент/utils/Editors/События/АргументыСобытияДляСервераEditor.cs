/*
 * Edits three server event flags (connect, disconnect, disk failure) through a checked list placed
 * inside a combo-style wrapper that shows a text summary. The list's Tag refers to the wrapper, so
 * the ItemCheck handler can rewrite the summary on every click. Once the blocking drop-down
 * returns, the handlers are removed and each flag is taken from whether its index is checked. The
 * same arguments object is then returned.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils.Convertors.События;

namespace ВидеоКлиент.utils.Editors.События
{
    public class АргументыСобытияДляСервераEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            АргументыСобытияДляСервера args = value as АргументыСобытияДляСервера;
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc != null && args != null)
            {
                CheckedListBox listBox = new CheckedListBox();
                // CheckOnClick lets one click toggle a row.
                listBox.CheckOnClick = true;
                // Add order fixes the indexes read back after editing: 0 is Подключение, 1 is
                // Отключение and 2 is ПотеряВинта.
                listBox.Items.Add("Подключение", args.Подключение);
                listBox.Items.Add("Отключение", args.Отключение);
                listBox.Items.Add("Потеря работоспособности диска", args.ПотеряВинта);
                ComboBoxСЛюбойХренью contol = new ComboBoxСЛюбойХренью();
                listBox.Tag = contol;
                contol.Хрень = listBox;
                // Sets the initial summary from the stored flags, because ItemCheck only fires
                // once the user changes something.
                contol.Text = АргументыСобытияДляСервераConvertor.convert2string(args.Подключение, args.Отключение, args.ПотеряВинта);
                listBox.ItemCheck += new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize += new EventHandler(listBox_Resize);
                edSvc.DropDownControl(contol);
                // Detaching after the drop-down closes keeps the handlers from firing on a list
                // that is no longer shown.
                listBox.ItemCheck -= new ItemCheckEventHandler(listBox_ItemCheck);
                listBox.Resize -= new EventHandler(listBox_Resize);
                args.Подключение = listBox.CheckedIndices.Contains(0);
                args.Отключение = listBox.CheckedIndices.Contains(1);
                args.ПотеряВинта = listBox.CheckedIndices.Contains(2);
                return args;
            }
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// CheckedIndices still holds the state before the click when ItemCheck fires, so the
        /// clicked index is inverted manually. For example, with indexes 0 and 2 checked, clicking
        /// 2 leaves ПотеряВинта false, and the summary is built from connect only.
        /// </summary>
        void listBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            ComboBoxСЛюбойХренью contol = (ComboBoxСЛюбойХренью)listBox.Tag;
            bool подключение = listBox.CheckedIndices.Contains(0);
            bool отключение = listBox.CheckedIndices.Contains(1);
            bool ПотеряВинта = listBox.CheckedIndices.Contains(2);
            if (e.Index == 0)
                подключение = !подключение;
            else if (e.Index == 1)
                отключение = !отключение;
            else if (e.Index == 2)
                ПотеряВинта = !ПотеряВинта;
            contol.Text = АргументыСобытияДляСервераConvertor.convert2string(подключение, отключение , ПотеряВинта);
        }
        void listBox_Resize(object sender, EventArgs e)
        {
            CheckedListBox listBox = (CheckedListBox)sender;
            // The height is floored at two item rows, computed from the height of row 0.
            if (listBox.Height < 2 * listBox.GetItemHeight(0))
                listBox.Height = 2 * listBox.GetItemHeight(0);
        }
    }
}
