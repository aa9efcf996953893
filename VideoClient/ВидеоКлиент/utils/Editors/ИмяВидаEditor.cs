/*
 * Drop-down property editors that offer the project's view names and return the chosen name as a
 * string. EditValue builds a GComboBox with a placeholder entry in red, then the project's views:
 * real-time ones in the default colour and archive ones in blue. Archive views are left out when a
 * subclass turns off использоватьАрхивные. Picking the placeholder yields an empty string.
 * Subclasses change only which placeholder is offered and whether archive views appear.
 */
using System;
using vi;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using ВидеоКлиент.Imp.События;

namespace ВидеоКлиент.utils.Editors
{
    public class ИмяВидаEditor : System.Drawing.Design.UITypeEditor
	{
        /// <summary>
        /// One shared instance for every editor; the editor compares the selection with it by
        /// reference to detect the placeholder choice.
        /// </summary>
        protected static ВидType вид_Нет = new ВидType("[нет]");

        protected virtual ВидType получитьВидПоУмолчанию(Object instace)
        {
            return вид_Нет;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null) return value;

            GComboBox lb = new GComboBox();
            lb.DropDownStyle = ComboBoxStyle.DropDownList;

            // The edited object is passed along so that a subclass can choose the placeholder per
            // object.
            ВидType viewNone = получитьВидПоУмолчанию(context.Instance);
            GListBoxItem itemNone = new GListBoxItem((string)viewNone.имя, Color.Red);
            itemNone.Tag = viewNone;
            lb.Items.Add(itemNone);

            // Index 0 is the placeholder, so it stays selected when the value matches no listed
            // view; counter starts at 1 to track each view's item index, e.g. value "B" with views
            // A, B selects index 2.
            int viewIndex = 0;
            int counter = 1;

            TProject project = (TProject)provider.GetService(typeof(TProject));
            if (project != null)
            {
                foreach (ВидType вид in project.GetViewList(false))
                {
                    // A skipped view does not advance counter, which keeps counter equal to the
                    // next item's index.
                    if (!использоватьАрхивные && !вид.вРеальномВремени)
                    {
                        continue;
                    }

                    GListBoxItem item = 
                        вид.вРеальномВремени ? 
                            new GListBoxItem((string)вид.имя) : 
                            new GListBoxItem((string)вид.имя, Color.Blue);
                    item.Tag = вид;
                    lb.Items.Add(item);

                    // Exact, case-sensitive match of the view name against value.ToString().
                    if (value != null && (string)вид.имя == value.ToString())
                        viewIndex = counter;
                    counter++;
                }
            }
            lb.SelectedIndex = viewIndex;
            edSvc.DropDownControl(lb);
            // Closing the drop-down with no selection leaves the value as it was.
            if (lb.SelectedItem == null) return value;
            if (lb.SelectedItem == itemNone) return string.Empty;
            return lb.SelectedItem.ToString();
        }

        protected virtual bool использоватьАрхивные
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Offers a "[виртуальный]" placeholder instead of "[нет]"; choosing it still returns an empty
    /// string.
    /// </summary>
    public class ИмяВидаСВиртуальнымEditor : ИмяВидаEditor
    {
        protected static ВидType вид_Виртуальный = new ВидType("[виртуальный]");

        protected override ВидType получитьВидПоУмолчанию(Object instace)
        {
            return вид_Виртуальный;
        }
    }

    /// <summary>
    /// The same editor with archive views left out of the list.
    /// </summary>
    public class ИмяВидаСВиртуальнымБезАрхивныхEditor : ИмяВидаСВиртуальнымEditor
    {
        protected override bool использоватьАрхивные
        {
            get
            {
                return false;
            }
        }
    }

    public class ИмяОткрываемогоВидаEditor : ИмяВидаСВиртуальнымEditor
    {
        protected override ВидType получитьВидПоУмолчанию(Object instace)
        {
            СобытиеОткрытияВида param = instace as СобытиеОткрытияВида;
            // The virtual placeholder appears only for a view-opening event whose source is a
            // virtual view; every other object gets "[нет]".
            if (param != null && param.АргументыСобытия.МаркерИсточника.Тип == ТипИсточникаEnum.virtualView)
                return вид_Виртуальный;
            return вид_Нет;
        }
    }
}
