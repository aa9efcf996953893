using Alrelin.BL.BD;
using System.ComponentModel;
using System.Windows.Forms;
namespace Alrelin.Auto.Controls.Lists
{
    /// <summary>
    /// Вспомогательная форма для редактирования списка-автомобилей
    /// </summary>
    public class AutoOwnerEditingForm : Form
    {
        #region Constructor
        /// <summary>
        /// Создание формы редактирования
        /// </summary>
        public AutoOwnerEditingForm()
        {
            InitializeComponent();
            _control = new AutoOwnersDialog();
            _control.Dock = DockStyle.Fill;
            Controls.Add(_control);

            // The list is filled from the database once, when the form is created.
            DBCorrector.SetLVAutoOwners(_control.ListView);
        }
        #endregion

        #region Event handlers overriding
        /// <summary>
        /// Сбор и сохранение введённой информации
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A close already cancelled elsewhere is left cancelled, and the input is not checked.
            if (e.Cancel)
                return;

            // Invalid input keeps the form open. Returning early also skips base.OnClosing, so
            // Closing subscribers are not told of a close that did not happen.
            if (!_control.BeforeClose())
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
        /// <summary>
        /// Поймать событие закрытия формы
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // End any unfinished edit before the base handler raises Closing, so that BeforeClose
            // in OnClosing checks the completed input.
            if (m.Msg == WM_CLOSE)
                _control.EndEditing();
            base.WndProc(ref m);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

            }
            base.Dispose(disposing);
        }
        #endregion

        #region Fields
        System.ComponentModel.Container components;
        private AutoOwnersDialog _control;
        private const int WM_CLOSE = 0x0010;

        #endregion

        /// <summary>
        /// Выход по клавише Esc
        /// </summary>
        private void form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AutoOwnerEditingForm));
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(870, 459);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(878, 300);
            Name = "AutoOwnerEditingForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Настройки автомобилей";
            KeyDown += new KeyEventHandler(form_KeyDown);
        }
        #endregion
    }
}
