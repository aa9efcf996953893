/*
 * Shows a WPF element inside a WinForms dialog by placing it in a docked ElementHost, with a small
 * close button that goes through Закрыть.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using CommonControls.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
    public class WPFDialog : ДиалогBase
    {
        protected System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button button_Close;
        private ElementHost elementHost;

        public event Action Closed;

        public WPFDialog(System.Windows.UIElement view)
        {
            InitializeComponent();
            elementHost.Child = view;
        }

        private void InitializeComponent()
        {
            this.button_Close = new System.Windows.Forms.Button();
            this.elementHost = new ElementHost();
            this.SuspendLayout();
            // 
            // button_Close
            // 
            this.button_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Close.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_Close.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_Close.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Close.Location = new System.Drawing.Point(584, 3);
            this.button_Close.Name = "button_Close";
            this.button_Close.Size = new System.Drawing.Size(18, 19);
            this.button_Close.TabIndex = 8;
            this.button_Close.Text = "X";
            this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
            // 
            // elementHost
            // 
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(605, 439);
            this.elementHost.TabIndex = 9;
            this.elementHost.Text = "elementHost";
            this.elementHost.Child = null;
            this.BackColor = System.Drawing.SystemColors.Control;
            // 
            // WPFDialog
            // 
            this.Controls.Add(this.button_Close);
            this.Controls.Add(this.elementHost);
            this.Name = "WPFDialog";
            this.Size = new System.Drawing.Size(605, 439);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Закрыть
        /// </summary>
        public override bool Закрыть()
        {
            // Closed fires before the base close runs, whether closing starts from the X button or
            // from another caller of Закрыть.
            if (Closed != null)
                Closed();
            return base.Закрыть();
        }

        private void button_Close_Click(object sender, EventArgs e)
        {
            Закрыть();
        }

    }
}
