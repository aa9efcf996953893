/*
 * Edits the three integer arguments of a PTZ command, Позиция 1 to 99, Блокировка 0 to 60 and
 * Приоритет 1 to 10, each setter clamping its value into the range of its up-down box.
 */
#region

using System;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КоммандаPTZ_ЗначениеДиалог : UserControl
    {
        public КоммандаPTZ_ЗначениеДиалог()
        {
            InitializeComponent();
        }

        public int Позиция
        {
            get { return (int) numericUpDown_Позиция.Value; }
            // Out-of-range values are clamped rather than rejected, e.g. 150 becomes 99 and 0
            // becomes 1.
            set { numericUpDown_Позиция.Value = Math.Max(numericUpDown_Позиция.Minimum, Math.Min(numericUpDown_Позиция.Maximum, value)); }
        }

        public int Блокировка
        {
            get { return (int) numericUpDown_Блокировка.Value; }
            set
            {
                numericUpDown_Блокировка.Value = Math.Max(numericUpDown_Блокировка.Minimum, Math.Min(numericUpDown_Блокировка.Maximum, value));
            }
        }

        public int Приоритет
        {
            get { return (int) numericUpDown_Приоритет.Value; }
            set
            {
                numericUpDown_Приоритет.Value = Math.Max(numericUpDown_Приоритет.Minimum,
                                                         Math.Min(numericUpDown_Приоритет.Maximum, value));
            }
        }

        private void КоммандаPTZ_ЗначениеДиалог_Resize(object sender, EventArgs e)
        {
            // Height follows the up-down box; Позиция and Приоритет each take a third of the width
            // and Блокировка, docked to fill, takes the rest, e.g. width 168 gives 56 each.
            if (Height != numericUpDown_Блокировка.Height) Height = numericUpDown_Блокировка.Height;

            // 3х компонентный элемент с произвольным разделением
            // примерно по 1/3
            int length = Width/3;
            numericUpDown_Позиция.Width = length;
            numericUpDown_Приоритет.Width = length;
        }
    }
}
