/*
 * A fixed, centered dialog with no control box, so it cannot be closed from the title bar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Alrelin.SQLSetup.Controls
{
    /// <summary>
    /// Окно хода переноса изображений в БД
    /// </summary>
    public class ProgressBar : Form
    {
        /// <summary>
        /// Public, so callers set its range and value directly; nothing here updates it.
        /// </summary>
        public System.Windows.Forms.ProgressBar progressBar1;

        public ProgressBar()
        {
            Text = "Перенос данных";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(360, 48);
            progressBar1 = new System.Windows.Forms.ProgressBar { Location = new Point(12, 12), Size = new Size(336, 24) };
            Controls.Add(progressBar1);
        }
    }
}
