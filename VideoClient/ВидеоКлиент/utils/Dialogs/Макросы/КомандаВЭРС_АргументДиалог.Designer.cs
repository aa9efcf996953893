#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    public partial class КомандаВЭРС_АргументДиалог
    {
        private ComboBox comboBox_Вэрс;
        private Container components;
        private ComboBoxСЛюбойХренью comboBox_Шлейфы;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The zone box is read-only and only shows the joined names of checked zones. Its dropdown
        /// list is attached in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            comboBox_Вэрс = new ComboBox();
            comboBox_Шлейфы = new ComboBoxСЛюбойХренью();
            SuspendLayout();
            comboBox_Вэрс.Dock = DockStyle.Left;
            comboBox_Вэрс.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_Вэрс.Location = new System.Drawing.Point(0, 0);
            comboBox_Вэрс.Name = "comboBox_Вэрс";
            comboBox_Вэрс.Size = new System.Drawing.Size(88, 21);
            comboBox_Вэрс.TabIndex = 0;
            comboBox_Вэрс.SelectedIndexChanged += new System.EventHandler(comboBox_Вэрс_SelectedIndexChanged);
            comboBox_Шлейфы.BackColor = System.Drawing.SystemColors.Window;
            comboBox_Шлейфы.Dock = DockStyle.Fill;
            comboBox_Шлейфы.Location = new System.Drawing.Point(88, 0);
            comboBox_Шлейфы.Name = "comboBox_Шлейфы";
            comboBox_Шлейфы.ReadOnly = true;
            comboBox_Шлейфы.Size = new System.Drawing.Size(120, 20);
            comboBox_Шлейфы.TabIndex = 1;
            comboBox_Шлейфы.Text = "";
            comboBox_Шлейфы.Хрень = null;
            comboBox_Шлейфы.ValueChanged += new System.EventHandler(comboBox_Шлейфы_ValueChanged);
            Controls.Add(comboBox_Шлейфы);
            Controls.Add(comboBox_Вэрс);
            Name = "КомандаВЭРС_АргументДиалог";
            Size = new System.Drawing.Size(208, 22);
            ResumeLayout(false);
        }
    }
}
