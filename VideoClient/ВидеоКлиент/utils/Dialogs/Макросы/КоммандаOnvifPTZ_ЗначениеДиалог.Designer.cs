#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КоммандаOnvifPTZ_ЗначениеДиалог
    {
        private ComboBox listBox_Positions;
        private Container components;
        private NumericUpDown numericUpDown_Блокировка;
        private NumericUpDown numericUpDown_Приоритет;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lock time ranges 0 to 60 and priority 1 to 10. The property setters clamp to these
        /// limits, so changing them here changes accepted values.
        /// </summary>
        private void InitializeComponent()
        {
            listBox_Positions = new ComboBox();
            numericUpDown_Блокировка = new NumericUpDown();
            numericUpDown_Приоритет = new NumericUpDown();
            ((ISupportInitialize) (numericUpDown_Блокировка)).BeginInit();
            ((ISupportInitialize) (numericUpDown_Приоритет)).BeginInit();
            SuspendLayout();
            listBox_Positions.Dock = DockStyle.Left;
            listBox_Positions.DropDownStyle = ComboBoxStyle.DropDownList;
            listBox_Positions.FlatStyle = FlatStyle.Flat;
            listBox_Positions.Location = new System.Drawing.Point(0, 0);
            listBox_Positions.Name = "listBox_Positions";
            listBox_Positions.Size = new System.Drawing.Size(95, 21);
            listBox_Positions.TabIndex = 0;
            numericUpDown_Блокировка.Dock = DockStyle.Fill;
            numericUpDown_Блокировка.Location = new System.Drawing.Point(95, 0);
            numericUpDown_Блокировка.Maximum = new decimal(new[] {60, 0, 0, 0});
            numericUpDown_Блокировка.Name = "numericUpDown_Блокировка";
            numericUpDown_Блокировка.Size = new System.Drawing.Size(37, 20);
            numericUpDown_Блокировка.TabIndex = 1;
            numericUpDown_Приоритет.Dock = DockStyle.Right;
            numericUpDown_Приоритет.Location = new System.Drawing.Point(132, 0);
            numericUpDown_Приоритет.Maximum = new decimal(new[] {10, 0, 0, 0});
            numericUpDown_Приоритет.Minimum = new decimal(new[] {1, 0, 0, 0});
            numericUpDown_Приоритет.Name = "numericUpDown_Приоритет";
            numericUpDown_Приоритет.Size = new System.Drawing.Size(36, 20);
            numericUpDown_Приоритет.TabIndex = 2;
            numericUpDown_Приоритет.Value = new decimal(new[] {1, 0, 0, 0});
            Controls.Add(numericUpDown_Блокировка);
            Controls.Add(numericUpDown_Приоритет);
            Controls.Add(listBox_Positions);
            Name = "КоммандаOnvifPTZ_ЗначениеДиалог";
            Size = new System.Drawing.Size(168, 20);
            Resize += new System.EventHandler(КоммандаPTZ_ЗначениеДиалог_Resize);
            ((ISupportInitialize) (numericUpDown_Блокировка)).EndInit();
            ((ISupportInitialize) (numericUpDown_Приоритет)).EndInit();
            ResumeLayout(false);
        }
    }
}
