/*
 * Shows a fixed, read-only help text in a resizable dialog that has an OK button and a checkbox.
 * Callers choose whether the checkbox is shown, and after the dialog closes they read whether it
 * is checked. OnResize keeps the OK button centred horizontally.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TimeSync
{
	public class HelpForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBox_ShowOnStart;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.TextBox richTextBox;

        /// <summary>
        /// Write-only. The Help menu hides the checkbox, and the start-up path shows it so that its
        /// checked state can be stored.
        /// </summary>
        public bool ShowOnStart_Visible { set { checkBox_ShowOnStart.Visible = value; } }
        public bool ShowOnStart { get { return checkBox_ShowOnStart.Checked; } set { checkBox_ShowOnStart.Checked = value; } }

		private System.ComponentModel.Container components = null;
        readonly string справка = "Программа позволяет осуществлять подводку времени на видеосерверах " +
            "Domination по сети." + Environment.NewLine +
            "В качестве эталонного времени берётся системное время компьютера, на котором программа запущена." + Environment.NewLine +
            "Не запускайте программу на нескольких комьютерах, иначе каждая запущенная программа будет бесперестанно подводить время на текущее для данного компьютера.";

        public HelpForm()
		{
			InitializeComponent();
            // Set after InitializeComponent, because that call creates the box and sets its Text
            // to an empty string.
            richTextBox.Text = справка;
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpForm));
            this.checkBox_ShowOnStart = new System.Windows.Forms.CheckBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.richTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // checkBox_ShowOnStart
            // 
            this.checkBox_ShowOnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_ShowOnStart.Location = new System.Drawing.Point(8, 320);
            this.checkBox_ShowOnStart.Name = "checkBox_ShowOnStart";
            this.checkBox_ShowOnStart.Size = new System.Drawing.Size(176, 24);
            this.checkBox_ShowOnStart.TabIndex = 1;
            this.checkBox_ShowOnStart.Text = "Показывать при запуске";

            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(155, 344);
            this.button_OK.Name = "button_OK";
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);

            // 
            // richTextBox
            // 
            this.richTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.richTextBox.Location = new System.Drawing.Point(8, 8);
            this.richTextBox.Multiline = true;
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.Size = new System.Drawing.Size(368, 304);
            this.richTextBox.TabIndex = 3;
            this.richTextBox.Text = "";
            // 
            // HelpForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(384, 373);
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.checkBox_ShowOnStart);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HelpForm";
            this.Text = "Справка";
            this.ResumeLayout(false);

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Only X is recomputed, and Y keeps the designer value. For example, a form 400 wide
            // with a 75-wide button puts the button at x = 162.
            button_OK.Location = new Point((Width - button_OK.Width) / 2, button_OK.Location.Y);
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            Close();
        }
	}
}
