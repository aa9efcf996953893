/*
 * Hosts a GroupRulesControl in a dialog and ties closing to it: every WM_CLOSE first makes the
 * control end editing, then OnClosing asks it whether the window may close. Escape calls Close,
 * which follows the same route.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls.Lists
{
    public class GroupEditForm : Form
    {
        private GroupRulesControl _regCarsControl;
        private Container components = null;
        private const int WM_CLOSE = 16;

        public GroupEditForm()
        {
            InitializeComponent();

            _regCarsControl = new GroupRulesControl();
            Controls.Add(_regCarsControl);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // If closing is already cancelled on entry, the control is not asked and
            // base.OnClosing is skipped.
            if (e.Cancel)
                return;

            // A false result from BeforeClose keeps the form open.
            if (!_regCarsControl.BeforeClose())
            {
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);
        }

        private void form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        protected override void WndProc(ref Message m)
        {
            // EndEditing runs before base processing turns WM_CLOSE into OnClosing, so BeforeClose
            // sees finished edits.
            if (m.Msg == WM_CLOSE)
                _regCarsControl.EndEditing();

            base.WndProc(ref m);
        }

        private void InitializeComponent()
        {
            ResourceManager resources = new ResourceManager(typeof(GroupEditForm));
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(974, 429);
            this.Icon = (Icon) resources.GetObject("$this.Icon");
            this.MinimizeBox = false;
            this.MinimumSize = new Size(982, 300);
            this.Name = "GroupEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Настройки групп";
            this.KeyDown += form_KeyDown;
        }
    }
}
