/*
 * A user control that picks a GARNELIO_CAM_PARAMETER member from a combo box and an unsigned value
 * from a numeric box. The constructor fills the combo with every enum member and widens the
 * numeric range, so any ulong can be set.
 */
namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    using System;
    using System.Windows.Forms;

    using ВидеоКлиент.Imp;

    public partial class КоммандаGarnelio_ЗначениеДиалог : UserControl
    {
        public GARNELIO_CAM_PARAMETER CamParam
        {
            get
            {
                // A selection is required: with nothing selected, unboxing null throws.
                return (GARNELIO_CAM_PARAMETER)comboBox.SelectedItem;
            }
            set
            {
                comboBox.SelectedItem = value;
            }
        }
        public ulong ParamValue
        {
            get
            {
                // The minimum stays at its default 0, so the cast never sees a negative value.
                return (ulong)numericUpDown.Value;
            }
            set
            {
                numericUpDown.Value = value;
            }
        }

        public КоммандаGarnelio_ЗначениеДиалог()
        {
            InitializeComponent();

            foreach (var v in Enum.GetValues(typeof(GARNELIO_CAM_PARAMETER)))
            {
                comboBox.Items.Add(v);
            }

            // The default maximum is 100; without this, setting ParamValue above 100 would throw.
            numericUpDown.Maximum = ulong.MaxValue;
        }
    }
}
