#region

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace ВидеоКлиент.utils.Dialogs.Винты
{
    public partial class ПрогрессОперацииСВинтом
    {
        private Button button_Отмена;
        private Container components;
        private Label label_Text;
        private ProgressBar progressBar;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Esc and the Отмена button both end the modal dialog with Cancel. ControlBox is off, so
        /// there is no other close box.
        /// </summary>
        private void InitializeComponent()
        {
            button_Отмена = new Button();
            progressBar = new ProgressBar();
            label_Text = new Label();
            SuspendLayout();
            button_Отмена.DialogResult = DialogResult.Cancel;
            button_Отмена.Location = new System.Drawing.Point(155, 88);
            button_Отмена.Name = "button_Отмена";
            button_Отмена.TabIndex = 0;
            button_Отмена.Text = "Отмена";
            button_Отмена.Click += button_Отмена_Click;
            progressBar.Anchor = (AnchorStyles) (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            progressBar.Location = new System.Drawing.Point(16, 48);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(352, 23);
            progressBar.TabIndex = 1;
            label_Text.Anchor = (AnchorStyles) (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            label_Text.Location = new System.Drawing.Point(16, 16);
            label_Text.Name = "label_Text";
            label_Text.Size = new System.Drawing.Size(352, 23);
            label_Text.TabIndex = 2;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            CancelButton = button_Отмена;
            ClientSize = new System.Drawing.Size(384, 119);
            ControlBox = false;
            Controls.Add(label_Text);
            Controls.Add(progressBar);
            Controls.Add(button_Отмена);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ПрогрессОперацииСВинтом";
            ResumeLayout(false);
        }
    }
}
