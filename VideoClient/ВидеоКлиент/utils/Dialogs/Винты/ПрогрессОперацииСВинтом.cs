#region

using System;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Винты
{
    /*
   * Диалог отображения процесса выполнения операции, с возможной/невозможной
   * отменой.
   * Оттображает нужную информацию, пополняется и закрывается по необходимости.
   * Отображается модально в момент выполнения необходимой операции. Закрывается
   * при её окончании или отмене.
   */

    /// <summary>
    /// Диалог отображения процесса выполнения операции, с возможной/невозможной отменой.
    /// </summary>
    public partial class ПрогрессОперацииСВинтом : Form
    {
        public ПрогрессОперацииСВинтом()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Заголовок диалога
        /// </summary>
        public string Caption
        {
            set { Text = value; }
        }

        /// <summary>
        /// Описание процесса
        /// </summary>
        public string Decription
        {
            set { label_Text.Text = value; }
        }

        /// <summary>
        /// Текущий прогресс выполнения
        /// </summary>
        public int Progress
        {
            // Values outside Minimum..Maximum are clamped instead of being passed to
            // ProgressBar.Value, which would throw. With the default 0..100, 150 shows as 100 and
            // -5 shows as 0.
            set
            {
                // в пределах
                value = Math.Min(progressBar.Maximum, Math.Max(progressBar.Minimum, value));

                // всяко отрисовка может и не произойти, f.ex. свёрнут
                if (progressBar.Value != value)
                    progressBar.Value = value;
            }
        }

        /// <summary>
        /// Запрос отмены
        /// </summary>
        public event EventHandler Отмена;

        /// <summary>
        /// Only raises the request; whoever subscribes decides what to stop. The button's
        /// DialogResult is Cancel, so the modal dialog closes even with no subscriber.
        /// </summary>
        private void button_Отмена_Click(object sender, EventArgs e)
        {
            if (Отмена != null)
                Отмена.Invoke(this, EventArgs.Empty);
        }
    }
}
