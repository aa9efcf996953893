/*
 * Edits the arguments of an ONVIF PTZ preset command: a preset chosen by token from the collection
 * passed to the constructor, a Блокировка of 0 to 60 and a Приоритет of 1 to 10, with setters
 * clamping into those ranges.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using ВидеоКлиент.Imp.Onvif;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КоммандаOnvifPTZ_ЗначениеДиалог : UserControl
    {
        public КоммандаOnvifPTZ_ЗначениеДиалог(ICollection<OnvifPTZPreset> presets)
        {
            InitializeComponent();

            listBox_Positions.DataSource = presets;
            listBox_Positions.DisplayMember = "name";
        }

        public string Token
        {
            get
            {
                var preset = listBox_Positions.SelectedItem as OnvifPTZPreset;
                if (preset == null)
                    return null; // Ничего не выбрано, странно

                return preset.token;
            }

            set
            {
                // Selects the first preset whose token equals the value, or clears the selection
                // when none matches; the data source must be a sequence of OnvifPTZPreset for this
                // cast.
                listBox_Positions.SelectedItem = ((IEnumerable<OnvifPTZPreset>)listBox_Positions.DataSource).FirstOrDefault(item => item.token == value);
            }
        }

        public int Блокировка
        {
            get { return (int) numericUpDown_Блокировка.Value; }
            set { numericUpDown_Блокировка.Value = Math.Max(numericUpDown_Блокировка.Minimum, Math.Min(numericUpDown_Блокировка.Maximum, value)); }
        }

        public int Приоритет
        {
            get { return (int)numericUpDown_Приоритет.Value; }
            set { numericUpDown_Приоритет.Value = Math.Max(numericUpDown_Приоритет.Minimum, Math.Min(numericUpDown_Приоритет.Maximum, value)); }
        }

        private void КоммандаPTZ_ЗначениеДиалог_Resize(object sender, EventArgs e)
        {
            // Height follows the up-down box; the preset list gets the width minus 72 and
            // Приоритет 36, leaving the rest to Блокировка, docked to fill, e.g. width 168 gives
            // 96, 36 and 36.
            if (Height != numericUpDown_Блокировка.Height) Height = numericUpDown_Блокировка.Height;

            // 3х компонентный элемент с произвольным разделением
            listBox_Positions.Width = this.Width - (36 + 36);
            numericUpDown_Приоритет.Width = 36;
        }
    }
}
