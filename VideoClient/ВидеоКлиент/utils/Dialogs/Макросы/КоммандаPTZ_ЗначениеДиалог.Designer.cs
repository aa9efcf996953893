#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КоммандаPTZ_ЗначениеДиалог
    {
        private Container components;
        private NumericUpDown numericUpDown_Блокировка;
        private NumericUpDown numericUpDown_Позиция;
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
        /// Position ranges 1 to 99, lock time 0 to 60 and priority 1 to 10. The property setters
        /// clamp to these limits.
        /// </summary>
        private void InitializeComponent()
        {
            numericUpDown_Позиция = new NumericUpDown();
            numericUpDown_Блокировка = new NumericUpDown();
            numericUpDown_Приоритет = new NumericUpDown();
            ((ISupportInitialize) (numericUpDown_Позиция)).BeginInit();
            ((ISupportInitialize) (numericUpDown_Блокировка)).BeginInit();
            ((ISupportInitialize) (numericUpDown_Приоритет)).BeginInit();
            SuspendLayout();
            numericUpDown_Позиция.Dock = DockStyle.Left;
            numericUpDown_Позиция.Location = new System.Drawing.Point(0, 0);
            numericUpDown_Позиция.Maximum = new decimal(new[] {99, 0, 0, 0});
            numericUpDown_Позиция.Minimum = new decimal(new[] {1, 0, 0, 0});
            numericUpDown_Позиция.Name = "numericUpDown_Позиция";
            numericUpDown_Позиция.Size = new System.Drawing.Size(56, 20);
            numericUpDown_Позиция.TabIndex = 0;
            numericUpDown_Позиция.Value = new decimal(new[] {1, 0, 0, 0});
            numericUpDown_Блокировка.Dock = DockStyle.Fill;
            numericUpDown_Блокировка.Location = new System.Drawing.Point(56, 0);
            numericUpDown_Блокировка.Maximum = new decimal(new[] {60, 0, 0, 0});
            numericUpDown_Блокировка.Name = "numericUpDown_Блокировка";
            numericUpDown_Блокировка.Size = new System.Drawing.Size(56, 20);
            numericUpDown_Блокировка.TabIndex = 1;
            numericUpDown_Приоритет.Dock = DockStyle.Right;
            numericUpDown_Приоритет.Location = new System.Drawing.Point(112, 0);
            numericUpDown_Приоритет.Maximum = new decimal(new[] {10, 0, 0, 0});
            numericUpDown_Приоритет.Minimum = new decimal(new[] {1, 0, 0, 0});
            numericUpDown_Приоритет.Name = "numericUpDown_Приоритет";
            numericUpDown_Приоритет.Size = new System.Drawing.Size(56, 20);
            numericUpDown_Приоритет.TabIndex = 2;
            numericUpDown_Приоритет.Value = new decimal(new[] {1, 0, 0, 0});
            Controls.Add(numericUpDown_Блокировка);
            Controls.Add(numericUpDown_Приоритет);
            Controls.Add(numericUpDown_Позиция);
            Name = "КоммандаPTZ_ЗначениеДиалог";
            Size = new System.Drawing.Size(168, 20);
            Resize += new System.EventHandler(КоммандаPTZ_ЗначениеДиалог_Resize);
            ((ISupportInitialize) (numericUpDown_Позиция)).EndInit();
            ((ISupportInitialize) (numericUpDown_Блокировка)).EndInit();
            ((ISupportInitialize) (numericUpDown_Приоритет)).EndInit();
            ResumeLayout(false);
        }
    }
}
