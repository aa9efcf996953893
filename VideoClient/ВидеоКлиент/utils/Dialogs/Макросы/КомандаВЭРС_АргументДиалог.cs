/*
 * Lets the user pick one Вэрс from a drop-down list and some of its Шлейф items from a
 * CheckedListBox hung on comboBox_Шлейфы, and exchanges that choice as an int bit mask. Picking
 * another Вэрс refills the check list by reapplying the last mask given to МаскаШлейфов.
 */
#region

using System;
using System.Collections;
using System.Windows.Forms;
using ВидеоКлиент.Imp.Hardware;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КомандаВЭРС_АргументДиалог : UserControl
    {
        private readonly CheckedListBox box;
        /// <summary>
        /// Cached Вэрс; while it is null the МаскаШлейфов setter does nothing.
        /// </summary>
        private Вэрс вэрс;
        /// <summary>
        /// Last mask passed to the МаскаШлейфов setter, reapplied when the selected Вэрс changes;
        /// only that setter writes it.
        /// </summary>
        private int маскаШлейфов;

        public КомандаВЭРС_АргументДиалог()
        {
            InitializeComponent();

            box = new CheckedListBox();
            box.IntegralHeight = false;
            box.ThreeDCheckBoxes = true;

            var contextMenu = new ContextMenu();

            contextMenu.MenuItems.Add("Выбрать все", checkedAll);
            contextMenu.MenuItems.Add("Убрать все", uncheckedAll);

            box.ContextMenu = contextMenu;
            box.CheckOnClick = true;

            comboBox_Шлейфы.Хрень = box;
        }

        private void checkedAll(object sender, EventArgs e)
        {
            for (int count = 0; count < box.Items.Count; count++)
            {
                box.SetItemChecked(count, true);
            }

            // The combo text is rebuilt directly after checking in code, so it lists the new
            // checks.
            comboBox_Шлейфы_ValueChanged(this, EventArgs.Empty);
        }

        private void uncheckedAll(object sender, EventArgs e)
        {
            for (int count = 0; count < box.Items.Count; count++)
            {
                box.SetItemChecked(count, false);
            }

            comboBox_Шлейфы_ValueChanged(this, EventArgs.Empty);
        }

        public ArrayList СписокВэрсов  
        {  
            set 
            {  
                comboBox_Вэрс.DataSource = value;
            }  
        }

        public Вэрс Вэрс
        {
            get { return (Вэрс) comboBox_Вэрс.SelectedItem; }
            set
            {
                // Casting to object forces a reference comparison, so the same instance returns
                // early.
                if ((object) вэрс == (object) value) return;
                comboBox_Вэрс.SelectedItem = value;
                вэрс = value;
            }
        }

        public int МаскаШлейфов
        {
            get
            {
                // Получили выбранные шлейфы
                int result = 0;
                foreach (Шлейф шлейф in box.CheckedItems)
                {
                    // Each checked item sets the bit at its ПорядковыйНомер, e.g. items numbered 0
                    // and 3 give 1 | 8 = 9.
                    result |= (1 << шлейф.ПорядковыйНомер);
                }
                return result;
            }
            set
            {
                if (вэрс == null) return;
                // Rebuilds the list from every group of the selected Вэрс, checking an item when
                // its bit is set in the mask, and shows the checked ones comma-separated.
                box.Items.Clear();

                var text = "";
                foreach (ГруппаШлейфов groupFwLoops in Вэрс)
                {
                    foreach (Шлейф шлейф in groupFwLoops)
                    {
                        bool check = ((1 << шлейф.ПорядковыйНомер) & value) != 0;
                        box.Items.Add(шлейф, check);
                        if (check) text += шлейф + ", ";
                    }
                }
                //Нужно показывать, какие шлейфы выбраны свёрнутым Combobox,
                //т.к. такой функции у box не показывались выбранные элементы 
                comboBox_Шлейфы.Text = text.TrimEnd(',', ' ');
                маскаШлейфов = value;
            }
        }

        private void comboBox_Вэрс_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cache must be updated first, since the mask setter returns early while it is
            // null.
            вэрс = Вэрс;
            МаскаШлейфов = маскаШлейфов;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Keeps the control one pixel taller than the Вэрс combo whatever size the layout asks
            // for.
            if (Height != comboBox_Вэрс.Height + 1) Height = comboBox_Вэрс.Height + 1;
        }

        private void comboBox_Шлейфы_ValueChanged(object sender, EventArgs e)
        {
            var text = "";
            foreach (Шлейф шлейф in box.CheckedItems)
            {
                text += шлейф + ", ";
            }
            comboBox_Шлейфы.Text = text.TrimEnd(',', ' ');
        }
    }
}
